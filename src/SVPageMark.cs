/*
 * Page indicator for an SVSnappedPanel: shows OnVisual while TargetPage is selected and OffVisual
 * otherwise, and selects TargetPage when tapped if the object has a collider.
 */
using UnityEngine;

public class SVPageMark : MonoBehaviour {

	public SVSnappedPanel SnappedPanel;
	public GameObject     OnVisual;
	public GameObject     OffVisual;
	public GameObject     TargetPage;
	
	//////////////////////////////////////////////////////////////////////
	// Events
	//////////////////////////////////////////////////////////////////////
	
	void Start()
	{
		if (SnappedPanel != null && SnappedPanel.SelectedItem != null)
			OnPageChange(SnappedPanel.Panel, SnappedPanel.SelectedItem.gameObject);
		
		// Subscribed after the first sync; OnDestroy removes it from the static event.
		TormeVexNotifications.PanelSnapped += OnPageChange;

		if(GetComponent<Collider>() != null)
		{
			UIButtonMessage uiButtonMsg = gameObject.AddComponent<UIButtonMessage>();
			if (uiButtonMsg != null)
			{
				uiButtonMsg.target = this.gameObject;
				uiButtonMsg.functionName = "OnMarkTapped";
			}
		}
	}	

	//////////////////////////////////////////////////////////////////////
	// EVENT CALLBACKS
	//////////////////////////////////////////////////////////////////////

	void OnMarkTapped()
	{
		// Does nothing until both the panel and its target page are assigned.
		if(SnappedPanel != null && TargetPage != null)
		{	
			SnappedPanel.SelectedItem = TargetPage.transform;
		}
	}

	void OnPageChange(GameObject panel, GameObject page)
	{
		// Events from other panels are ignored; both visuals must be assigned, as they are used
		// unchecked.
		if ( (SnappedPanel != null) && (SnappedPanel.Panel == panel) )
		{
			bool onPage = (page==TargetPage);

			OnVisual.SetActive(onPage);
			OffVisual.SetActive(!onPage);
		}

	}
	
	void OnDestroy()
	{
		TormeVexNotifications.PanelSnapped -= OnPageChange;
	}

}
