/*
 * Converts a cached catalog to a JSON object with a "timestamp" and a "catalog" list, and back
 * again. Storage is left to subclasses through three hooks: a presence check, a read and a write.
 * Load and Save catch every exception and return it as an error result instead of throwing.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
	public abstract class JsonCatalogSerializerCommon : CatalogSerializerBase
	{
		/// <summary>
		/// A missing catalog gives NoCacheFound. Malformed JSON, a missing key or an item that
		/// fails to convert ends in the catch and gives Unknown.
		/// </summary>
		public override Result<CachedCatalog, CatalogSerializerError> Load()
		{
			try
			{
				if (IsCatalogPresent())
				{
					string raw = ReadCatalog();
					var json = Wellezo.Core.JsonUtil.Json.Deserialize(raw) as Dictionary<string, object>;
					// The stored value is a numeric timestamp, turned back into a DateTime by
					// TimeUtil to mirror DateTimeToTimestamp in Save.
					DateTime catalogTimestamp = TimeUtil.TimestampToDateTime(json.GetLongOrThrow("timestamp"));
					List<object> catalogItemsJson = json.GetListOrThrow<object>("catalog");
					List<PurchasableItem> catalogItems = new List<PurchasableItem>(catalogItemsJson.Count);
					catalogItemsJson.SafeForEach(
					    (Dictionary<string, object> itemJson) =>
						{
							PurchasableItem purchasableItem = PurchasableItem.FromDictionary(itemJson);
							catalogItems.Add(purchasableItem);
						});
					CachedCatalog cachedCatalog = new CachedCatalog(catalogItems, catalogTimestamp);
					return Result<CachedCatalog, CatalogSerializerError>.Success(cachedCatalog);
				}
				else
				{
					return Result<CachedCatalog, CatalogSerializerError>.Error(CatalogSerializerError.NoCacheFound, "No cache found for the catalog.", null, null);
				}
			}
			catch (Exception e)
			{
				return Result<CachedCatalog, CatalogSerializerError>.Error(CatalogSerializerError.Unknown, "Exception while loading the catalog.", null, e);
			}
		}
		
		/// <summary>
		/// Writes the timestamp and each item's ToDictionary output, then passes the serialized
		/// text to WriteCatalog. An exception from any step returns an error with no error code.
		/// </summary>
		public override Result Save(CachedCatalog catalog)
		{
			try
			{
				var data = new Dictionary<string, object>(0);
				data["timestamp"] = TimeUtil.DateTimeToTimestamp(catalog.CatalogTimestamp);
				List<object> catalogItems = new List<object>(0);
				foreach (PurchasableItem purchasableItem in catalog.Items)
				{
					Dictionary<string, object> itemData = purchasableItem.ToDictionary();
					catalogItems.Add(itemData);
				}
				data["catalog"] = catalogItems;
				string contents = Wellezo.Core.JsonUtil.Json.Serialize(data);
				WriteCatalog(contents);
				return Result.Success();
			}
			catch (Exception e)
			{
				return Result.Error(null, "Exception while trying to save the catalog.", null, e);
			}
		}
		
		/// <summary>
		/// Load calls IsCatalogPresent before ReadCatalog, so ReadCatalog is reached only after
		/// presence has been reported.
		/// </summary>
		protected abstract bool IsCatalogPresent();
		protected abstract string ReadCatalog();
		protected abstract void WriteCatalog(string contents);
	}
}
