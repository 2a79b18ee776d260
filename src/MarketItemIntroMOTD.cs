/*
 * A message-of-the-day card promoting one market item. Purchase closes the card and then opens the
 * market on MarketItemID; close just closes it. ClosePanel prefers the hosting MotdMainDialog and
 * falls back to this object.
 */
using UnityEngine;

public class MarketItemIntroMOTD : MonoBehaviour, IMotdData
{
	public string MarketItemID;

	public ProtoMotd MotdData { get; set; }
	public MotdMainDialog MotdMainDialog { get; set; }

	#region Events called from UI.
	void OnPurchaseClick()
	{
		CloseAndOpenMarket();
	}

	void OnCloseClick()
	{
		ClosePanel();
	}

	void CloseAndOpenMarket()
	{
		ClosePanel();
		Market.OpenDialog(MarketItemID);
	}
	#endregion // Events called from UI.

	public void ClosePanel()
	{
		if (this.MotdMainDialog != null)
			SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
		else
			SVUIManager.Instance.CloseDialog(this.gameObject);
	}
}
