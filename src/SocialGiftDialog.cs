using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using UnityEngine;

/// <summary>
/// The social gifting dialog (or tab): the gifts received for its destination, kept while it is
/// open for its panels, and the move between its send and receive panels.
/// </summary>
public class SocialGiftDialog : MonoBehaviour
{
	/// <summary>
	/// Which gifts the dialog is for.
	/// </summary>
	public SocialGiftManager.DestinationType DestinationLabel = SocialGiftManager.DestinationType.INBOX;

	public GameSettingsTab GiftingSendTab;

	public GameSettingsTab GiftingReceiveTab;

	/// <summary>
	/// The gifts received for the destination, taken when the dialog starts.
	/// </summary>
	public List<MarketV2EntitySocial> GiftsCache { get; private set; }

	protected virtual void Awake()
	{
		GiftsCache = new List<MarketV2EntitySocial>();
	}

	protected virtual void Start()
	{
		if (SocialGiftManager.Instance != null)
		{
			GiftsCache = new List<MarketV2EntitySocial>(SocialGiftManager.Instance.GetEntitiesForDestination(DestinationLabel));
		}
	}

	protected virtual void OnDestroy()
	{
	}

	/// <summary>
	/// Whether the dialog is shown.
	/// </summary>
	public bool IsActive()
	{
		return gameObject.activeInHierarchy;
	}

	public void TransitionToGiftingTab(GameSettingsTab tab)
	{
		if (tab != null)
		{
			tab.Select();
		}
	}
}
