using UnityEngine;
using System.Collections.Generic;

public class MillRecipeTool : CropToolBase 
{
	private ProtoMillRecipe _protoRecipe;
	private MillRecipeCell _parentRecipeCell;
	private Color _defaultLabelColor = Color.black;

	public AnimalFeedAnim _animalFeedAnimPrefab;
	
	#region setup
	void Awake()
	{
		 // Captures the prefab's label colour so it can be restored once stock is enough again.
		 UILabel label = CropCount.gameObject.GetComponentInChildren<UILabel>();

		if( null != label )
		{
			_defaultLabelColor = label.color;
		}
	}
	// Use this for initialization
	void Start () 
	{
		// Every subscription here is removed in OnDestroy, so a destroyed tool receives no further
		// events.
		TormeVexNotifications.ResourceChanged += HandleResourceChanged;
	}

	void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= HandleResourceChanged;
		// Removing a handler that was never added is harmless, so this is correct even if Setup
		// never ran.
		MillRecipeWindow.MillWindowDestroyed -= HandleMillWindowDestroyed;
	}
	
	/// <summary>
    /// Sets up the tool for the given mill recipe.
    /// </summary>
    public void Setup( ProtoMillRecipe recipe, MillRecipeCell cropCell, Transform parent, HashSet<GameObject> mapObjects, GameObject targetObject, bool forceHideArrow )
    {
		_protoRecipe = recipe;
		_parentRecipeCell = cropCell;

		//set the icon for the crop we can use
		ProtoInventoryItem data = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>( recipe.costs[0].Key );

		// Only the first cost entry is used for the icon, interaction and label colour throughout
		// this tool.
		if( null != data )
			UIHelper.SetIcon( data.icon, ModelSprite, false );
		
		//do the rest of the setup
        _Setup( parent, mapObjects, targetObject, forceHideArrow );
		
		//watch to see when the mill window is destroyed
		MillRecipeWindow.MillWindowDestroyed += HandleMillWindowDestroyed;
		
		//set the initial state of the label text color
		UpdateCropLabelColor( _parentRecipeCell.CropCount );
    }
	#endregion

	/// <summary>
	/// Handles the mill window destroyed.
	/// </summary>
	void HandleMillWindowDestroyed ()
	{
		//make sure the model is destroyed
		if( null != _modelContainer )
			Destroy( _modelContainer );
	}
	
	protected override void OnEntityInteraction( IToolInteractDelegate interactDelegate, GameObject targetObject )
	{
		//once we've used up the crops, we no longer want to allow the quick pick usage
		if( _parentRecipeCell.CropCount <= 0 )
		{
			return;
		}
		
		ProtoInventoryItem itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>( _protoRecipe.costs[0].Key );

		if( null != itemData )
		{
			//do the interaction!
			if( interactDelegate.OnInteract( itemData.id + ":" + _protoRecipe.costs[0].Value.ToString() ) )
			{
				//trigger the little animation to show use of the food
				if( null != _animalFeedAnimPrefab )
				{
					GameObject animation = Instantiate( _animalFeedAnimPrefab.gameObject ) as GameObject;
					// Parented under the UI camera so the feed animation draws in UI space.
					animation.transform.SetParent( UICamera.mainCamera.transform );
					
					AnimalFeedAnim itemAnim = animation.GetComponent<AnimalFeedAnim>();

					if( null != itemAnim )
					{
						itemAnim.Setup( ModelSprite.gameObject, targetObject.transform.position );
					}
				}
			}
		}
	}

	#region resource changed
	/// <summary>
	/// Handles the resource changed.
	/// This happens for each resource that is changed.
	/// </summary>
	/// <param name="inventoryName">Inventory name.</param>
	/// <param name="itemName">Item name.</param>
	/// <param name="amount">Amount.</param>
	/// <param name="delta">Delta.</param>
	/// <param name="updateHud">If set to <c>true</c> update hud.</param>
	void HandleResourceChanged( string inventoryName, string itemName, int amount, int delta, bool updateHud = true  )
	{
		// Events for other items are ignored; one fires per changed resource.
		if( itemName == _protoRecipe.costs[0].Key )
		{
			UpdateCropLabelColor( _parentRecipeCell.CropCount );
		}
	}

	/// <summary>
	/// Updates the color of the crop label.
	/// </summary>
	/// <param name="count">Count.</param>
	void UpdateCropLabelColor( int count )
	{
		//change the color of the label based on whether we have this many left or not
		int gatheredAmount = FarmStorageManager.Instance.GetItemCount( _protoRecipe.costs[0].Key );

		UILabel label = CropCount.gameObject.GetComponentInChildren<UILabel>();
		
		if( null != label )
		{
			// Red when storage holds less than one feeding's cost, e.g. 2 stored against a cost of
			// 3.
			if( gatheredAmount < _protoRecipe.costs[0].Value )
			{
				label.color = Color.red;
			}
			else
			{
				label.color = _defaultLabelColor;
			}
		}
	}
	#endregion
}
