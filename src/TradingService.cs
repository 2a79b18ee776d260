using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Dravalin.Services.Common;

/// <summary>
/// The trading (auction) service's client: posts, buys, collects, closes, cancels, claims and
/// advertises offers, and searches the advertised ones, through the services client at
/// auction/v1/... . Replies are handed back on the game's frame loop; the player's own offers are
/// kept in the cache.
/// </summary>
public class TradingService
{
	const string kLogGroup = "TradingService";

	public delegate void UserProc(string userZid, List<TradingOffer> offers);

	/// <summary>
	/// Called when a request about an offer fails; the answer tells whether the failure was handled.
	/// </summary>
	public delegate bool HandleOfferFailure(TradingOffer offer, AuctionError error);

	/// <summary>
	/// Why a request failed: its category ("offline", "transport", "server") and message.
	/// </summary>
	public class AuctionError
	{
		public readonly string Category;
		public readonly string Message;

		public AuctionError(string category, string message)
		{
			Category = category;
			Message = message;
		}

		public override string ToString()
		{
			return Category + ": " + Message;
		}
	}

	/// <summary>
	/// What the game keeps between requests: the offers by seller, the advertised offers found and
	/// when, and when the player may advertise next.
	/// </summary>
	public class TradingCache
	{
		public Dictionary<string, List<TradingOffer>> zidToOfferList = new Dictionary<string, List<TradingOffer>>();
		public List<TradingOffer> advertisedOffers = new List<TradingOffer>();
		public long lastAdvertisedListSyncTime;
		public long nextAdvertisePostTime;
	}

	/// <summary>
	/// Runs the replies' callbacks on the frame loop.
	/// </summary>
	private class Dispatcher : MonoBehaviour
	{
		public readonly ConcurrentQueue<Action> Pending = new ConcurrentQueue<Action>();

		private void Update()
		{
			Action action;
			while (Pending.TryDequeue(out action))
			{
				action();
			}
		}
	}

	public static string PlayerId
	{
		get { return SVGameManager.PlayerIDString; }
	}

	private ServiceClientBase _client;
	private TradingCache _cache = new TradingCache();
	private Dictionary<string, TradingOffer> _pendingCreateOffers = new Dictionary<string, TradingOffer>();
	private Dispatcher _dispatcher;
	private int _offerCounter;

	public TradingCache CacheData
	{
		get { return _cache; }
	}

	public void Initialize(ServiceClientBase client)
	{
		_client = client;
		if (_dispatcher == null)
		{
			GameObject go = new GameObject("TradingService dispatcher");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_dispatcher = go.AddComponent<Dispatcher>();
		}
	}

	public void Destroy()
	{
		if (_dispatcher != null)
		{
			UnityEngine.Object.Destroy(_dispatcher.gameObject);
			_dispatcher = null;
		}
		_client = null;
	}

	/// <summary>
	/// A new offer id, unique for the player: its id, the time and a counter.
	/// </summary>
	public string GetNextOfferID()
	{
		_offerCounter++;
		return PlayerId + "_" + SVTime.CurrentUnix() + "_" + _offerCounter;
	}

	/// <summary>
	/// The offers posted and not yet answered.
	/// </summary>
	public Dictionary<string, TradingOffer>.ValueCollection GetPendingCreateOffers()
	{
		return _pendingCreateOffers.Values;
	}

	private List<TradingOffer> MyOffers
	{
		get
		{
			List<TradingOffer> offers;
			string zid = PlayerId ?? string.Empty;
			if (!_cache.zidToOfferList.TryGetValue(zid, out offers))
			{
				offers = new List<TradingOffer>();
				_cache.zidToOfferList[zid] = offers;
			}
			return offers;
		}
	}

	private static string OfferUrl(TradingOffer offer, string action = null)
	{
		string url = "auction/v1/offers/" + Uri.EscapeDataString(offer.id);
		return action == null ? url : url + "/" + action;
	}

