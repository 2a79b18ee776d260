/*
 * Turns NGUI press and drag events on a grid into per-cell calls. A press picks the nearest child
 * of Grid. A release counts as a click only if there was no drag and it came within 0.2 seconds.
 * OnHeld fires once when the press lasts that long.
 */
using UnityEngine;

public class SVTouchGrid : MonoBehaviour {

	Transform	_selected = null;
	float		_held 	  = 0.0f;
	bool 		_drag 	  = false;
	bool		_mouseDown = false;
	float 		_threshold = 0.2f;
	public GameObject Panel;
	public GameObject Grid;

	void PickPoint(Vector3 worldPos)
	{
		// Negative means no child measured yet, so the first child always wins the first
		// comparison.
		float closestDist = -1.0f;
		_selected = null;
		foreach( Transform child in Grid.transform )
		{
			Vector3 childRelativeClickPos = child.InverseTransformPoint(worldPos);
			// Squared distance in the child's local space, so the child's scale affects which
			// child is picked.
			float dist = Vector3.Dot(childRelativeClickPos, childRelativeClickPos);
			if ( dist < closestDist || closestDist < 0.0f )
			{
				closestDist = dist;
				_selected = child;
			}
		}
	}
	
	void OnPress( bool pressed )
	{
		if ( pressed == false )
		{
			// released 
			if( _selected != null )
			{
				SVTouchGridCell cell = _selected.gameObject.GetComponent<SVTouchGridCell>();
				
				if( cell != null )
				{
					cell.OnPress(pressed);
					// Released after 0.15 s with no drag gives a click. Released after 0.25 s
					// gives none, because OnHeld has already fired.
					if ( _drag==false && _held < _threshold)
						cell.OnClick();
				}
			}

			_mouseDown = false;
			_drag = false;
		}
		else
		{
			//clicked
			Vector3 worldpos = UICamera.lastHit.point;
			PickPoint(worldpos);
			if( _selected != null )
			{
				SVTouchGridCell cell = _selected.gameObject.GetComponent<SVTouchGridCell>();
				
				if( cell != null )
				{
					cell.OnPress(pressed);
				}
			}
			_mouseDown = true;
		}
	}
	
	void OnDrag (Vector2 delta)
	{
		_drag=true;
	}

	void Update()
	{
		if ( _mouseDown  )
		{
			// _held stops growing at the threshold, so OnHeld fires only once per press.
			if ( _held < _threshold )
			{
				_held += Time.deltaTime;
				
				if ( _held >= _threshold && _selected != null )
				{
					if( _selected != null )
					{
						SVTouchGridCell cell = _selected.gameObject.GetComponent<SVTouchGridCell>();
						
						if( cell != null )
						{
							cell.OnHeld();
						}
					}
				}
			}
		}
		else
		{
			// Reset on the first frame after release, so OnPress(false) still reads the hold time
			// first.
			_held = 0.0f;
		}
	}
}
