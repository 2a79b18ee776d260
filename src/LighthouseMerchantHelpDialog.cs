/*
 * Shows a help dialog that lists power pins in a snapping, scrollable grid and shows the
 * description of the pin that is snapped or tapped. Start caches database entries for the
 * configured pin ids, builds the cells, and subscribes to panel-snap notifications, which
 * OnDestroy undoes. Snapping and clicking both end in SetDescription, which reads the same cache.
 * The static goBack flag is shared by every instance and decides whether OnRestore reopens the
 * dialog or closes it.
 */
using UnityEngine;
using System.Collections.Generic;
public class LighthouseMerchantHelpDialog : MonoBehaviour
{
	[HideInInspector]
	public static bool goBack = false;	
	public UIScrollView draggablePanel;
	public UIGrid itemGrid;
	public UILabel DescriptionLabel;
	public GameObject CellPrefab;	
	public SVSnappedPanel snappedPanel;
	private LighthouseMerchantHelpCell oldSelectedCell;
	public string PlaceholderPinIcon;
	public string[] PowerPins;
	/// <summary>
	/// Holds only the pin ids whose database lookup returned an item. An id missing here falls back
	/// to icon-by-name and localized text. Each id must appear once in PowerPins, since Add throws
	/// on a duplicate key.
	/// </summary>
	private Dictionary<string, ProtoInventoryItem> PowerPinInfo = new Dictionary<string, ProtoInventoryItem>();
	
	private void Awake()
	{		
	}

	private void Start()
	{
		StatManager.Instance.TrackCount("hud_clicks", "motd", "Help-LighthouseShipping", "view", null, null, 1);		
		foreach (string pin in PowerPins)
		{
			ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(pin);
			if (item != null)
			{				
				PowerPinInfo.Add(pin, item);
			}
		}
		Populate();
		// Disperses the HUD and then blocks other HUD tweens until OnDestroy clears the flag.
		HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
		HUDTween.MomentarilyPreventOtherTweens = true;
		TormeVexNotifications.PanelSnapped += SnapCallback;
	}
	
	private void OnDestroy()
	{
		HUDTween.MomentarilyPreventOtherTweens = false;
		TormeVexNotifications.PanelSnapped-= SnapCallback;
	}
	
	public void Populate()
	{
		// destroy any cells
		while (itemGrid.transform.childCount > 0)
		{
			Transform item = itemGrid.transform.GetChild(0);
			// Detaching first makes childCount drop right away. Unity destroys objects at the end
			// of the frame, so without this the loop would keep reading the same first child.
			item.parent = null;
			NGUITools.Destroy(item.gameObject);
		}
		
		// now populate the grid with the power pin entries
		foreach (string pin in PowerPins)
		{
			AddPowerPinCell(pin);
		}

		// Repositioning and resetting the scroll position are needed after the rebuild so the new
		// cells are laid out and shown from the start.
		itemGrid.Reposition();
		draggablePanel.ResetPosition();
	}
	
	private void AddPowerPinCell(string name)
	{
		LighthouseMerchantHelpCell cell = NGUITools.AddChild(itemGrid.gameObject, CellPrefab).GetComponent<LighthouseMerchantHelpCell>();
		string icon = string.Empty;
		ProtoInventoryItem proto = null;
		// Icon choice: a cached item uses its own Icon; "PlaceholderPin_01" uses the configured
		// placeholder sprite; any other unknown id is used as the sprite name itself.
		if(!PowerPinInfo.TryGetValue(name, out proto))
		{
			if(name == "PlaceholderPin_01")
			{
				icon = PlaceholderPinIcon;
			}
			else
			{
				icon = name;
			}
		}
		else
		{
			icon = proto.Icon;
		}
		cell.SetIcon(name, icon);
		cell.Click += new System.Action<LighthouseMerchantHelpCell>(cell_Click);
		// Every new cell starts deselected. SnapCallback later highlights whichever cell the panel
		// snaps to.
		cell.SetSelectedEffects(false, 0.05f);
	}