	#region Offers

	public void PostOffer(TradingOffer offer, UserProc onSuccess, HandleOfferFailure failure, string style)
	{
		_pendingCreateOffers[offer.id] = offer;
		Dictionary<string, object> body = offer.Save();
		body["style"] = style;
		Send(OfferUrl(offer), WebMethod.Put, body, reply =>
		{
			_pendingCreateOffers.Remove(offer.id);
			offer.Load(reply);
			MyOffers.Remove(offer);
			MyOffers.Add(offer);
			if (onSuccess != null)
			{
				onSuccess(PlayerId, MyOffers);
			}
		}, error =>
		{
			_pendingCreateOffers.Remove(offer.id);
			TradingNotifications.SendCreateFailureNotification(offer);
			Fail(offer, failure, error);
		});
	}

	public void BuyOffer(TradingOffer offer, HandleOfferFailure failure, UserProc onSuccess)
	{
		Dictionary<string, object> body = new Dictionary<string, object> { { "buyerId", PlayerId } };
		Send(OfferUrl(offer, "buy"), WebMethod.Post, body, reply =>
		{
			offer.UpdateState(PlayerId, TradingOffer.State.CLOSED);
			offer.Load(reply);
			TradingNotifications.SendBuyNotification(offer);
			if (onSuccess != null)
			{
				onSuccess(offer.sellerZid, new List<TradingOffer> { offer });
			}
		}, error => Fail(offer, failure, error));
	}

	public void CollectOffer(TradingOffer offer, UserProc onSuccess, HandleOfferFailure failure)
	{
		Send(OfferUrl(offer, "collect"), WebMethod.Post, null, reply =>
		{
			offer.Load(reply);
			MyOffers.Remove(offer);
			TradingNotifications.SendCollectNotification(offer);
			if (onSuccess != null)
			{
				onSuccess(PlayerId, MyOffers);
			}
		}, error => Fail(offer, failure, error));
	}

	public void CloseOffer(TradingOffer offer, UserProc onSuccess, HandleOfferFailure failure)
	{
		Send(OfferUrl(offer, "close"), WebMethod.Post, null, reply =>
		{
			offer.Load(reply);
			MyOffers.Remove(offer);
			TradingNotifications.SendDeleteNotification(offer);
			if (onSuccess != null)
			{
				onSuccess(PlayerId, MyOffers);
			}
		}, error => Fail(offer, failure, error));
	}

	public void CancelOffer(TradingOffer offer, UserProc onSuccess, HandleOfferFailure failure)
	{
		Send(OfferUrl(offer), WebMethod.Delete, null, reply =>
		{
			offer.UpdateState(offer.buyerZid, TradingOffer.State.CANCELED);
			MyOffers.Remove(offer);
			TradingNotifications.SendDeleteNotification(offer);
			if (onSuccess != null)
			{
				onSuccess(PlayerId, MyOffers);
			}
		}, error => Fail(offer, failure, error));
	}

	public void ClaimOffer(TradingOffer offer, UserProc onSuccess, HandleOfferFailure failure)
	{
		Send(OfferUrl(offer, "claim"), WebMethod.Post, null, reply =>
		{
			offer.UpdateState(offer.buyerZid, TradingOffer.State.CLAIMED);
			offer.Load(reply);
			if (onSuccess != null)
			{
				onSuccess(PlayerId, new List<TradingOffer> { offer });
			}
		}, error => Fail(offer, failure, error));
	}

	/// <summary>
	/// Advertises the offer for duration seconds, or stops advertising it.
	/// </summary>
	public void AdvertiseOffer(TradingOffer offer, bool advertise, int duration, HandleOfferFailure failure)
	{
		Dictionary<string, object> body = new Dictionary<string, object>
		{
			{ TradingOffer.ADVERTISED_KEY, advertise ? 1 : 0 },
			{ "span", advertise ? duration : 0 }
		};
		Send(OfferUrl(offer, "advertise"), WebMethod.Post, body, reply => offer.Load(reply), error => Fail(offer, failure, error));
	}

