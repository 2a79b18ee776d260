// Stands in for the game's server: the purchase catalogue (catalog/{app}/{os}-{store}-{form}.json), the
// products the game sells for real money, made from the game data's purchase packages.
using System;
using System.Collections.Generic;
using System.Text;
using Legacy.Wellezo.Dravalin;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;

namespace Server
{
	/// <summary>
	/// GET catalog/... answers {"catalog": [...], "digest", "generatedTimestamp"}: one product per
	/// purchase package of the game data (its item code as the id and as the store's product id, its
	/// card type as the category, none on sale), signed as the client checks it (HMAC-SHA256 of the catalogue's JSON
	/// with the client's shared key).
	/// </summary>
	public class StoreCatalogService
	{
		public void Answer(ServerExchange exchange)
		{
			List<object> catalog = new List<object>();
			PelneVexDatabase data = PelneVexDatabase.instance;
			if (data != null && data.datas != null)
			{
				foreach (ProtoData entry in data.datas.Values)
				{
					ProtoInAppPurchase package = entry as ProtoInAppPurchase;
					if (package != null && !string.IsNullOrEmpty(package.itemCode))
					{
						catalog.Add(new Dictionary<string, object>
						{
							{ "id", package.itemCode }, { "product_id", package.itemCode }, { "name", package.id },
							{ "category", package.cardType.ToString() }, { "priority", catalog.Count },
							{ "metadata", new Dictionary<string, object> { { "on_sale", false } } },
						});
					}
				}
			}
			byte[] key = Encoding.UTF8.GetBytes(WellezoConstants.MecoClientReceiptKey ?? string.Empty);
			byte[] digest = CryptoUtil.ComputeHMACSHA256Hash(key, Encoding.UTF8.GetBytes(Json.Serialize(catalog)));
			exchange.ReplyJson(200, new Dictionary<string, object>
			{
				{ "catalog", catalog }, { "digest", BitConverter.ToString(digest).Replace("-", string.Empty) },
				{ "generatedTimestamp", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
			});
		}
	}
}
