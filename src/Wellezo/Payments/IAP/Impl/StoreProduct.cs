/*
 * Holds one product as the store reports it: text fields that may be null and a parsed decimal
 * price. In this class, IsValid and GetErrorReasonString check the same four fields, so a product
 * is invalid exactly when its reason string is non-empty.
 */
namespace Wellezo.Payments.IAP.Impl
{
	public class StoreProduct  {
		
		public StoreProduct(
			string productId,
			string name,
			string description,
			string displayPrice,
			string currency,
			decimal priceAmount)
		{
			ProductId = productId;
			Name = name;
			Description = description;
			DisplayPrice = displayPrice;
			Currency = currency;
			PriceAmount = priceAmount;
		}
		
		public string ProductId { get; protected set; }    
		public string Name { get; protected set; }
		public string Description { get; protected set; }
		public string DisplayPrice { get; protected set; }
		public string Currency { get; protected set; }
		public decimal PriceAmount { get; protected set; }
		
		public virtual bool IsValid()
		{
			// Currency and PriceAmount are not checked, so a product with a null currency still
			// counts as valid.
			return ProductId != null && Name != null && Description != null && DisplayPrice != null;
		}

		/// <summary>
		/// Each missing field appends a sentence, e.g. a null Name and a null DisplayPrice give
		/// "Name is invalid. DisplayPrice is invalid."
		/// </summary>
		public string GetErrorReasonString()
		{
			string result = string.Empty;
			if(ProductId == null)
				result += "ProductId is invalid. ";			
			if(Name == null)
				result += "Name is invalid. ";
			if(Description == null)
				result += "Description is invalid. ";
			if(DisplayPrice == null)
				result += "DisplayPrice is invalid.";
			
			return result;
		}
		
		/// <summary>
		/// Null text fields print as nothing, because StringBuilder appends nothing for a null
		/// string.
		/// </summary>
		public override string ToString()
		{
			var sb = new System.Text.StringBuilder("[ ");
			
			sb.Append("ProductId=").Append(ProductId);
			sb.Append(", Name=").Append(Name);
			sb.Append(", Description=").Append(Description);
			sb.Append(", DisplayPrice=").Append(DisplayPrice);
			sb.Append(", Currency=").Append(Currency);
			sb.Append(", PriceAmount=").Append(PriceAmount);
			
			return sb.ToString();
		}
	}
}
