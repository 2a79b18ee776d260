using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// Opened when the goods that arrived from the back forty do not fit in storage: shows what they
/// sell for, and Sell sells them all for coins.
/// </summary>
public class BackFortyInventoryFullDialog : MonoBehaviour
{
	public UILabel PriceLabel;

	public SVButtonCallDelegate SellButton;

	private void Start()
	{
		if (PriceLabel != null)
		{
			PriceLabel.text = WellezoConvert.ToStringInvariant(BackFortyManager.Instance.GetBarnFullSellPrice());
		}
		if (SellButton != null)
		{
			SellButton.OnActivateMethod = OnSellClick;
		}
	}

	private void OnSellClick(SVButtonCallDelegate dispatchingComponent)
	{
		BackFortyManager.Instance.SellGoods(dispatchingComponent.transform.position);
		SVUIManager.Instance.CloseDialog(gameObject, false);
	}
}
