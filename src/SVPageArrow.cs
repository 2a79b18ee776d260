/*
 * Paging arrow for an SVSnappedPanel: a tap moves the selection Step children along the grid,
 * clamped at the ends or wrapping when Wrap is set. It listens for PanelSnapped to hide itself and
 * disable its collider on the last page in its direction.
 */
using UnityEngine;

public class SVPageArrow : MonoBehaviour
{
	public SVSnappedPanel SnappedPanel;
	public int Step = 1;
	public GameObject Arrow;
	public bool Wrap;

	private Collider _collider;


	//////////////////////////////////////////////////////////////////////
	// Events
	//////////////////////////////////////////////////////////////////////

	void Start()
	{
		if (SnappedPanel != null && SnappedPanel.SelectedItem != null)
			OnPageChange(SnappedPanel.Panel, SnappedPanel.SelectedItem.gameObject);

		TormeVexNotifications.PanelSnapped += OnPageChange;

		_collider = GetComponent<Collider>();

		if (_collider != null) 
		{
			// Added only when a collider exists, routing taps to OnArrowTapped.
			UIButtonMessage uiButtonMsg = gameObject.AddComponent<UIButtonMessage>();
			if (uiButtonMsg != null) 
			{
								uiButtonMsg.target = this.gameObject;
								uiButtonMsg.functionName = "OnArrowTapped";
			}	
		}
	}


	//////////////////////////////////////////////////////////////////////
	// EVENT CALLBACKS
	//////////////////////////////////////////////////////////////////////

	void OnArrowTapped()
	{
		if (SnappedPanel != null) 
		{
			int childCount = SnappedPanel.Grid.transform.childCount;
			if(childCount > 0)
			{
				for (int i = 0; i < childCount; i++) 
				{
					Transform child = SnappedPanel.Grid.transform.GetChild(i);
					if (child == SnappedPanel.SelectedItem) 
					{
						int nextIndex = i + Step;
						// With five pages, selected index 4 and Step 1, nextIndex is 5 and clamps
						// to 4, leaving the selection alone; with Wrap it becomes 0, and a step
						// below 0 wraps to 4.
						int index = Mathf.Clamp(nextIndex, 0, childCount-1);
						if (Wrap)
						{
							if (nextIndex >= childCount)
								index = 0;
							if (nextIndex < 0)
								index = childCount-1;
						}
					
						if (index != i)
						{
							SnappedPanel.SelectedItem = SnappedPanel.Grid.transform.GetChild(index);
						}
						return;
					}				
				}
			}
		}	
	}

	GameObject GetLastPage()
	{
		if (SnappedPanel != null) 
		{
			int childCount = SnappedPanel.Grid.transform.childCount;
			if(childCount > 0)
			{
				// A Step of zero or less counts as moving backwards, so the first child is the end
				// page.
				if(Step > 0)
					return SnappedPanel.Grid.transform.GetChild(childCount-1).gameObject;
				else
					return SnappedPanel.Grid.transform.GetChild(0).gameObject;
			}
		}
		return null;
	}

	void OnPageChange(GameObject panel, GameObject page)
	{
		if ((SnappedPanel != null) && 
			(SnappedPanel.Panel == panel))
		{
			bool full = !Wrap ? (page != GetLastPage()) : true;

			if (Arrow != null)
				Arrow.SetActive(full);

			if (_collider != null)
				_collider.enabled = full;
		}
	}

	void OnDestroy()
	{
		// The event is static, so the handler must be removed to stop calls on a destroyed arrow.
		TormeVexNotifications.PanelSnapped -= OnPageChange;
	}


}
