/*
 * Lets the player pick up a placed entity, drag it over the ground, and then drop it, sell it or
 * store it. SelectEntity takes the entity off the obstruction map, reparents it under the slam
 * animation object, sizes this controller's collider and footprint to match, and builds or reuses
 * a placement HUD. HandleGesture sends taps to HandleTap and drags to HandleDrag; dragging moves
 * this controller's transform and refreshes the footprint and the HUD's confirm state.
 * _selectedEntityPosition is the spot the entity returns to in DetachSelectedEntity, and it only
 * takes the dragged spot when that spot is unobstructed. A static save-pause handle is taken on
 * every non-null selection and released in DeselectEntity.
 */
using UnityEngine;
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class EntityPlacementController : MonoBehaviour, IGestureListener
{
    public GameObject MoveSell_PlacementHUDPrefab;
    public GameObject MoveOnly_PlacementHUDPrefab;
    /// <summary>
    /// Footprint marker, and the source of the SizeX/SizeY used by every obstruction check here.
    /// </summary>
    public EntityFootprint FootprintObject;
    public SlamAnimation SlamAnimationObject;

    /// <summary>
    /// Null means nothing is selected; DeselectEntity, PlacementDone and ReadyToStore test this
    /// before doing anything.
    /// </summary>
    private GameObject          _selectedEntity         = null;
    private PlacementHUD        _entityHUD              = null;
    
    /// <summary>
    /// Built in Start to cover only the Entities layer; HandleTap uses it to find entities that can
    /// be switched to.
    /// </summary>
    private LayerMask           _movableMask = 0;

    private SVObstructionManager _obstructionManager;
    private Transform _selectedEntityTransform;
    private SVObstruction _selectedEntityObstruction;
    /// <summary>
    /// Position the entity is put back to when detached. Its y is kept from the first selection and
    /// only x and z are replaced, and only when the dragged spot is clear.
    /// </summary>
    private Vector3 _selectedEntityPosition;
    /// <summary>
    /// Set in Store right after DeselectEntity, so it holds the remembered placement position;
    /// StoreCompleted moves the entity there before destroying it.
    /// </summary>
    private Vector3 _storeEntityPosition;
    private Transform _transform;
    /// <summary>
    /// Gap between this transform and the ground point under the finger when a drag starts; it is
    /// used only when SnapToGrid is false, so the entity does not jump to the finger.
    /// </summary>
    private Vector3 _fingerOffset;
    private bool _dragging = false;
    private BoxCollider _collider;
    [HideInInspector]
    public bool JustDragFromMarket = false;

    /// <summary>
    /// When false, SelectEntity ignores new entities, taps only end placement when they miss the
    /// selected entity's collider, and PlacementDone skips MoveEntity.
    /// </summary>
    public bool SwitchEntityEnabled = true;
    public bool SnapToGrid = true;

    private bool _forcedFlow = false;
    /// <summary>
    /// While true, drags are swallowed, PlacementDone and Sell do nothing, and Store runs even when
    /// ReadyToStore fails. Setting it true points an arrow at the HUD's store button if one exists;
    /// DeselectEntity removes that arrow.
    /// </summary>
    public bool ForcedFlow
    {
        get { return _forcedFlow; }
        set
        {
            _forcedFlow = value;
            if (_forcedFlow && _entityHUD != null && _entityHUD.StoreButton != null)
            {
                BouncyArrow.AttachArrow(_entityHUD.StoreButton.gameObject, BouncyArrow.ArrowDirection.Down, 0.0f, 0.0f, BouncyArrow.ArrowStyle.TapXL, 0.0f);
            }

        }
    }

    /// <summary>
    /// Static, so it is shared by every controller. SelectEntity disposes any old handle before
    /// taking a new one, so selections do not stack pauses.
    /// </summary>
    private static IDisposable blobSavePauseHandle = null;

    private void Start()
    {
        _transform = transform;
        // The cast gives null for a collider that is not a BoxCollider, and a BoxCollider is then
        // added. SelectEntity later copies the selected entity's box size into it so drag starts
        // can be hit-tested.
        _collider = GetComponent<Collider>() as BoxCollider;
        if (_collider == null)
        {
            _collider = SVPhysicsHelper.AddCollider<BoxCollider>(this.gameObject, true);
        }

        // Masks auto gen'ed here.
        _movableMask = _movableMask | 1 << LayerMask.NameToLayer("Entities");
    }

    /// <summary>
    /// Convenience overload that drops the terrain type reported by the check.
    /// </summary>
    public bool isEntityObstructed()
    {
        SVObstructionManager.TerrainType obstructionType = SVObstructionManager.TerrainType.None;
        return isEntityObstructed(out obstructionType);
    }

    /// <summary>
    /// Gives the terrain grid under the footprint at the snapped position of this controller;
    /// HandleDrag reads its centre cell to choose the slam effect.
    /// </summary>
    public SVObstructionManager.TerrainType[,] getEntityAreaObstructionMap()
    {
        if (_obstructionManager == null)
        {
            _obstructionManager = SVObstructionManager.Instance;
        }

        Vector3 pos = _selectedEntityObstruction.GetSnappedPositionForPosition(_transform.localPosition);

        return _obstructionManager.GetObstructedArea(pos, FootprintObject.SizeX, FootprintObject.SizeY);
    }
    
    /// <summary>
    /// Tests the snapped position of this controller's transform, not the entity's own transform,
    /// so it reflects the drag in progress. It needs _selectedEntityObstruction to be set.
    /// </summary>
    private bool isEntityObstructed(out SVObstructionManager.TerrainType obstructionType)
    {
        if (_obstructionManager == null)
        {
            _obstructionManager = SVObstructionManager.Instance;
        }
        
        Vector3 pos = _selectedEntityObstruction.GetSnappedPositionForPosition(_transform.localPosition);
        
        return _obstructionManager.IsAreaObstructed(pos, FootprintObject.SizeX, FootprintObject.SizeY, _selectedEntityObstruction.obstructedByTerrain, out obstructionType);
    }
    
    /// <summary>
    /// A null entity deselects. sellEnabled is forced off when the sell price is 0 or less.
    /// storeEnabled survives only when the back porch is unlocked, the item's market category is
    /// Backporch and the entity has no DoNotAllowBackPorchStorage. uiOffset is added to the HUD's
    /// current Y offset.
    /// </summary>
    public void SelectEntity(GameObject newEntity, bool sellEnabled = true, bool storeEnabled = true, int uiOffset = 0)
    {
        if (newEntity != null)
        {
            //Attach slam animation...
            Animation anim = SlamAnimationObject.SlamObject.GetComponent<Animation>();
            if(anim != null)
            {
                GenericCrop crop = newEntity.GetComponent<GenericCrop>();
                // Crops keep their slam Animation component disabled; every other entity enables
                // it.
                anim.enabled = crop == null;
            }

            //Movement Event
            EventComponent entityEvent = newEntity.GetComponent<EventComponent>();
            if(entityEvent != null)
            {
                FVAnimationEvent animEvent = FVAnimationEvent.CreateEvent("FVAnimationEvent_AnimationBegin", -1.0f);
                MovementEvent moveEvent = MovementEvent.CreateEvent("MovementEvent_MovementBegin", null);
                entityEvent.FireEvent(moveEvent);
                entityEvent.FireEvent(animEvent);
            }

            if (blobSavePauseHandle != null)
            {
                blobSavePauseHandle.Dispose();
            }

            // Request blob save pause
            blobSavePauseHandle = SVGameManager.GetBlobSavePauseHandle();

            // Reselecting the same entity only fires the begin events again and renews the pause
            // handle.
            if (newEntity != _selectedEntity && SwitchEntityEnabled)
            {
                if(_selectedEntity != null)
                {
                    // Runs while the fields still describe the previous entity. That entity keeps
                    // its dragged spot only if the spot is clear; otherwise DetachSelectedEntity
                    // puts it back at its last good position.
                    if (_selectedEntityTransform != null && !isEntityObstructed())
                    {
                        _selectedEntityPosition = new Vector3(_selectedEntityTransform.position.x, _selectedEntityPosition.y, _selectedEntityTransform.position.z);
                    }

                    DetachSelectedEntity();

                    IEntityPlacementListener listener = _selectedEntity.GetComponent(typeof(IEntityPlacementListener)) as IEntityPlacementListener;
                    if (listener != null)
                    {
                        listener.OnDeselect();
                    }
                }

                _selectedEntity = newEntity;
                _selectedEntityTransform = _selectedEntity.transform;
                _selectedEntityObstruction = _selectedEntity.GetComponent<SVObstruction>();
                // Starting position, used as the fallback if the entity is dropped somewhere
                // obstructed.
                _selectedEntityPosition = _selectedEntityTransform.position;

                BoxCollider selectedEntityCollider = _selectedEntity.GetComponent<Collider>() as BoxCollider;
                if (selectedEntityCollider != null)
                {
                    _collider.size = selectedEntityCollider.size;
                    _collider.center = selectedEntityCollider.center;
                }

                // The entity's own obstruction is removed so that it does not block its own
                // footprint checks while moving. A construction site also frees its building's
                // obstruction.
                if (_selectedEntityObstruction != null)
                {
                    _selectedEntityObstruction.Remove();
                    MultiStageConstructionSite constructionSite = _selectedEntity.GetComponent<MultiStageConstructionSite>();
                    if(constructionSite != null)
                    {
                        SVObstruction buildingObstructionComponent = constructionSite.Building.GetComponent<SVObstruction>();

                        if (buildingObstructionComponent != null)
                        {
                            buildingObstructionComponent.Remove();
                        }
                    }
                }

                AttachSelectedEntity();

                if (_selectedEntityObstruction != null)
                {
                    FootprintObject.gameObject.SetActive(true);
                    Vector3 snappedPos = _selectedEntityObstruction.GetSnappedPositionForPosition(_transform.localPosition);
                    // Footprint is given the obstruction's X/Z size and terrain rule, then placed
                    // at the snapped spot.
                    FootprintObject.UpdateFootprint(snappedPos, _selectedEntityObstruction.sizeX, _selectedEntityObstruction.sizeZ, _selectedEntityObstruction.obstructedByTerrain);
                    FootprintObject.UpdateFootprint(snappedPos);
                }

                // An item priced -1 gives 0 here, so static props get no sell button.
                int sellPrice = GetSellPrice();
                if (sellPrice <= 0)
                {
                    sellEnabled = false;
                }

                if (BackPorchManager.Instance.IsUnlocked())
                {
                    SVDataScript dataScript = _selectedEntity.GetComponent<SVDataScript>();
                    if (dataScript != null)
                    {
                        IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(dataScript.ProtoInstanceName);
                        if (marketItem == null || marketItem.marketCategory != (int)SVMarketCategories.Category.Backporch)
                        {
                            storeEnabled = false;
                        }
                    }
                    else
                    {
                        storeEnabled = false;
                    }

                    var noStore = _selectedEntity.GetComponent<DoNotAllowBackPorchStorage>();
                    if (noStore != null)
                    {
                        storeEnabled = false;
                    }
                }
                else
                {
                    storeEnabled = false;
                }

                // The existing HUD is reused only when CheckEnabled returns true for these flags.
                // Otherwise the tool interaction mode is ended and the HUD is rebuilt.
                if (_entityHUD == null || !_entityHUD.CheckEnabled(sellEnabled, storeEnabled))
                {
                    ToolInteractController.Instance.EndInteractionMode();

                    // Destroy HUD
                    if (_entityHUD != null)
                    {
                        GameObject.Destroy(_entityHUD.gameObject);
                    }

                    _entityHUD = PlacementHUD.Create(this, sellEnabled, storeEnabled);
                }
                _entityHUD.GetComponent<SVUIFollowTarget>().UIOffsetY += uiOffset;
                _entityHUD.GetComponent<SVUIFollowTarget>().Target = _selectedEntityTransform;

                

                // If the entity's starting spot is already obstructed, confirm starts disabled.
                bool entityObstructed = isEntityObstructed();
                _entityHUD.SetCanConfirm(!entityObstructed);

                IEntityPlacementListener selectedEntityListener = _selectedEntity.GetComponent(typeof(IEntityPlacementListener)) as IEntityPlacementListener;
                if(selectedEntityListener != null)
                {
                    selectedEntityListener.OnSelect();
                }
            }
        }
        else
        {
            DeselectEntity();
        }
    }

    /// <summary>
    /// Expansion, loading and shore flags win over the building-type checks. For example, a Land
    /// building over a cell flagged both Shore and water shows the shore message. When no rule
    /// matches, no toaster is shown.
    /// </summary>
    private void ShowObstructionText(SVObstructionManager.TerrainType obstructionType)
    {
        string obstructionToasterText = null;

        if ((obstructionType & SVObstructionManager.TerrainType.Expansion) != 0)
        {
            obstructionToasterText = "Obstruction_NeedToExpandHereFirst";
        }
        else if ((obstructionType & SVObstructionManager.TerrainType.Loading) != 0)
        {
            obstructionToasterText = "Obstruction_NeedLoadingToCompleteFirst";
        }
        else if ((obstructionType & SVObstructionManager.TerrainType.Shore) != 0)
        {
            obstructionToasterText = "Obstruction_TooCloseToShore";
        }
        else
        {
            switch (_selectedEntityObstruction.buildingType)
            {
                case SVObstruction.BuildingType.Land:
                    if ((obstructionType & SVObstructionManager.TerrainType.AllWater) != 0)
                    {
                        obstructionToasterText = "Obstruction_PleasePlaceOnLand";
                    }
                    break;

                case SVObstruction.BuildingType.Water:
                    if ((obstructionType & SVObstructionManager.TerrainType.AllLand) != 0)
                    {
                        obstructionToasterText = "Obstruction_PleasePlaceOnWater";
                    }
                    else if ((obstructionType & SVObstructionManager.TerrainType.DeepWater) != 0)
                    {
                        obstructionToasterText = "Obstruction_WaterTooDeep";
                    }
                    break;

                default:
                    break;
            }
        }

        if(!string.IsNullOrEmpty(obstructionToasterText))
        {
            ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", obstructionToasterText));
        }
    }

	/// <summary>
	/// With nothing selected, this only releases the save-pause handle. Otherwise it detaches the
	/// entity while the selection fields are still set, clears them, unhooks the HUD and pops
	/// EditState.
	/// </summary>
	public void DeselectEntity()
	{
        if (_selectedEntityTransform != null)
        {
            FootprintObject.gameObject.SetActive(false);
            DetachSelectedEntity();

            IEntityPlacementListener listener = _selectedEntity.GetComponent(typeof(IEntityPlacementListener)) as IEntityPlacementListener;
            if (listener != null)
            {
                listener.OnDeselect();
            }

            _selectedEntity = null;
            _selectedEntityTransform = null;
            _selectedEntityObstruction = null;

            if (_entityHUD != null)
            {
                if (_entityHUD.StoreButton != null)
                {
                    BouncyArrow.DetachArrow(_entityHUD.StoreButton.gameObject);
                }

                _entityHUD.GetComponent<SVUIFollowTarget>().Target = null;
            }

            //Back to mode previous to EditState
            SVGameStateManager.Instance.PopGameState(EditState.Instance);
        }

        if (blobSavePauseHandle != null)
        {
            blobSavePauseHandle.Dispose();
            blobSavePauseHandle = null;
        }
    }

	/// <summary>
	/// Assigning Transform.parent keeps world scale, which changes localScale under a scaled
	/// parent, so the original localScale is restored after reparenting. The controller first takes
	/// the entity's local position, so the drag starts from where the entity stands.
	/// </summary>
	private void AttachSelectedEntity()
	{	
		Vector3 scale = _selectedEntityTransform.localScale;
		_transform.localPosition = _selectedEntityTransform.localPosition;
		
		SlamAnimationObject.SlamObject.transform.localPosition = Vector3.zero;
        _selectedEntityTransform.parent = SlamAnimationObject.SlamObject.transform;
		
		_selectedEntityTransform.localScale = scale;

        // The starting position is snapped to the grid as well, so the footprint lines up before
        // any drag.
        if (SnapToGrid)
        {
            Vector3 tmp = _transform.localPosition;
            _transform.localPosition = _selectedEntityObstruction.GetSnappedPositionForPosition(tmp);
        }

	}
	
	/// <summary>
	/// The entity goes back under this controller's parent and is moved to _selectedEntityPosition.
	/// The position counts as changed only when its squared distance is over 0.1, about 0.32 units;
	/// a move of 0.3 units gives 0.09 and fires no PositionChanged event.
	/// </summary>
	private void DetachSelectedEntity()
	{
		SlamAnimationObject.SlamObject.transform.localPosition = Vector3.zero;
		_selectedEntityTransform.parent = _transform.parent;

        bool bPositionChanged = (Vector3.SqrMagnitude(_selectedEntityPosition - _selectedEntityTransform.position) > 0.1f);

		_selectedEntityTransform.position = _selectedEntityPosition;
		
		EventComponent entityEvent = _selectedEntity.GetComponent<EventComponent>();
		if(entityEvent != null)
		{
            if(bPositionChanged)
            {
                MovementEvent moveEvent = MovementEvent.CreateEvent("MovementEvent_PositionChanged");
                entityEvent.FireEvent(moveEvent);
            }

            FVAnimationEvent animEvent = FVAnimationEvent.CreateEvent("FVAnimationEvent_AnimationEnd", -1.0f);
            entityEvent.FireEvent(animEvent);
		}

        // The obstruction is re-added at the final position. A construction site's building is
        // moved there first so that its obstruction is added at the same spot.
        if (_selectedEntityObstruction != null)
        {
            _selectedEntityObstruction.Add();
            MultiStageConstructionSite constructionSite = _selectedEntity.GetComponent<MultiStageConstructionSite>();
            if (constructionSite != null)
            {
                constructionSite.Building.transform.position = _selectedEntityTransform.position;

                SVObstruction buildingObstructionComponent = constructionSite.Building.GetComponent<SVObstruction>();
                if (buildingObstructionComponent != null)
                {
                    buildingObstructionComponent.Add();
                }
            }
        }
	}
	
	/// <summary>
	/// Returns true when the drag is consumed. Only while _dragging is set does a drag move this
	/// controller; it starts only when the finger hits the collider or JustDragFromMarket is set.
	/// </summary>
	bool HandleDrag(SVDragEvent gesture)
	{
        if (_selectedEntityTransform == null)
        {
            return false;
        }

        if (ForcedFlow)
        {
            return true;
        }

		if(gesture.Phase == GesturePhase.End && _dragging)
		{
            SVDataScript dataScript = _selectedEntity.GetComponent<SVDataScript>();
			_dragging = false;

            SVObstructionManager.TerrainType obstructionType = SVObstructionManager.TerrainType.None;
            bool entityObstructed = isEntityObstructed(out obstructionType);

            if (!entityObstructed)
            {
                // place it on a good spot...
                SVObstructionManager.TerrainType[,] overlapObstructionMap = getEntityAreaObstructionMap();
                // Centre cell of the terrain grid; a 3 by 4 map gives index [1,2].
                SlamAnimationObject.PlayAnimation(false, overlapObstructionMap[overlapObstructionMap.GetLength(0)/2, overlapObstructionMap.GetLength(1)/2]);
                if (SlamAnimationStarted != null)
                {
                    SlamAnimationStarted();
                }
            }
            else
            {
                // don't place it on a bad spot
                // instead show a tool tip
                ShowObstructionText(obstructionType);
            }

            // Raised whether or not the drop spot was clear.
            if (SwitchEntityEnabled && dataScript != null)
            {
                // check to see if it's a move...
                TormeVexNotifications.RaiseEntityMove(dataScript.ProtoInstanceName);
            }
            
            
            return true;
		}
		else if(!_dragging)
        {
            // Position minus Delta is where the finger was before this move, so the hit test uses
            // the point where the drag began.
            Ray ray = Camera.main.ScreenPointToRay(gesture.Position - gesture.Delta);
            
			RaycastHit hit;
            if (JustDragFromMarket || (_collider.Raycast(ray, out hit, Mathf.Infinity)))
            {
                JustDragFromMarket = false;
				_dragging = true;
                SlamAnimationObject.PlayAnimation(true, SVObstructionManager.TerrainType.None);
                _fingerOffset = _transform.localPosition - SVTouchManager.GroundPositionFromScreen(gesture.Position - gesture.Delta);
			}
        }

        // Also runs on the call that started the drag, so the entity follows the finger at once.
        if (_dragging)
        {
            Vector3 worldPosition = SVTouchManager.GroundPositionFromScreen(gesture.Position);
            if (SnapToGrid)
            {
                // Snapping uses the raw ground point under the finger; _fingerOffset is not
                // applied here.
                _transform.localPosition = _selectedEntityObstruction.GetSnappedPositionForPosition(worldPosition);
            }
            else
            {
                _transform.localPosition = worldPosition + _fingerOffset;
            }

            _entityHUD.SetCanConfirm(!isEntityObstructed());

            Vector3 snappedPos = _selectedEntityObstruction.GetSnappedPositionForPosition(_transform.localPosition);
            FootprintObject.UpdateFootprint(snappedPos);

            EventComponent entityEvent = _selectedEntity.GetComponent<EventComponent>();
            if(entityEvent != null)
            {
                MovementEvent moveEvent = MovementEvent.CreateEvent("MovementEvent_PositionChanged");
                entityEvent.FireEvent(moveEvent);
            }
            return true;
        }

		return false;	
	}
	
	/// <summary>
	/// With switching on, a tap on a HoldToEdit entity selects it, and a tap anywhere else confirms
	/// the current placement. With switching off, a tap that misses the selected entity's collider
	/// calls PlacementDone(false), so the entity returns to its remembered spot.
	/// </summary>
	bool HandleTap(SVTapEvent gesture)
	{
        Ray ray = Camera.main.ScreenPointToRay(gesture.Position);
        
        RaycastHit hit;
        if (SwitchEntityEnabled)
        {
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, _movableMask))
            {
                HoldToEdit edit = hit.collider.gameObject.GetComponent<HoldToEdit>();
                if (edit && SwitchEntityEnabled)
                {
                    SelectEntity(edit.gameObject, edit.SellEnabled);
                    return true;
                }
            }

            // If we tapped ELSEWHERE it counts as a done
            PlacementDone(SwitchEntityEnabled);
        }
        else if (_selectedEntity != null)
        {
            if (!_selectedEntity.GetComponent<Collider>().Raycast(ray, out hit, Mathf.Infinity))
            {
                PlacementDone(SwitchEntityEnabled);
            }
        }

        return false;
    }
	
	/// <summary>
	/// Finger down clears _dragging, so each new drag must hit the collider again unless
	/// JustDragFromMarket is set.
	/// </summary>
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if(gesture is SVFingerDownEvent)
		{
			_dragging = false;
		}
		else if(gesture is SVTapEvent)
		{
            return HandleTap(gesture as SVTapEvent);
		}
		else if(gesture is SVDragEvent)
		{
			return HandleDrag(gesture as SVDragEvent);
		}
		
		return false;
	}

	/// <summary>
	/// The entity is copied to a local before DeselectEntity clears _selectedEntity, because
	/// MoveEntity and the notification still need it. The dragged spot is kept only when confirming
	/// onto a clear area. Progress, the save request and the notification happen whether or not it
	/// was confirmed.
	/// </summary>
	public void PlacementDone(bool confirm)
	{
        if (_selectedEntity != null && !ForcedFlow)
        {
            GameObject selectedEntity = _selectedEntity;
            bool shouldConfirm = confirm;

            if (_selectedEntityTransform != null && confirm && !isEntityObstructed())
            {
                _selectedEntityPosition = new Vector3(_selectedEntityTransform.position.x, _selectedEntityPosition.y, _selectedEntityTransform.position.z);
            }

            DeselectEntity();

            if (confirm && SwitchEntityEnabled)
            {
                SVEntitiesManager.Instance.MoveEntity(selectedEntity);
            }

            InventoryHelper.AddProgress(1);
            SVGameManager.RequestSaveUserBlob();
            TormeVexNotifications.RaisePlacementDone(selectedEntity, shouldConfirm);
            ItemManager.Instance.CheckForAndNotifyOfMarketUnlocks();
		}
	}

    /// <summary>
    /// Needs _selectedEntity to be set. A positive price is returned as is, so 120 gives 120; -1
    /// gives 0; a price of 0, a missing market item or a missing SVDataScript gives 1.
    /// </summary>
    private int GetSellPrice(bool raiseNotif=false)
    {
        SVDataScript dataScript = _selectedEntity.GetComponent<SVDataScript>();
        if(dataScript != null)
        {
            if (raiseNotif)
            {
                TormeVexNotifications.RaiseEntitySell(dataScript.ProtoInstanceName);
            }
            
            IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(dataScript.ProtoInstanceName);

            if (marketItem != null && marketItem.sellPrice > 0)
            {
                return marketItem.sellPrice;
            }
            else if (marketItem != null && marketItem.sellPrice == -1)
            {
                return 0;   // -1 == cannot sell (it is a static prop)
            }
        }

        return 1;   // If all else fails, sell price is always at least 1 coin
    }

    /// <summary>
    /// The price is read before DeselectEntity because GetSellPrice reads _selectedEntity. Coins
    /// are sprayed at this controller's position in the currency named by the SoftCostCurrency
    /// setting.
    /// </summary>
    public void OnSellConfirm()
    {
        GameObject selectedEntity = _selectedEntity;
        int sellPrice = GetSellPrice(raiseNotif: true);
        DeselectEntity();        

        // Verbose in case we change something
        if(sellPrice > 0)
        {
            SVUIManager.Instance.SprayDoobersForResource((string)PelneVexDatabase.GetSetting("SoftCostCurrency"), sellPrice, 50, _transform.position);
        }

        // Destroy Object
        GameObject.Destroy(selectedEntity);        
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// An exploring ruin gets a simulated tap and a toaster and is refused. A working FastFinish
    /// item gets a simulated tap and is checked again, so storing goes ahead if that tap finished
    /// it.
    /// </summary>
    bool ReadyToStore()
    {
        if (_selectedEntity == null) return false;

        GameObject selectedEntity = _selectedEntity;
        RuinBehavior ruin = selectedEntity.GetComponent<RuinBehavior>();
        if (ruin != null)
        {
            if (ruin.IsExploring)
            {
                SVTouchDelegate touchDelegate = selectedEntity.GetComponent<SVTouchDelegate>();
                if (touchDelegate != null)
                {
                    touchDelegate.OnTouch(new SVTapEvent(new TapGesture()));
                }
                ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "BackPorchToaster_FinishTending"));

                return false;
            }
        }
        else
        {
            FastFinish ff = selectedEntity.GetComponent<FastFinish>();
            if (ff != null && ff.IsWorking())
            {
                SVTouchDelegate touchDelegate = selectedEntity.GetComponent<SVTouchDelegate>();
                if (touchDelegate != null)
                {
                    touchDelegate.OnTouch(new SVTapEvent(new TapGesture()));
                }
                if (ff.IsWorking())
                {
                    ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "BackPorchToaster_FinishItem"));

                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// If the entity is not ready, it is deselected, which puts it back at its remembered spot.
    /// Otherwise DeselectEntity moves it to its placement position, which is saved for
    /// StoreCompleted, and then the entity is moved back to where it was shown so the flight starts
    /// from there.
    /// </summary>
    public void Store()
    {
        if (!ReadyToStore() && !ForcedFlow)
        {
            DeselectEntity();
            return;
        }

        SVDataScript dataScript = _selectedEntity.GetComponent<SVDataScript>();
        if (dataScript != null)
        {
            TormeVexNotifications.RaiseEntityStored(dataScript.ProtoInstanceName);
        }

        GameObject selectedEntity = _selectedEntity;
        Vector3 temp = selectedEntity.transform.position;
        DeselectEntity();

        _storeEntityPosition = selectedEntity.transform.position;

        selectedEntity.transform.position = temp;
        PeepSpawner spawner = selectedEntity.GetComponent<PeepSpawner>();
        if (spawner != null && spawner.Peep != null)
        {
            PeepManager.Instance.RemovePeep(spawner);
        }
        
        // Without this house the item is stored at once, with no flight.
        HeroHouse house = HeroManager.Instance.GetHouse("Farmhouse_01");
        if (house != null)
        {
            var toPos = house.transform.position;
            
            ZTween.Sequence sequence = ZTween.CreateSequence();
            // Arc peak: 25 units in negative x and a random 70 to 150 units up.
            Vector3 midPoint = selectedEntity.transform.position + new Vector3(-25.0f, UnityEngine.Random.Range(70.0f, 150.0f), 0.0f);
            sequence.MoveTo(selectedEntity,
                            midPoint,
                            0.5f,
                            ZTween.Ease.EaseInOutCubic);
            sequence.WaitFor(0.15f);

            // Two corners between the peak and the house; the bend point is taken 0.275 of the way
            // from aVec to bVec. With midPoint (0,100,0) and toPos (200,0,50) this gives
            // (145,72.5,0).
            var aVec = new Vector3(toPos.x, midPoint.y, midPoint.z);
            var bVec = new Vector3(midPoint.x, toPos.y, midPoint.z);

            float randomPointIn = Mathf.Min(0.45f, 0.275f);
            var randomVec = Vector3.Lerp(aVec, bVec, randomPointIn);
            
            var path = new Vector3[] {
                midPoint,
                randomVec,
                toPos,
            };

            const float PathTime = 0.7f;

            // Max gives 1, so the path takes 0.7 seconds.
            var animationSpeedDeltaFactor = Mathf.Max(0.75f, 1.0f);
            float animationTime = PathTime * animationSpeedDeltaFactor;

            sequence.PathTo(selectedEntity,
                            path,
                            animationTime,
                            ZTween.Ease.EaseInExpo);
            
            // A zero-length wait after the path calls StoreCompleted with the entity as its data.
            sequence.WaitFor(0, StoreCompleted, selectedEntity);
        }
        else
        {
            StoreCompleted(selectedEntity);
        }
    }

    /// <summary>
    /// Deselects only if the flown entity is still the selected one, since another may have been
    /// selected during the flight; the this != null test uses Unity's check for a destroyed
    /// controller. The entity is moved to its placement position, added to the back porch by proto
    /// name, destroyed, and a save is requested.
    /// </summary>
    void StoreCompleted(object data)
    {
        var selectedEntity = data as GameObject;
        if (selectedEntity == null)
        {
            return;
        }
        
        selectedEntity.transform.position = _storeEntityPosition;
        BackPorchManager backPorchManager = BackPorchManager.Instance;
        SVDataScript dataScript = selectedEntity.GetComponent<SVDataScript>();
        if (backPorchManager != null && dataScript != null)
        {
            string protoName = dataScript.ProtoInstanceName;
            backPorchManager.StoreItem(protoName);
        }

        if (this != null && _selectedEntity == selectedEntity)
        {
            DeselectEntity();
        }

        // Destroy Object
        GameObject.Destroy(selectedEntity);
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// Opens a yes/no dialog. The title key is "Sell" or "Store" plus the entity kind; for example,
    /// a ProtoMill with price 0 uses StoreResource_Title. Yes runs OnSellConfirm and No runs
    /// DeselectEntity.
    /// </summary>
    public void Sell()
	{
        if (ForcedFlow)
        {
            return;
        }

        SVDataScript dataScript = _selectedEntity.GetComponent<SVDataScript>();
		if (dataScript != null)
		{
            TormeVexNotifications.RaiseEntitySellPrompt(dataScript.ProtoInstanceName);
		}
        
        int sellPrice = GetSellPrice();
        string typeString = (sellPrice > 0) ? "Sell" : "Store";
		string buildingTitle = string.Empty;
        if (dataScript != null && dataScript.Data is ProtoDecoration)
        {
            buildingTitle = ZLoc.T("Dialogs", typeString + "Decoration_Title");
        }
        else if (dataScript != null && dataScript.Data is ProtoMill)
        {
            buildingTitle = ZLoc.T("Dialogs", typeString + "Resource_Title");
        }
        else
        {
            buildingTitle = ZLoc.T("Dialogs", typeString + "Building_Title");
        }

        SVGenericMultifunctionDialog sellDialog = null;
        if (sellPrice > 0)
        {
            ILocalizerToken coins = ZLoc.TK("Item", "coin_name", string.Empty, count: sellPrice);
            sellDialog = SVGenericMultifunctionDialog.Open(buildingTitle,
                                                            ZLoc.T2("Dialogs", "SellBuilding_Body",
                                                                    "price", sellPrice, "coins", coins),
                                                            new string[] { ZLoc.T("App", "Yes"), ZLoc.T("App", "No") });
        }
        else
        {
            sellDialog = SVGenericMultifunctionDialog.Open(buildingTitle,
                                                            ZLoc.T2("Dialogs", "StoreBuilding_Body"),
                                                            new string[] { ZLoc.T("App", "Yes"), ZLoc.T("App", "No") });
        }

        // Index 1 is the No button, so the hardware back button cancels.
        sellDialog.HardwareBackButtonIndex = 1;
        sellDialog.DismissOnFocusOutside = true;
        sellDialog.DismissOnAnyButton = true;
        sellDialog.SetButtonCallbacks(OnSellConfirm,
                                        DeselectEntity);
    }

    public bool IsEntitySelected()
    {
        return _selectedEntity != null;
    }

    /// <summary>
    /// Raised when a drag ends on a clear spot, right after the drop slam starts.
    /// </summary>
    public static event Action SlamAnimationStarted;

    /// <summary>
    /// Found again on every access as the first such component under SVEntitiesManager.
    /// </summary>
    public static EntityPlacementController Instance
    {
        get
        {
            return SVEntitiesManager.Instance.GetComponentInChildren<EntityPlacementController>();
        }
    }
}