	private void SnapCallback(UnityEngine.GameObject panel, UnityEngine.GameObject gameObject)
	{
		// The notification fires for any snapped panel, so only this dialog's panel is handled.
		if (panel == snappedPanel.Panel)
		{		
			LighthouseMerchantHelpCell selectedCell = snappedPanel.SelectedItem ? snappedPanel.SelectedItem.GetComponent<LighthouseMerchantHelpCell>() : null;
			// Returning early on an unchanged selection avoids replaying the 0.25 s
			// select/deselect effects.
			if (oldSelectedCell == selectedCell)
			{
				return;
			}
			
			if (oldSelectedCell)
			{
				oldSelectedCell.SetSelectedEffects(false, 0.25f);
			}
			
			if (selectedCell)
			{
				selectedCell.SetSelectedEffects(true, 0.25f);				
				SetDescription(selectedCell.PinName);				
			}
			
			oldSelectedCell = selectedCell;
		}
	}
		
	/// <summary>
	/// Sets or clears the dialog that the scrim's tap-to-dismiss component closes. It does nothing
	/// if the dialog, scrim or component is absent.
	/// </summary>
	private void SetTapOutside(bool enabled)
	{		
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog == null)
		{
			return;
		}
		
		GameObject scrim = dialog.dialogScrim;
		if (scrim == null)
		{
			return;
		}		
		
		SVDismissDialogOnTap dismiss = scrim.GetComponent<SVDismissDialogOnTap>();
		if (dismiss != null)
		{
			dismiss.Dialog = enabled ? gameObject : null;
		}
	}
	
    private void OnDialogClosing()
    {	
        // cleanup		
        StatManager.Instance.TrackCount("hud_clicks", "motd", "Help-LighthouseShipping", "close", null, null, 1); // track as help (with close)		
		// Unsubscribes every cell's Click handler before the dialog goes away.
		LighthouseMerchantHelpCell[] cells = itemGrid.gameObject.GetComponentsInChildren<LighthouseMerchantHelpCell>();		
		foreach (LighthouseMerchantHelpCell cell in cells)
		{			
			cell.Click -= new System.Action<LighthouseMerchantHelpCell>(cell_Click);			
		}		
    }
	
	private void cell_Click(LighthouseMerchantHelpCell sender)
	{
		if (snappedPanel != null && gameObject.activeSelf)
		{						
			// Setting SelectedItem moves the snapped panel to the tapped cell. SetDescription
			// still runs below, because tapping the already-selected cell changes nothing here.
			if (snappedPanel.SelectedItem != sender.transform)
			{								
				snappedPanel.SelectedItem = sender.transform;				
			}
			SetTapOutside(false);
			goBack = false;			
			SetDescription(sender.PinName);// make sure description is set, even if user is double clicking a cell			
		}		
	}	
	
	private void SetDescription(string name)
	{
		if (DescriptionLabel != null)
		{
			string desc = string.Empty;
			ProtoInventoryItem item = null;
			if(!PowerPinInfo.TryGetValue(name, out item))
			{
				// For an uncached id the text comes from the "Item" localization table under the
				// key id + "_description". For example, "PinX" becomes "PinX_description".
				desc = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Item", name + "_description", null);
			}
			else
			{				
				desc = item.GetItemName() + ":\n" + item.GetItemDescription(null);			
			}
			DescriptionLabel.text = desc;
		}	
	}	

    public void OnRestore()
    {		
		// Unity's overloaded null check is true once this component has been destroyed, so a stale
		// restore call is ignored.
		if (this == null || gameObject == null)
		{
			return;
		}
		if (goBack)
		{						
			gameObject.SetActive(true);
			SetTapOutside(true);
			Populate();			
		}
		else
		{			
			SVUIManager.Instance.CloseDialog(gameObject, false);
		}      
    }	
}
