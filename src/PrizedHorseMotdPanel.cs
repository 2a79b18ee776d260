/*
 * Shows a prized animal market item by name and visual, taking the id from the card and falling
 * back to a fixed id when the card has none. A purchase click closes the main MOTD dialog and
 * opens the market dialog for that item. Closing targets this object's own SVDialog when present,
 * otherwise the main MOTD dialog.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class PrizedHorseMotdPanel : MonoBehaviour, IMotdData
{
	public UILabel NameLabel;
	public GameObject AnimalAnchor;

	/// <summary>
	/// Kept when MotdData is null or its marketItemId is empty.
	/// </summary>
	private string _itemId = "Cow_Prized_01";	// default/fallback value

	public ProtoMotd MotdData { get; set; }		// required for IMotdData
	public MotdMainDialog MotdMainDialog { get; set; }

	void Start()
	{
		if (!Application.isPlaying)
			return;

		// Grab the item ID from the card.
		if(MotdData != null && !string.IsNullOrEmpty(MotdData.marketItemId))
		{
			_itemId = MotdData.marketItemId;
		}

		if (NameLabel != null)
		{
			ProtoData item = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(_itemId); 
			if (item != null)
			{
				NameLabel.text = item.GetItemName();
			}
		}

		if (AnimalAnchor != null)
		{
			UIHelper.RemoveAllChildren(AnimalAnchor);
			UIHelper.AttachVisual(AnimalAnchor, _itemId);
		}
	}

	void OnPurchaseClick()
	{
		// Closes the main dialog before opening the market, so the two dialogs are not shown
		// together.
		if (this.MotdMainDialog != null) SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);

		Market.OpenDialog(_itemId);
	}

	void OnCloseClick()
	{
		ClosePanel();
	}

	/// <summary>
	/// Closes MOTD panel
	/// </summary>
	public void ClosePanel()
	{
		SVDialog svd = GetComponent<SVDialog>();
		if (svd == null)
		{
			if (this.MotdMainDialog != null) SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
		}
		else
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}
}
