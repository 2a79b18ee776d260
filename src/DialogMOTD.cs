/*
 * Generic MOTD card that counts either a click or a close for its MOTD id. Assigning
 * MotdMainDialog is what scales scaleTransform by scaleAmount and disables hideHud, so each
 * assignment scales it again. A click sets clickedThrough, which stops the destroy handler from
 * also counting a close.
 */
using UnityEngine;

public class DialogMOTD : MonoBehaviour, IMotdData
{
	public Transform scaleTransform;
	public float scaleAmount;
	public HideHud hideHud;
	public string defaultMotdId;

	private MotdMainDialog motdMainDialog;
	private bool clickedThrough = false;
	
	public ProtoMotd MotdData { get; set; }
	
	public MotdMainDialog MotdMainDialog 
	{
		get
		{
			return motdMainDialog;
		}
		
		set
		{
			motdMainDialog = value;
			if (scaleTransform != null)
			{
				Vector3 a = scaleTransform.localScale;
				a *= scaleAmount;
				scaleTransform.localScale = a;
			}
			if (hideHud != null)
			{
				hideHud.enabled = false;
			}
		}
	}

	void OnDestroy()
	{
		if (this != null)
		{
			if (!clickedThrough)
			{
				if (MotdData != null)
				{
					// A close is counted only when the card was not clicked through and its id is
					// the dialog's currently selected MOTD id.
					if (global::MotdMainDialog.SelectedMotdId == MotdData.id)
					{
						StatManager.Instance.TrackCount("hud_clicks", "motd", MotdData.id, "close", 1);
					}
				}
			}
		}
	}

	void OnClick()
	{
		// Without MotdData the inspector's defaultMotdId is tracked; a null or empty id skips
		// tracking but the panel still closes.
		string embedAdvertisementID = MotdData != null ? MotdData.id : defaultMotdId;
		if (embedAdvertisementID != null && embedAdvertisementID != string.Empty)
		{
			StatManager.Instance.TrackCount("hud_clicks", "motd", embedAdvertisementID, "click", 1);
		}

		clickedThrough = true;
		ClosePanel();
	}

	public void ClosePanel()
	{
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog == null)
		{
			if (MotdMainDialog != null)
			{
				SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject, false);
			}
		}
		else
		{
			SVUIManager.Instance.CloseDialog(this.gameObject, false);
		}
	}
}
