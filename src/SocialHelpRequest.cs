/*
 * Represents a request for help with one orderboard order, carried as a reverse trading offer
 * whose payload is this request as comma-separated text. The requester builds it from an order,
 * then Send posts the offer; on success it posts to coop chat for Club requests, raises the
 * requested event and saves the user blob. A helper rebuilds it from the received offer, checks
 * IsCompletable, then Fulfill buys the offer and messages the requester, and Grant takes the items
 * and shows the rewards. The requester later calls Collect, which marks the request collected only
 * if it has not expired. Serialize and Deserialize must keep the same field order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;

public class SocialHelpRequest
{
	/// <summary>
	/// Set by the TradingOffer constructor and replaced by each Send; the other constructors leave
	/// it null until Send, and GetHelperZid then reports "anon".
	/// </summary>
	private TradingOffer _offer;

	public string _offerId;
	public string _requesterId;
	public string _orderboardId;
	public int _orderIndex;
	public long _expires;
	public SocialHelpRequestType _type;
	public SocialHelpRequestState _state;
	public string _itemId;
	public int _itemQty;
	public int _coinReward;
	public int _xpReward;

	public const string SOCIAL_HELP_REQUEST_FULFILLED = "socialHelpFulfilled";
	/// <summary>
	/// Static, so it is shared by every request: only one Fulfill can be in flight at a time, and
	/// both buy callbacks clear it.
	/// </summary>
	private static bool _waitingForFulfillRequest = false;

	public SocialHelpRequest(){}

	public SocialHelpRequest(TradingOffer offer)
	{
		_offer = offer;
		// The payload is the string Serialize wrote when the requester posted the offer.
		this.Deserialize(offer._reverseAuctionData);
	}

	public SocialHelpRequest(SocialHelpRequestType type, string orderboardId, int orderIndex)
	{
		this._requesterId = SVGameManager.PlayerIDString;
		this._type = type;
		this._state = SocialHelpRequestState.Requested;
		this._orderboardId = orderboardId;
		this._orderIndex = orderIndex;
		this._expires = OrderboardManager.Instance.GetExpirationTimestampForWholesale(orderboardId);

		// Copy the item info from the orderboard - orderboard segments have 1 TASK and N REWARDS
		Order order = OrderboardManager.Instance.GetSpecificOrder(orderboardId, orderIndex);
		// Only the first task is copied. With no tasks, the item stays null and quantity and
		// rewards stay 0. If several rewards are coins or XP, the last one wins.
		if (order.Tasks != null && order.Tasks.Count > 0) 
		{
			_itemId = order.Tasks[0].ItemId;
			_itemQty = order.Tasks[0].Quantity;
			foreach (ItemReward reward in order.Rewards)
			{
				if (reward.IsCoin)
				{
					_coinReward = reward.Quantity;
				}
				if (reward.IsXp)
				{
					_xpReward = reward.Quantity;
				}
			}
		}
		
		SocialHelpManager.Instance.Log("Created Request: " + Serialize());
	}

	public bool IsMine()
	{
		return (_requesterId == SVGameManager.PlayerIDString);
	}

	public void Send()
	{
		//create the offer and send it 
		_offerId = CreateOfferID();
		// _offerId is assigned first so that it ends up as the tenth payload field. The last
		// argument turns the minutes setting into seconds, for example 30 becomes 1800.
		_offer = TradingOffer.CreateReverseOffer(_offerId, _expires, _itemId, _itemQty, Serialize(), false, (int)PelneVexDatabase.GetSetting("JackActiveTimeMinutes") * 60);
		TradingManager.Instance.PostOffer(_offer, true, "quick_trade", OnSuccessPostOfferResponse, OnFailedPostOfferResponse);
	}

	public void Extend()
	{
		//If the offer is active - cancel and re-send
		if (_offer.state == TradingOffer.State.ACTIVE)
		{
			// Neither call waits for the other to finish. The new offer keeps the same _expires
			// but gets a fresh ID, because CreateOfferID uses the current time.
			Cancel();
			Send();
		}
	}

	public void Cancel()
	{
		SocialHelpManager.Instance.Log("Cancel Offer: " + this.Serialize()+ " - " + _offer.state);
		TradingManager.Instance.CancelOffer(_offer,
			delegate(string userZid, List<TradingOffer> offers)
			{
				SocialHelpManager.Instance.Log("Cancel Success: " + Serialize());
			},
			delegate(TradingOffer failedOffer, TradingService.AuctionError error)
			{
				SVDebugLog.SplunkLog("SocialHelpManager.Cancel", error.Category, error.ToString());
				SocialHelpManager.Instance.Log("Error: " + error.Message);
			});
	}

	/// <summary>
	/// A second call made while a buy is pending gets only failCallback, and nothing is sent.
	/// </summary>
	public void Fulfill(System.Action callback = null, System.Action failCallback = null)
	{
		if (_waitingForFulfillRequest)
		{
			if (failCallback != null) failCallback();
			return;
		}

		_waitingForFulfillRequest = true;

		// This is set before the buy result arrives, and the error callback leaves it as it is.
		_state = SocialHelpRequestState.Fulfilled;
		TradingManager.Instance.service.BuyOffer(_offer,
			delegate(TradingOffer failedOffer, TradingService.AuctionError error)
			{
				SVDebugLog.SplunkLog("SocialHelpManager.Fulfill", error.Category, error.ToString());
				SocialHelpManager.Instance.Log("Error: " + error.ToString());
				_waitingForFulfillRequest = false;
				if (failCallback != null) failCallback();
				return false;
			},
			delegate(string userZid, List<TradingOffer> offers)
			{
				SocialHelpManager.Instance.Log("Fulfill Success: " + Serialize());

				MobileStorageOpSuccessHandler onAppendSuccess = delegate(List<string> sentToFriendIDs, Dictionary<string, object> blobData)
				{
					SocialHelpManager.Instance.Log("Append Fulfill Success: " + Serialize());
				};
				MobileStorageOpErrorHandler onAppendError = delegate(string statusCode, string statusDetail)
				{
					SocialHelpManager.Instance.Log(string.Format("Append Fulfill Failure: {0}-{1} : {2}", statusCode, statusDetail, Serialize()));
				};

				Dictionary<string, string> message = new Dictionary<string, string>();
				message[SOCIAL_HELP_REQUEST_FULFILLED] = Serialize();
				// Tells the requester about the purchase through their append blob, under the
				// SOCIAL_HELP_REQUEST_FULFILLED key.
				FriendAppendBlobManager.Instance.SendMessage(WellezoConvert.ToStringInvariant(_requesterId), message, onAppendSuccess, onAppendError);

				// Runs as soon as the message is queued, before its success or error handler.
				if(callback != null)
					callback();

				// The fulfilled event is raised only when the requester is found in the local
				// friend list.
				Friend requester = SocialManager.Instance.GetFriendByPID(WellezoConvert.ToStringInvariant(_requesterId), false);
				if (requester != null)
				{
					Order specificOrder = OrderboardManager.Instance.GetSpecificOrder(_orderboardId, _orderIndex);
					SocialHelpManager.RaiseHelpFulfilled(requester, _offer, specificOrder);
				}

				_waitingForFulfillRequest = false;
			});
	}

	public bool IsCompletable()
	{
		Dictionary<string, int> items = new Dictionary<string, int>();
		items[_itemId] = _itemQty;
		// True when the player holds at least _itemQty of _itemId.
		return InventoryHelper.Currency.CheckInventory(items);
	}

	public void Grant()
	{
		Dictionary<string, int> items = new Dictionary<string, int>();
		items[_itemId] = _itemQty;
		// Takes the items without checking first; IsCompletable is where that check happens.
		InventoryHelper.Currency.DeductInventory(items, "SocialHelpRequest");

		// The reward animations start from the centre of the screen, at viewport point 0.5, 0.5.
		Vector3 trueOrigin = UICamera.mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f));
		UIHelper.DooberReward((string)PelneVexDatabase.GetSetting("SoftCostCurrency"), _coinReward, trueOrigin);
		UIHelper.DooberReward("xp", _xpReward, trueOrigin);

		GraphManager.RaiseFriendableInteraction(_requesterId, GraphManager.FriendReason.I_HELPED, _itemId);
	}

	public void Collect()
	{
		SocialHelpManager.Instance.Log("Attempting to Collect: " + this.Serialize());
		TradingManager.Instance.service.CollectOffer(_offer,
			delegate(string userZid, List<TradingOffer> offers)
			{
				SocialHelpManager.Instance.Log("Collect Success: " + Serialize());
				// The service collect has already succeeded, but only an unexpired request is
				// marked and credited. For example, with _expires 1000 and a current time of 999
				// it is marked; at 1001 it is only logged.
				if (_expires >= SVTime.CurrentUnix())
				{
					SocialHelpManager.Instance.MarkRequestAsCollected(this);
					string helper = GetHelperZid();
					// "anon" means there is no offer, so there is no buyer to credit.
					if (helper != "anon")
					{
						GraphManager.RaiseFriendableInteraction(GetHelperZid(), GraphManager.FriendReason.HELPED_ME, _itemId);
					}
				}
				else
				{
					SocialHelpManager.Instance.Log("Expired: " + _expires);
				}
			},
			delegate(TradingOffer failedOffer, TradingService.AuctionError error)
			{
				SVDebugLog.SplunkLog("SocialHelpManager.Collect", error.Category, error.ToString());
				SocialHelpManager.Instance.Log("Error: " + error.Message);
				return false;
			});
	}

	private void OnSuccessPostOfferResponse(string userZid, List<TradingOffer> tradingOffers)
	{
		// Only Club requests are announced in the coop notification chat.
		if (_type == SocialHelpRequestType.Club)
		{
			SendAllianceMessage();
		}

		foreach (var tradingOffer in tradingOffers)
		{
			SocialHelpManager.Instance.Log(tradingOffer.id);
		}

		Order specificOrder = OrderboardManager.Instance.GetSpecificOrder(_orderboardId, _orderIndex);
		SocialHelpManager.RaiseHelpRequested(_type, _offer, specificOrder);

		SVGameManager.RequestSaveUserBlob();
	}

	private void OnFailedPostOfferResponse(TradingOffer failedOffer, TradingService.AuctionError error)
	{
		SVDebugLog.SplunkLog("SocialHelpManager.OnFailedPostOfferResponse", error.Category, error.ToString());

		SocialHelpManager.Instance.Log("Failed to post offer: "+ error);
	}

	private void SendAllianceMessage()
	{

		AllianceChatMessage message = new AllianceChatMessage("notifSocialRequest");
		message.Payload = Serialize();
		AllianceManager.SendCustomMessageToChat(AllianceChatManager.NotifConversation, message, delegate(string error)
		{
			if (error != null)
			{
				SocialHelpManager.Instance.Log("Failed to send Social Buy notif message to coop: " + error);
			}
			else
			{
				SocialHelpManager.Instance.Log("Message Sent Successfully: " + Serialize());
			}
		});
	}

	public void Deserialize(string data)
	{
		string[] trueStrings = data.Split(',');
		// Data with no comma leaves the fields untouched. Otherwise nine fields are read by
		// position, and a tenth, if present, is taken as the offer ID.
		if (trueStrings.Length > 1)
		{
			_orderboardId 	= trueStrings[0];
			_orderIndex 	= int.Parse(trueStrings[1]);
			_expires 		= long.Parse(trueStrings[2]);
			// The enum is parsed by name, which matches how string.Format writes it in Serialize.
			_type 			= (SocialHelpRequestType)Enum.Parse(typeof(SocialHelpRequestType), trueStrings[3]);
			_itemId 		= trueStrings[4];
			_itemQty 		= int.Parse(trueStrings[5]);
			_coinReward 	= int.Parse(trueStrings[6]);
			_xpReward 		= int.Parse(trueStrings[7]);
			_requesterId	= trueStrings[8];

			if (trueStrings.Length > 9)
			{
				_offerId = trueStrings[9];
			}
		}
	}

	public string Serialize()
	{
		// A null _offerId is written as an empty string, so ten fields are always produced. A
		// comma inside any value would shift every later field on Deserialize.
		return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}", 
			                 _orderboardId, _orderIndex, _expires, _type, _itemId, _itemQty, _coinReward, _xpReward, _requesterId, _offerId
		);
	}

	private string CreateOfferID()
	{
		// The order index, Unix time and device identifier are joined and then hashed, so a resend
		// in a later second gives a different ID.
		string str = WellezoConvert.ToStringInvariant(_orderIndex) + SVTime.CurrentUnix() + SVSystemInfo.deviceUniqueIdentifier;
		return MobileStorageManager.Md5Sum(str);;
	}

	public string GetHelperZid()
	{
		string helper = "anon";
		if (_offer != null)
		{
			helper = _offer.buyerZid;
		}
		return helper;
	}
}
