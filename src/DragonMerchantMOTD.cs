/*
 * MOTD card that hooks its unlock button in Start. Unlocking closes the host dialog and opens the
 * market dialog for HouseDragon_01, while closing only shuts the host dialog.
 */
using UnityEngine;


public class DragonMerchantMOTD : MonoBehaviour, IMotdData
{
	public SVButtonCallDelegate UnlockButton;
	public UILabel CrownAmount;
	
	public ProtoMotd MotdData { get; set; }

	public MotdMainDialog MotdMainDialog { get; set; }

	void Start()
	{
		UnlockButton.Clicked += OnUnlockButtonClicked;
		CrownAmount.text = "999";
	}

	void OnUnlockButtonClicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (MotdMainDialog != null)
		{
			SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject, false);
		}
		Market.OpenDialog("HouseDragon_01");
	}

	void OnCloseClick()
	{
		if (MotdMainDialog != null)
		{
			SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject, false);
		}
	}
}
