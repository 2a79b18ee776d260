/*
 * Lets a farm hand be dragged out of a scrolling list as a 3D model and dropped onto an attach
 * point, using a small state machine. SetState is the one place that creates or frees the model
 * container and sets cell fading, collider size, animation, parent and rotation. Update eases the
 * scale and position, and finishes the moves from ATTACHING to ATTACHED and from RETURNING to
 * HIDDEN. Input comes from NGUI OnDrag and OnPress; outside code drives Attach, ReturnToList and
 * Hide, and hears back through the DropHero, PickupHero and ShowArrow events. Setup must run
 * before any state change, because SetState reads the cell it stores.
 */
using UnityEngine;


public class FarmSceneFarmHandModel : MonoBehaviour
{
	public delegate void DropHeroHandler(FarmSceneFarmHandCell heroCell);
	public event DropHeroHandler DropHero;
	
	public delegate void PickupHeroHandler(FarmSceneFarmHandCell heroCell);
	public event PickupHeroHandler PickupHero;
	
	public delegate void ShowArrowHandler(FarmSceneFarmHandCell heroCell, bool show);
	public event ShowArrowHandler ShowArrow;
	
	/// <summary>
	/// Each raiser passes the stored cell so listeners know which hand acted, and does nothing when
	/// there are no subscribers.
	/// </summary>
	private void RaiseDropHero()
	{
		if (DropHero != null)
			DropHero(_heroCell);
	}
	
	private void RaisePickupHero()
	{
		if (PickupHero != null)
			PickupHero(_heroCell);
	}
	
	private void RaiseShowArrow(bool show)
	{
		if (ShowArrow != null)
			ShowArrow(_heroCell, show);
	}
	
	enum State
	{
		HIDDEN,
		SCROLLING,
		DRAGGING,
		ATTACHING,	// becoming attached, not yet fully attached
		ATTACHED,	// attached to WayPointArrow
		RETURNING,	// going back to the list
		CELEBRATE,  // for temp hand tutorial celebration
	}
	
	/// <summary>
	/// Defaults to HIDDEN, the first enum value, until Setup sets it.
	/// </summary>
	State _state;
	HeroBehavior _hero;
	HeroUIBehavior _heroUI;
	FarmSceneFarmHandCell _heroCell;
	/// <summary>
	/// Set by any PanelSnapped notification and never cleared here. When a scroll forwarder exists,
	/// this must be true before a drag can pull the hand out.
	/// </summary>
	bool _isHeroSelected = false;
	GameObject _model;
	GameObject _modelContainer;
	BoxCollider _modelCollider;
	/// <summary>
	/// Non-null only after SetScrollTarget. Its presence turns on the stricter drag rules in
	/// OkToDrag.
	/// </summary>
	UIForwardEvents _forwarder;
	/// <summary>
	/// The nearest ancestor with an SVDialog; the model container goes back under it when it leaves
	/// an attach point.
	/// </summary>
	Transform _originalParent;
	Vector3 _currentVelocity;
	GameObject _attachPoint;
	public bool DisableDrag { get; set; }
	const float DragScale = 2.2f;
	const float AttachScale = 1.0f; 
	const float AttachYOffset = 50;		// offset Y to correspond to the arrow tip
	
	// the specific ui elements contain the correct rotations
	Quaternion DragRotation {
		get {
			Vector3 rot = new Vector3(0, 180, 0);
			if (_heroUI != null)
			{
				rot += _heroUI.POIUIDragRotation;
			}
			return Quaternion.Euler(rot.x, rot.y, rot.z);
		}
	}
	
	Quaternion AttachRotation {
		get {
			Vector3 rot = new Vector3(0, 180, 0);
			if (_heroUI != null)
			{
				rot += _heroUI.POIUIAttachRotation;
			}
			return Quaternion.Euler(rot.x, rot.y, rot.z);
		}
	}
	
	public Vector3 GetAttachPosition()
	{
		if(_modelContainer != null)
		{
			return _modelContainer.transform.position;
		}
		
		// Zero when no model is out, such as in HIDDEN or SCROLLING.
		return Vector3.zero;
	}
	
	/// <summary>
	/// The local z given to the container after every drag step, arrival or attach, so the model
	/// sits at a fixed depth.
	/// </summary>
	public float DragDepth = -150.0f;
	
