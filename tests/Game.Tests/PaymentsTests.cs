using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Log;
using Wellezo.Dravalin.Services.Track;
using Wellezo.Payments.IAP;
using Wellezo.Payments.IAP.Impl;
using Xunit;
using Assert = Xunit.Assert;

/// <summary>
/// The purchase flow of the payments SDK on the store stand-in: the store's billing bridge answers a
/// purchase unpaid (the player declines it); only the store's purchase callback, called here by the
/// test itself, makes it paid.
/// </summary>
public class PaymentsTests : IDisposable
{
	/// <summary>
	/// Answers every call of a service interface the purchaser only reports to (tracking, logging)
	/// with a successful result.
	/// </summary>
	public class Succeeding : DispatchProxy
	{
		protected override object Invoke(MethodInfo targetMethod, object[] args)
		{
			Type returnType = targetMethod.ReturnType;
			if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
			{
				Type resultType = returnType.GetGenericArguments()[0];
				object result = resultType == typeof(Result) ? Result.Success() : null;
				return typeof(Task).GetMethod("FromResult").MakeGenericMethod(resultType).Invoke(null, new[] { result });
			}
			return returnType == typeof(Task) ? Task.CompletedTask : null;
		}
	}

	/// <summary>
	/// The catalogue service is out of reach: every fetch fails.
	/// </summary>
	class UnreachableCatalog : CatalogServiceBase
	{
		public override Task<FetchCatalogProductsResult> FetchProducts()
		{
			return Task.FromResult(new FetchCatalogProductsResult(FetchCatalogProductsError.RequestFailed, "unreachable"));
		}
	}

	/// <summary>
	/// The purchase service validates every receipt it is shown.
	/// </summary>
	class ValidatingService : InAppPurchaseServiceBase
	{
		public override string ServiceName { get { return "iap-test"; } }

		public override Task<InAppPurchaseServiceResult> Screen(PurchasableItem item)
		{
			return Task.FromResult(new InAppPurchaseServiceResult(new Dictionary<string, object>()));
		}

		public override Task<InAppPurchaseServiceResult> FetchProducts(IEnumerable<string> productIds)
		{
			return Task.FromResult(new InAppPurchaseServiceResult(new ErrorInfo(null, "unreachable")));
		}

		public override Task<InAppPurchaseServiceResult> Validate(Transaction transaction)
		{
			return Task.FromResult(new InAppPurchaseServiceResult(new Dictionary<string, object> { { "status", true } }));
		}

		public override Task Failed(Transaction transaction)
		{
			return Task.CompletedTask;
		}

		public override Task<InAppPurchaseServiceResult> FetchTransactionHistory(int page, int perPage)
		{
			return Task.FromResult(new InAppPurchaseServiceResult(new ErrorInfo(null, "unreachable")));
		}
	}

	readonly string dataPath;

	public PaymentsTests()
	{
		EngineLoop.Reset();
		dataPath = Path.Combine(Path.GetTempPath(), "p01-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		EngineLoop.DataPath = dataPath;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		EngineLoop.DataPath = null;
		try
		{
			Directory.Delete(dataPath, true);
		}
		catch (IOException)
		{
		}
	}

	[Fact]
	public void APurchaseStaysUnpaidUntilTheStoreReportsItPaid()
	{
		var settings = new InAppPurchaseSettings.Builder { GameVersion = "1.0", ClientSharedKey = "key" }.Build();
		var log = DispatchProxy.Create<ILogService, Succeeding>();
		var track = DispatchProxy.Create<ITrackService, Succeeding>();

		// The catalogue saved by an earlier run holds one pack.
		var serializer = new FileCatalogSerializer(settings.CachedCatalogFilePath);
		var pack = new CatalogProduct { Id = "gems_100", Name = "100 gems", ProductId = "com.game.gems100", UsdAmount = 0.99m, Category = "gems" };
		serializer.Save(new CachedCatalog(new[] { new PurchasableItem(pack) }, DateTime.UtcNow)).PreventUncheckedError();

		var purchaser = InAppPurchaser.CreateWithCatalogFromFile(new UnreachableCatalog(), new ValidatingService(), track, settings,
			new TransactionQueue(settings, log, track), log, serializer, null, null);
		var completed = new List<Transaction>();
		var failed = new List<Transaction>();
		var cancelled = new List<Transaction>();
		purchaser.PurchaseCancelled += (sender, e) => cancelled.Add(e.Transaction);
		purchaser.PurchaseCompleted += (sender, e) => completed.Add(e.Transaction);
		purchaser.PurchaseFailed += (sender, e) => failed.Add(e.Transaction);

		Assert.True(purchaser.PurchasableItemsById.ContainsKey("gems_100"));
		Task purchase = purchaser.Purchase("com.game.gems100");
		EngineLoop.RunSeconds(5f);

		// The billing bridge answers unpaid: the purchase ends cancelled, neither paid nor failed.
		Assert.IsType<GooglePlayStore>(purchaser.Store);
		Assert.True(purchase.IsCompleted);
		Assert.Single(cancelled);
		Assert.Empty(completed);
		Assert.Empty(failed);

		// The store reports the purchase paid.
		string purchaseData = "{\"orderId\":\"GPA.1\",\"packageName\":\"com.game\",\"productId\":\"com.game.gems100\",\"purchaseTime\":1700000000000,\"purchaseState\":0,\"purchaseToken\":\"token\"}";
		string callback = Wellezo.Core.JsonUtil.Json.Serialize(new Dictionary<string, object>
		{
			{ "status", true }, { "RESULT_CODE", -1 }, { "RESPONSE_CODE", 0 },
			{ "INAPP_PURCHASE_DATA", purchaseData }, { "INAPP_DATA_SIGNATURE", "sig" },
		});
		purchaser.Store.OnPurchaseCallback(new PluginCallbackData("purchase", callback));

		Assert.Single(completed);
		Assert.Equal("com.game.gems100", completed[0].ProductId);
		Assert.Equal("GPA.1", completed[0].TransactionId);
	}
}
