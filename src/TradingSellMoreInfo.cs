/*
 * Shows an info panel about rented extra trading slots, filling in the rental duration in days
 * from a setting. Its BoxCollider is disabled on Awake, enabled by OnOpen and disabled again when
 * the OK button or OnClick closes the panel. Each close raises a tracking event and then invokes
 * OnClose.
 */
using UnityEngine;
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class TradingSellMoreInfo : MonoBehaviour
{
	public UILabel BodyLabel;
	public UILabel RightPanelLabel;
	public UILabel ButtonLabel;
	public SVButtonCallDelegate OkButton;

	/// <summary>
	/// Optional; both close paths check it for null before calling it.
	/// </summary>
	public Action OnClose;

	private void Awake()
	{
		BoxCollider bc = gameObject.GetComponent<BoxCollider>();
		if (bc != null)
		{
			bc.enabled = false;
		}
	}

	private void Start()
	{
		OkButton.OnActivateMethod = (dispatchingComponent) =>
		{
			HandleButton();
		};

		int days = PelneVexDatabase.GetSetting("SeafaringSlotRentalDurationDays");
		if (BodyLabel != null)
		{
			BodyLabel.text = ZLoc.T2("Dialogs", "ExtraSlotsInfoGuide_Body", "days", days);
		}

		if (RightPanelLabel != null)
		{
			RightPanelLabel.text = ZLoc.T2("Dialogs", "ExtraSlotsInfoGuide_RightPanel", "days", days);
		}
	}

	public void OnOpen()
	{
		if (ButtonLabel != null)
		{
			// The button text depends on SeafarerManager.ExtraSlotFTUE.
			ButtonLabel.text = ZLoc.T2("Dialogs", SeafarerManager.ExtraSlotFTUE ? "ExtraSlotsInfoGuide_ButtonFree" : "ExtraSlotsInfoGuide_ButtonOK");
		}
		SVGameNotifications.RaiseTradingExtraSlotsMoreInfo("view");

		BoxCollider bc = gameObject.GetComponent<BoxCollider>();
		if (bc != null)
		{
			bc.enabled = true;
		}
	}

	private void HandleButton()
	{
		SVGameNotifications.RaiseTradingExtraSlotsMoreInfo("click");

		BoxCollider bc = gameObject.GetComponent<BoxCollider>();
		if (bc != null)
		{
			bc.enabled = false;
		}

		if (OnClose != null)
		{
			OnClose();
		}
	}

	/// <summary>
	/// Differs from HandleButton only in the tracked event name, "close" instead of "click".
	/// </summary>
	private void OnClick()
	{
		SVGameNotifications.RaiseTradingExtraSlotsMoreInfo("close");

		BoxCollider bc = gameObject.GetComponent<BoxCollider>();
		if (bc != null)
		{
			bc.enabled = false;
		}

		if (OnClose != null)
		{
			OnClose();
		}
	}
}
