/*
 * On each panel snap, once the grid has more than maxObjects children, reselects a child clamped
 * two positions away from either end.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SVSnappedPanel))]
public class SnappedPanelDragController : MonoBehaviour 
{
	public GameObject Grid;
	public int maxObjects = 5;
	List<Transform> _transforms;
	SVSnappedPanel _snappedPanel;

	void Start()
	{
		_snappedPanel = GetComponent<SVSnappedPanel>();
		TormeVexNotifications.PanelSnapped += HandlePanelSnapped;
		_transforms = new List<Transform>();
		foreach(Transform child in Grid.transform)
		{
			_transforms.Add(child);
		}
	}

	void HandlePanelSnapped (GameObject panel, GameObject gameObject)
	{
		if(_transforms.Count > maxObjects)
		{
			int index = _transforms.IndexOf(gameObject.transform);
			// With 8 children the index stays in 2..5, so snapping to index 7 selects 5, and an
			// unknown object (-1) selects 2.
			index = Mathf.Clamp(index, 2, _transforms.Count-3);
			_snappedPanel.SelectedItem = _transforms[index];
		}
	}

	void OnDestroy()
	{
		TormeVexNotifications.PanelSnapped -= HandlePanelSnapped;
	}
}
