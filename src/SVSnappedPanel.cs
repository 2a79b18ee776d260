using UnityEngine;

/// <summary>
/// Add this script to any uiscrollviewer, pass in a panel that contains a grid of items.
/// The grid will snap to whichever item is nearest to the center.
/// NOTE: in order for this script to work correctly, the grid MUST be oriented either
/// horizontally or vertically, and have only one row or column.
/// </summary>
public class SVSnappedPanel : MonoBehaviour {
	
	public SVSnappedPanel() { }

	/// <summary>
	/// The UI panel that needs to snap
	/// </summary>
	public GameObject Panel;

	/// <summary>
	/// The gameobject which contains a grid of children that will be snapping together.
	/// </summary>
	public GameObject Grid;

	public bool Horizontal = true;
	
	public bool ClickToFocus;
	
	public int AutoCenterThresh = 5;

	public bool LeftJustify;

	public bool AutoCenter;
	
	public float SnapOffset;
	
	public float MomentumDelaySeconds;
	
	private float momentumExpirationTime;

	public float Amp = 5;

	public float InitialOffsetSpeed = 1.25f;
	
	public float InitialOffset;
	
	public float Scale = 1;
	
	private float time;
	
	public float BottomEdgeOffset;
	
	public float TopEdgeOffset;

	private bool IsScrollable {
		get {
			// With AutoCenter on, the grid only scrolls once it holds more than AutoCenterThresh
			// children; otherwise Update centres it on the average item position.
			return !AutoCenter || Grid.transform.childCount > AutoCenterThresh;
		}
	}

	public bool TargetClampingEnabled = true;

	private Transform _lastSelected;

	/// <summary>
	/// The currently selected object in the grid.
	/// </summary>	
	protected Transform _selected;

	private Transform _forced;
	
	public Transform SelectedItem { 
		get { return _selected; }
		set {
			if(_selected != value) {
				// Assigning a new item also pins it as forced, so the next PickPoint keeps it
				// selected instead of the nearest item, until a press clears the pin.
				_selected = _forced = value;
				if(_selected != null) TormeVexNotifications.RaisePanelSnapped(Panel, _selected.gameObject);		
			}
			else if(_forced != value) {
				_forced = value;
			}
		}
	}

	/// <summary>
	/// Adds snapoffset and other position tweaks to the snapping position.
	/// </summary>
	private Vector3 SnapOffsetVector{
		get {
			
			// InitialOffset fades out as time grows; with InitialOffsetSpeed 1.25 it reaches zero
			// after 0.8 seconds, because Lerp clamps its factor at 1.
			float f = SnapOffset + (IsScrollable ? Mathf.Lerp(InitialOffset, 0, time * InitialOffsetSpeed) : 0F); 
			
			if (Horizontal && LeftJustify) {
				UIWidget widget = gameObject.GetComponent<UIWidget>();
				if (widget != null) {
					
					// Move the grid over by the outer limit of the container
					f += widget.localCorners[0].x;
					
					// Additionally, move the grid over by 1 cell
					UIGrid grid = Grid.GetComponent<UIGrid>();
					if (grid != null) {
										
						// A missing UIGrid only skips the extra cell shift; the corner shift still
						// applies.
						f += grid.cellWidth;
					}
				}
			}
			
			return Horizontal ? new Vector3(f, 0, 0) : new Vector3(0, f, 0);
		}
	}
	
	/// <summary>
	/// Finds which point is closest to a position near the specified point
	/// </summary>
	/// <param name='worldPos'>
	/// World position.
	/// </param>
	protected virtual void PickPoint(Vector3 worldPos) {
		var last = _selected;
		_selected = null;
		// A dist of -1 means no candidate yet, so the first child always wins the first
		// comparison.
		float dist = -1F;
		foreach(Transform point in Grid.transform) {
			
			// The negated panel-space position is the panel offset that would bring this item to
			// the panel origin, which is why these values set the clamp range.
			var p = -Panel.transform.InverseTransformPoint(point.position);
			if(Horizontal) {
				// The null check seeds min and max from the first child, because _selected is
				// cleared before the loop.
				if(p.x < minT || null == _selected) minT = p.x;
				if(p.x > maxT || null == _selected) maxT = p.x;
			}
			else {
				if(p.y < minT || null == _selected) minT = p.y;
				if(p.y > maxT || null == _selected) maxT = p.y;

			}

			var v = point.InverseTransformPoint(worldPos);
			var mag = Vector3.Dot(v,v);
			// The current item gets a ten percent bonus on squared distance, so the selection does
			// not flip at the exact midpoint between two items.
			if(point == last) mag *= .9f;
			if(mag < dist || dist < 0) {
				dist = mag;
				_selected = point;
			}
		}
		// avoid flickering when drag causes selection to change, but then change right back because you're still dragging
		if( _selected != last 
			&& _selected == _lastSelected 
			&& !_mouseDown ) {
			
			_selected = last;
		}

		// This keeps the selection from one call earlier, which the flicker check above compares
		// against.
		_lastSelected = last;
		
		//modify min & max vals by edge offests
		minT += TopEdgeOffset;
		// If the grid has no children, minT and maxT keep their previous values and are still
		// shifted by the edge offsets, so they drift on every call.
		maxT -= BottomEdgeOffset;
	}
	