	void SetModelScale(float scale)
	{
		if (_model != null)
		{
			_model.transform.localScale = Vector3.one * scale;
		}
	}
	
	void Start ()
	{
		// Subscribed for the object's lifetime; OnDestroy removes it and frees any model.
		TormeVexNotifications.PanelSnapped += SnapCallback;
	}
	
	void OnDestroy()
	{
		TormeVexNotifications.PanelSnapped -= SnapCallback;
	    FreeHero();
	}
	
	void SnapCallback(GameObject panel, GameObject cell)
	{
		// The panel and cell arguments are not checked, so any snap marks this hand as selected.
		_isHeroSelected = true;
	}

	public void Setup(HeroBehavior hero, FarmSceneFarmHandCell heroCell)
	{
		_hero = hero;
		_heroCell = heroCell;
		SetState(State.HIDDEN);
	}
	
	public void SetScrollTarget(GameObject scrollTarget)
	{
		_forwarder = gameObject.AddComponent<UIForwardEvents>();
		// Dragging starts off; Update turns it on only while SCROLLING.
		_forwarder.onDrag = false;
		_forwarder.onPress = true;
		_forwarder.onClick = true;
		_forwarder.target = scrollTarget;
	}
	
	public void DisableForwarder()
	{
		if(_forwarder != null)
		{
			_forwarder.enabled = false;
		}
	}
	
	void FreeHero ()
	{
	    // The container is the model's parent, so destroying it removes both. The cell's head tint
	    // is restored to white first.
	    if (_model != null)
	    {
			if (_heroCell != null)
			{
				_heroCell.SetHeadModelTint(Color.white);
			}
	
	        _modelContainer.SetActive(false);
	        Destroy(_modelContainer);
	        _model = null;
	        _modelContainer = null;
			_modelCollider = null;
	    }
	}
	
	/// <summary>
	/// Does nothing if a model already exists. It puts the model in a container under the dialog,
	/// not under this list item, so the model is not clipped or moved by list scrolling. It also
	/// adds a collider and a forwarder that sends drag and press back to this object.
	/// </summary>
	void AttachHero()
	{
	    if (_model != null)
	        return;
	
	    _model = UIHelper.GetBaseVisualAsUI(_hero.ProtoData);
	
	    if (_model == null)
	        return;
	
	    Transform dialogParent = transform.parent;
	    while (dialogParent != null && dialogParent.GetComponent<SVDialog>() == null)
	        dialogParent = dialogParent.parent;
	
	    _originalParent = dialogParent;
	    _modelContainer = new GameObject("ModelContainer");
		
		// Make sure the ModelContainer is in the same layer as the dialog, not as this gameObject
		// so that the model container is fully part of the Dialog layer.
	    _modelContainer.transform.parent = dialogParent;
		_modelContainer.layer = dialogParent.gameObject.layer;
		
	    // Starts at the list slot's position, which is also where RETURNING heads back to.
	    _modelContainer.transform.position = transform.parent.position;
	    _modelContainer.transform.localScale = new Vector3(1, 1, 1);
		
		_modelContainer.transform.localRotation = AttachRotation;
	
	    _model.transform.parent = _modelContainer.transform;
	    _model.transform.localPosition = Vector3.zero;
	    _model.transform.localScale = Vector3.one * DragScale;
		_model.transform.localRotation = Quaternion.identity;
	
	    _modelCollider = _modelContainer.AddComponent<BoxCollider>();
	    _modelCollider.size = new Vector3(110, 175, 110);
	    _modelCollider.center = new Vector3(0, 80, 0);
		
		UIForwardEvents forwarder = _modelContainer.AddComponent<UIForwardEvents>();
		forwarder.onDrag = true;
		forwarder.onPress = true;
		forwarder.target = this.gameObject;
	}
	
	void SetAnim()
	{		
	    if(_model == null)
	    {
	        return;
	    }
			
		// Also caches the UI behavior that DragRotation and AttachRotation read.
		_heroUI = _model.GetComponent<HeroUIBehavior>();
		if (_heroUI == null)
		{
			return;
		}
		
		if (_state == State.DRAGGING)
		{
			_heroUI.Setup(FarmHandAnim.BALANCE_ON_FINGER);		
		}
		else if (_state == State.ATTACHED)
		{
			_heroUI.Setup(FarmHandAnim.READY_EXPLORE);		
		}
		else
		{
			_heroUI.Setup(FarmHandAnim.IDLE);
		}
	}
	