	/// <summary>
	/// Lets the server give a seller found in a search to other searches again.
	/// </summary>
	public void ReleaseUnreservedUser(string zid)
	{
		if (string.IsNullOrEmpty(zid))
		{
			return;
		}
		Send("auction/v1/sellers/" + Uri.EscapeDataString(zid) + "/release", WebMethod.Post, null, null, null);
	}

	private static void Fail(TradingOffer offer, HandleOfferFailure failure, AuctionError error)
	{
		Debug.Log("[" + kLogGroup + "] Offer " + offer.id + " failed: " + error);
		if (failure != null)
		{
			failure(offer, error);
		}
	}

	#endregion

	#region Searches

	/// <summary>
	/// Searches the advertised offers with the search's parameters, range after range until the
	/// search is complete or has no range left.
	/// </summary>
	public void Search(ITradingSearch search, Action<ITradingSearch> failure, bool reserve)
	{
		RunSearch("auction/v1/offers/advertised", search, failure, reserve);
	}

	/// <summary>
	/// As Search, over all the open offers picked at random.
	/// </summary>
	public void SearchRandomOffers(ITradingSearch search, Action<ITradingSearch> failure, bool reserve)
	{
		RunSearch("auction/v1/offers/random", search, failure, reserve);
	}

	private void RunSearch(string url, ITradingSearch search, Action<ITradingSearch> failure, bool reserve)
	{
		Dictionary<string, object> query = new Dictionary<string, object>(search.GetParams());
		query["reserve"] = reserve;
		Send(url, WebMethod.Post, query, reply =>
		{
			object found;
			Dictionary<string, object> offers = reply.TryGetValue("offers", out found) ? found as Dictionary<string, object> : null;
			if (offers != null)
			{
				foreach (KeyValuePair<string, object> entry in offers)
				{
					Dictionary<string, object> data = entry.Value as Dictionary<string, object>;
					TradingOffer offer = data != null ? TradingOffer.Load(entry.Key, data) : null;
					if (offer != null)
					{
						search.ProcessResult(offer);
					}
				}
			}
			ITradingSearch next = search.IsComplete() ? null : search.Next();
			if (next != null)
			{
				RunSearch(url, next, failure, reserve);
			}
			else
			{
				search.OnSuccess();
			}
		}, error =>
		{
			search.OnFailure();
			if (failure != null)
			{
				failure(search);
			}
		});
	}

	#endregion

	/// <summary>
	/// Sends the request; its reply (a JSON object) or error comes back on the frame loop. Without
	/// a services client the request fails as offline.
	/// </summary>
	private void Send(string url, WebMethod method, Dictionary<string, object> body, Action<Dictionary<string, object>> onReply, Action<AuctionError> onError)
	{
		if (_client == null || _dispatcher == null)
		{
			if (onError != null)
			{
				onError(new AuctionError("offline", "the trading service has no connection"));
			}
			return;
		}
		Dispatcher dispatcher = _dispatcher;
		_client.RequestJson(url, method, body).ContinueWith(task =>
		{
			AuctionError error = null;
			Dictionary<string, object> reply = null;
			if (task.IsFaulted || task.IsCanceled)
			{
				error = new AuctionError("transport", task.Exception != null ? task.Exception.GetBaseException().Message : "canceled");
			}
			else if (!task.Result.IsSuccessful)
			{
				error = new AuctionError("server", task.Result.ErrorInfo != null ? task.Result.ErrorInfo.Message : task.Result.ToString());
			}
			else
			{
				reply = task.Result.ResponseValue ?? new Dictionary<string, object>();
			}
			dispatcher.Pending.Enqueue(() =>
			{
				if (error == null)
				{
					if (onReply != null)
					{
						onReply(reply);
					}
				}
				else if (onError != null)
				{
					onError(error);
				}
			});
		});
	}
}