	/// <summary>
	/// Finds which point is closest to a position near the specified point. 
	/// </summary>
	void PickPoint() {
		PickPoint(transform.parent.TransformPoint(transform.localPosition + SnapOffsetVector));
		// A forced selection from a click or from SelectedItem overrides the nearest-item result
		// until the next press.
		if(null != _forced) _selected = _forced;
	}
	
	bool _mouseDown;
	
	public void ClearMouseDown() {
		_mouseDown = false;
	}
	
	/// <summary>
	/// Listens for any clicks on the gameobject's attached UIWidget, interpretting them accordingly.
	/// </summary>
	/// <param name='pressed'>
	/// Pressed.
	/// </param>
	void OnPress(bool pressed) {
		if(!pressed) {
			_mouseDown = false;
			// After release, snapping waits MomentumDelaySeconds so the drag momentum can play out
			// first.
			momentumExpirationTime = time + MomentumDelaySeconds;
		}
		else {
			_mouseDown = true;
			// Pressing clears any forced item so that dragging picks freely again.
			_forced = null;
		}
	}

	void OnClick() {
		if(ClickToFocus) {			
			var pre = _selected;
			PickPoint(UICamera.lastHit.point);
			if(pre != _selected && _selected != null) {
				_forced = _selected;
				// Clicking an item other than the current one pins it as forced and raises the
				// snap event immediately.
				TormeVexNotifications.RaisePanelSnapped(Panel, _selected.gameObject);		
			}
		}
	}

	/// <summary>
	/// Moving the panel by some offset shifts the clip region the other way, so the visible area
	/// stays fixed on screen.
	/// </summary>
	private void CorrectClipping(Vector3 target) {
		Vector3 offset = target - Panel.transform.localPosition;
		Vector4 region = Panel.GetComponent<UIPanel>().baseClipRegion;
		region.x -= offset.x; 
		region.y -= offset.y;
		Panel.GetComponent<UIPanel>().baseClipRegion = region;
	}

	/// <summary>
	/// Snaps the panel to the selected item right now, skipping any animation.
	/// </summary>	
	public void SnapNow() {
		var target = GetTarget();
		// Clipping must be corrected before the move, because the offset is measured from the
		// panel's current position.
		CorrectClipping(target);
		Panel.transform.localPosition = target;
	}

	void Start() {
	
		if(IsScrollable) {
			
			Vector3 pos;
			// The scrolling axis starts at zero plus the snap offset; the other axis keeps its
			// current value.
			pos.x = Horizontal ? 0F : Panel.transform.localPosition.x;
			pos.y = Horizontal ? Panel.transform.localPosition.y : 0F;
			pos.z = Panel.transform.localPosition.z;
			
			//additional snapping offset mods
			pos += SnapOffsetVector;
			
			CorrectClipping(pos);
			Panel.transform.localPosition = pos;
		}
		
	}
	
	void Update() {
		
		time += Time.deltaTime;
		
		if(null == Panel) return;
		
		
		UIScrollView scl = Panel.GetComponent<UIScrollView>();
		if(null == scl) return;
		
		if(!IsScrollable) {

			// This check comes after IsScrollable, which already reads Grid's child count, so a
			// null Grid still throws there when AutoCenter is on.
			if (Grid == null) return;

			Vector3 pos = Vector3.zero;
			foreach(Transform c in Grid.transform) {
				pos += -Panel.transform.InverseTransformPoint(c.position);
			}

			//average position of all items
			pos /= Grid.transform.childCount == 0 ? 1 : Grid.transform.childCount;
			
			//preserve original axis position
			pos.x = Horizontal ? pos.x : Panel.transform.localPosition.x;
			pos.y = Horizontal ? Panel.transform.localPosition.y : pos.y;
			
			//additional snapping offset mods
			pos += SnapOffsetVector;
			
			CorrectClipping(pos);
			Panel.transform.localPosition = pos;
			
		}
		else if(_selected && !_mouseDown && time >= momentumExpirationTime) {
			
			Vector3 target = GetTarget();
			SpringPanel.Begin(Panel, target, Amp);
			
		}
		
		var pre = _selected;
		PickPoint();
		// The event fires only on an actual change to a non-null item.
		if(pre != _selected && _selected != null) TormeVexNotifications.RaisePanelSnapped(Panel, _selected.gameObject);		
	}
	
	private Vector3 GetTarget() {
		Vector3 pos = Panel.transform.localPosition;
		Vector3 item = -Panel.transform.InverseTransformPoint(_selected.position);
		
		//preserve orthogonal panel position
		item.x = Horizontal ? item.x : pos.x;
		item.y = Horizontal ? pos.y : item.y;
		item.z = pos.z;
		
		//add offset
		item += SnapOffsetVector;
		
		//clamp values
		if(TargetClampingEnabled) {
			if(Horizontal) {
				// The clamp uses the range found by the last PickPoint, so the target cannot move
				// past the first or last item after edge offsets.
				item.x = Mathf.Clamp(item.x, minT, maxT);
			} else {
				item.y = Mathf.Clamp(item.y, minT, maxT);
			}
		}
		
		return item;
	}
	
	private float minT;
	private float maxT;
}