	void SetState(State newState)
	{		
		State prevState = _state;
		_state = newState;
		
		// The model is out in every state except HIDDEN and SCROLLING. Then the cell fades to 0.25
		// and this object's collider turns off, so input reaches the container's collider instead.
		bool showCellAlpha = true;
		if (_state == State.HIDDEN || _state == State.SCROLLING)
		{
			showCellAlpha = false;
		}
		
		// hide drag model if not dragging, or scrolling
		
		float cellAlpha = showCellAlpha ? 0.25f : 1.0f;
		FadeGroup cellFadeGroup = _heroCell.GetComponent<FadeGroup>();
		if (cellFadeGroup != null)
		{
			cellFadeGroup.Alpha = cellAlpha;
		}
		if (GetComponent<Collider>() != null)
		{
			GetComponent<Collider>().enabled = !showCellAlpha;
		}
		
		// attach hero _model in a separate container as a sibling of this game object to fix scrolling
		// also this disables the cell component
		if (showCellAlpha)
		{
			AttachHero();
			if(_modelCollider != null)
			{
				if (_state == State.DRAGGING)
				{
					// The huge collider while dragging keeps the raycast hitting it, so
					// UICamera.lastHit follows the pointer in OnDrag.
					_modelCollider.size = new Vector3(1, 1000, 1000); // kind of a hack to make the whole screen be the target for a ray cast, need for 3D clicks
				}
				else
				{
					_modelCollider.size = new Vector3(110, 175, 110);
				}
			}
			SetAnim();
			
			// reparent
			if(_model != null && _modelContainer != null)
			{
	            if (_state == State.ATTACHED)
	            {
	                // The container becomes a child of the attach point, so it follows the attach
	                // point from then on.
	                _modelContainer.transform.parent = _attachPoint.transform;
	                _modelContainer.transform.localPosition = new Vector3(0, 0, DragDepth);
					
					SetModelScale(AttachScale);
					_modelContainer.transform.localRotation = AttachRotation;
	            }
				else if ((prevState == State.ATTACHED) && (prevState != newState))
	            {
					// need to keep the position, set the parent, then restore the position in case the attach point is somewhere on the list move
					Vector3 pos = _modelContainer.transform.position;
	                _modelContainer.transform.parent = _originalParent;
					_modelContainer.transform.position = pos;
					
					SetModelScale(AttachScale);
					_modelContainer.transform.localRotation = DragRotation;
	            }
				else
				{
					_modelContainer.transform.localRotation = DragRotation;	
				}
			}
		}
		else
		{
			// HIDDEN and SCROLLING free the model and restore the cell.
			FreeHero();
		}
	}
	
	public void Celebrate()
	{
		// Skips SetState, so parent, collider and animation stay as they were; Update only eases
		// the model to attach scale.
		_state = State.CELEBRATE;
	}
	
	public void Hide()
	{
		SetState(State.HIDDEN);
	}
	
	/// <summary>
	/// Without a forwarder any drag passes. With one, the hand must be selected and the drag must
	/// be mostly horizontal and rightward. For example, delta (10,20) passes since 30 &gt; 20,
	/// (5,20) fails since 15 &lt; 20, and (-10,5) fails.
	/// </summary>
	bool OkToDrag(Vector2 delta)
	{
		if(_forwarder == null)
		{
			return true;
		}
		
		// check if it's a horizontal drag
		if (_isHeroSelected && Mathf.Abs(delta.x)*3 > Mathf.Abs(delta.y) && delta.x > 0)
		{
			TormeVexNotifications.RaiseSound("sndDropFarmHand", null);	
			return true;
		}
		
		return false;
	}

	void OnDrag(Vector2 delta)
	{
		// DisableDrag only stops dragging a hand off its attach point; other drags still work.
		if (DisableDrag && _state == State.ATTACHED)
			return;
				
        if (_state == State.DRAGGING || _state == State.ATTACHED
                                     || (_state == State.HIDDEN && OkToDrag(delta)))
		{            
        	SetState(State.DRAGGING);
			// Moves the container to the pointer's last raycast hit, then forces the local z back
			// to DragDepth.
			_modelContainer.transform.position = UICamera.lastHit.point;
			Vector3 pos = _modelContainer.transform.localPosition;
			pos.z = DragDepth; // update this so that the depth is where we want it
			_modelContainer.transform.localPosition = pos;
		}
		else if (_state == State.HIDDEN && _forwarder != null)
		{
			SetState(State.SCROLLING);
		}
	}
	
