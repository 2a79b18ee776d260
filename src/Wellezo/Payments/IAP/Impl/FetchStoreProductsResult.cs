/*
 * Carries the outcome of a store product fetch. On success it holds the valid and invalid products
 * in separate read-only collections; on failure it holds an error. ToString renders either case as
 * one line.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
	/// <summary>
	/// Result object for FetchProducts. Contains a collection of General products.
	/// </summary>
	public class FetchStoreProductsResult : Result<FetchStoreProductsError>
	{
		/// <summary>
		/// Success constructor. ToString enumerates both collections whenever PeekSuccessful is
		/// true, so passing null here would make ToString throw.
		/// </summary>
		public FetchStoreProductsResult(ReadOnlyCollection<StoreProduct> storeProducts, ReadOnlyCollection<StoreProduct> invalidStoreProducts)
		{
			StoreProducts = storeProducts;
			InvalidStoreProducts = invalidStoreProducts;
		}
		/// <summary>
		/// Failure constructor. Both collections stay null, and ToString prints the ErrorInfo
		/// instead.
		/// </summary>
		public FetchStoreProductsResult(
			FetchStoreProductsError fetchError, 
			string message = null, 
			ErrorInfo innerError = null, 
			Exception e = null) :
			base(new ErrorInfo<FetchStoreProductsError>(fetchError, message, innerError, e))
		{
		}

		public ReadOnlyCollection<StoreProduct> StoreProducts { get; private set; }

		public ReadOnlyCollection<StoreProduct> InvalidStoreProducts { get; private set; }

		public override string ToString() 
		{
			var sb = new System.Text.StringBuilder("FetchStoreProductsResult: [ IsSuccessful = ").Append(PeekSuccessful());

			if(PeekSuccessful()) 
			{
				sb.Append(", StoreProducts = [ ");
				// The first flag puts ", " only between items, e.g. products A and B render as "[
				// A, B ]" with no trailing separator.
				bool first = true;
				foreach(StoreProduct p in StoreProducts) 
				{
					if(!first) 
					{
						sb.Append(", ");
					} 
					else
					{
						first = false;
					}
					sb.Append(p.ToString());
				}
				sb.Append(" ], InvalidStoreProducts = [ ");
				// Reset so the invalid list gets its own separators, starting fresh.
				first = true;
				foreach(StoreProduct p in InvalidStoreProducts) 
				{
					if(!first) 
					{
						sb.Append(", ");
					} 
					else
					{
						first = false;
					}
					sb.Append(p.ToString());
				}
				sb.Append(" ] ]");
			} 
			else
			{
				sb.Append(", ErrorInfo = ").Append(this.ErrorInfo);
				sb.Append(" ]");
			}

			return sb.ToString();
		}
	}
}
