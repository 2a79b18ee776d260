using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The message-of-the-day dialog: it shows one card view per message (the card's prefab, whose
/// IMotdData component gets the message and this dialog) and closes when its last card is
/// dismissed.
/// </summary>
public class MotdMainDialog : MonoBehaviour
{
	/// <summary>
	/// Where the card views go; the dialog itself when unset.
	/// </summary>
	public Transform cardContainer;

	/// <summary>
	/// The message whose card is in front.
	/// </summary>
	public static string SelectedMotdId { get; private set; }

	/// <summary>
	/// Opened by the player rather than on logon.
	/// </summary>
	public bool ManuallyOpened { get; set; }

	/// <summary>
	/// The message to put in front when the cards are populated.
	/// </summary>
	public string ManualCenterCardId { get; set; }

	private List<ProtoMotd> _cards;

	/// <summary>
	/// The card views shown now, front card first (the objects that hold each card's IMotdData).
	/// </summary>
	public List<GameObject> Cards
	{
		get
		{
			List<GameObject> cards = new List<GameObject>();
			for (int i = 0; i < _cardViews.Count; i++)
			{
				Component view = _cardViews[i] as Component;
				if (view != null)
				{
					cards.Add(view.gameObject);
				}
			}
			return cards;
		}
	}

	private List<IMotdData> _cardViews = new List<IMotdData>();

	/// <summary>
	/// Opens the dialog on the first message of the card type that passes the asked checks. Null
	/// when no message passes or the dialog can't open.
	/// </summary>
	public static MotdMainDialog OpenCustomMotd(MotdCardType cardType, bool checkRequirements = false, bool checkExperiment = false, bool checkLevel = false, string cardDataProtoId = null, string motdId = null)
	{
		ProtoMotd motd = GetProtoMotdToShow(cardType, checkRequirements, checkExperiment, checkLevel, cardDataProtoId, motdId);
		if (motd == null)
		{
			return null;
		}
		return OpenCustomMotd(motd, false, false, false);
	}

	public static MotdMainDialog OpenCustomMotd(ProtoMotd motd, bool checkRequirements = false, bool checkExperiment = false, bool checkLevel = false)
	{
		if (motd == null || !PassesChecks(motd, checkRequirements, checkExperiment, checkLevel) || SVUIManager.Instance == null)
		{
			return null;
		}
		MotdMainDialog dialog = SVUIManager.Instance.OpenCustomDialog<MotdMainDialog>();
		if (dialog == null)
		{
			return null;
		}
		dialog.ManuallyOpened = true;
		dialog.ManualCenterCardId = motd.id;
		dialog._cards = new List<ProtoMotd> { motd };
		dialog.PopulateMotdCards();
		return dialog;
	}

	/// <summary>
	/// The first message of the card type (and of the id and the card data, when given) that
	/// passes the asked checks.
	/// </summary>
	public static ProtoMotd GetProtoMotdToShow(MotdCardType cardType, bool checkRequirements, bool checkExperiment, bool checkLevel, string cardDataProtoId, string motdId)
	{
		Dictionary<string, ProtoMotd> motds = PelneVexDatabase.GetDataByType<ProtoMotd>();
		if (motds == null)
		{
			return null;
		}
		foreach (ProtoMotd motd in motds.Values)
		{
			if (motd.cardType != cardType)
			{
				continue;
			}
			if (motdId != null && motd.id != motdId)
			{
				continue;
			}
			if (cardDataProtoId != null && System.Array.IndexOf(motd.getCardDataProtoIds() ?? new string[0], cardDataProtoId) < 0)
			{
				continue;
			}
			if (PassesChecks(motd, checkRequirements, checkExperiment, checkLevel))
			{
				return motd;
			}
		}
		return null;
	}

	private static bool PassesChecks(ProtoMotd motd, bool checkRequirements, bool checkExperiment, bool checkLevel)
	{
		if (checkRequirements && !motd.CheckRequirements())
		{
			return false;
		}
		if (checkExperiment && !motd.CheckExperiment())
		{
			return false;
		}
		if (checkLevel && SVLevelManager.Instance != null && SVLevelManager.Instance.Level < motd.levelRequirement)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Builds the card views again: the messages the dialog was opened on, else the cards the
	/// MotdManager picked. The manual center card, when set, goes in front.
	/// </summary>
	public void PopulateMotdCards()
	{
		ClearCardViews();
		List<ProtoMotd> cards = _cards;
		if (cards == null)
		{
			cards = MotdManager.Instance != null ? new List<ProtoMotd>(MotdManager.Instance.ActiveCards) : new List<ProtoMotd>();
		}
		if (!string.IsNullOrEmpty(ManualCenterCardId))
		{
			int center = cards.FindIndex(card => card.id == ManualCenterCardId);
			if (center > 0)
			{
				ProtoMotd centerCard = cards[center];
				cards.RemoveAt(center);
				cards.Insert(0, centerCard);
			}
		}
		Transform parent = cardContainer != null ? cardContainer : transform;
		for (int i = 0; i < cards.Count; i++)
		{
			ProtoMotd card = cards[i];
			GameObject prefab = string.IsNullOrEmpty(card.prefab) ? null : SVAssetManager.Load<GameObject>(card.prefab);
			if (prefab == null)
			{
				Debug.LogError("MotdMainDialog: can't load the card prefab of " + card.id + ": " + card.prefab);
				continue;
			}
			GameObject view = (GameObject)Instantiate(prefab);
			view.transform.parent = parent;
			IMotdData data = view.GetComponentInChildren(typeof(IMotdData)) as IMotdData;
			if (data == null)
			{
				Destroy(view);
				continue;
			}
			data.MotdData = card;
			data.MotdMainDialog = this;
			_cardViews.Add(data);
		}
		SelectedMotdId = _cardViews.Count > 0 ? _cardViews[0].MotdData.id : null;
		if (_cardViews.Count == 0 && !ManuallyOpened)
		{
			Close();
		}
	}

	/// <summary>
	/// Takes the card away; the dialog closes with its last card.
	/// </summary>
	public void DismissCardNow(IMotdData card)
	{
		if (card == null || !_cardViews.Remove(card))
		{
			return;
		}
		Component view = card as Component;
		if (view != null)
		{
			Destroy(view.gameObject);
		}
		if (_cardViews.Count == 0)
		{
			SelectedMotdId = null;
			Close();
		}
		else
		{
			SelectedMotdId = _cardViews[0].MotdData.id;
		}
	}

	private void ClearCardViews()
	{
		for (int i = 0; i < _cardViews.Count; i++)
		{
			Component view = _cardViews[i] as Component;
			if (view != null)
			{
				Destroy(view.gameObject);
			}
		}
		_cardViews.Clear();
	}

	private void Close()
	{
		if (SVUIManager.Instance != null)
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);
		}
	}
}