	public void ReturnToList()
	{
		// Ignored in HIDDEN, SCROLLING, RETURNING and CELEBRATE.
		if (_state == State.ATTACHED || _state == State.ATTACHING || _state == State.DRAGGING)
		{
			SetState(State.RETURNING);
			_currentVelocity = Vector3.zero;
			RaiseShowArrow(false);
		}
	}
	
	// we get this call from WayPointArrow when the arrow starts over the attach point
	public void Attach(GameObject go)
	{
        if (go == null)
        {
            return;
        }

        // Accepted while DRAGGING or RETURNING, or when switching to a different attach point
        // during ATTACHING or ATTACHED. A repeat call for the same point does nothing.
        if (_state == State.DRAGGING || _state == State.RETURNING
            || (_attachPoint != go && (_state == State.ATTACHED || _state == State.ATTACHING)))
		{
			SetState(State.ATTACHING);
            _attachPoint = go;
			_currentVelocity = Vector3.zero;
			RaiseShowArrow(false);
		}
	}

    void Update ()
	{		
		// turn off dragging after it starts scrolling so all the touch events are for the scroll list
		if (_forwarder != null)
		{
			// Drag events go to the scroll list only while SCROLLING; in every other state this
			// object keeps them.
			_forwarder.onDrag = (_state == State.SCROLLING);
		}

		// for scaling while attacching
		if(_model != null)
		{
			float targetScale = DragScale;
			if (_state == State.ATTACHING || _state == State.ATTACHED || _state == State.CELEBRATE)
			{
				targetScale = AttachScale;
			}
			
			float localScale = _model.transform.localScale.x;
			
			// The step is the remaining gap times 10 per second, with a floor of 0.01. For
			// example, a scale of 2.2 heading to 1.0 over a 0.016 s frame moves by 0.192 to 2.008.
			float diff = Mathf.Max(Mathf.Abs(targetScale - localScale), 0.01f);
			localScale = Mathf.MoveTowards(localScale, targetScale, diff*Time.deltaTime*10.0f);
			SetModelScale(localScale);
		}
		
        if (_state == State.RETURNING || _state == State.ATTACHING)
        {
            Vector3 destination = transform.parent.position;
            if (_state == State.ATTACHING)
            {
                destination = _attachPoint.transform.position;
            }

            // Uses a 0.1 s smoothing time and snaps once within about 0.03 units, where the
            // squared distance is below 0.001. Arrival then advances the state.
            _modelContainer.transform.position = Vector3.SmoothDamp(_modelContainer.transform.position, destination, ref _currentVelocity, 0.1f);
            if ((_modelContainer.transform.position - destination).sqrMagnitude < 0.001f)
            {
                _modelContainer.transform.position = destination;
                Vector3 pos = _modelContainer.transform.localPosition;
                pos.z = DragDepth;
                _modelContainer.transform.localPosition = pos;
                if (_state == State.RETURNING)
                {
                    SetState(State.HIDDEN);
                }
                else if (_state == State.ATTACHING)
                {
                    SetState(State.ATTACHED);
                }
            }
        }
	}
	
	void OnPress(bool pressed)
	{
		// The arrow is shown on a press only from HIDDEN, when there is no forwarder or the hand
		// is selected. Every release hides it.
		if (!pressed || (_state == State.HIDDEN && (_forwarder == null || _isHeroSelected)))
		{
			RaiseShowArrow(pressed);
		}
		
		if (_state == State.SCROLLING && !pressed)
		{
			SetState(State.HIDDEN);	
		}
		
		// A release while dragging raises DropHero but leaves the state as DRAGGING; Attach or
		// ReturnToList moves it on.
		if (_state == State.DRAGGING && !pressed)
		{
			if(_heroCell != null)
			{
				_heroCell.DisableHeadModel();	
			}
			
			RaiseDropHero();
		}
		
		// Pressing an attached hand tells listeners it is being picked up; a following drag moves
		// it back to DRAGGING.
		if (_state == State.ATTACHED && pressed)
		{
			TormeVexNotifications.RaiseSound("sndDropFarmHand", null);	
			RaisePickupHero();
		}
	}
}
