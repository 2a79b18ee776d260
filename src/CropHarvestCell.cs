/*
 * Toolbar cell for the harvest tool; it forwards setup and the scroll target to its
 * CropHarvestTool and then initializes itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class CropHarvestCell : ViewModelBase
{
    public CropHarvestTool _cellModel;

    public string ToolName { get { return "Harvest"; } }
    public void SetScrollTarget( GameObject scrollTarget ) { _cellModel.SetScrollTarget( scrollTarget ); }
    
    public void Setup( HashSet < GameObject > _mapObjects, GameObject _targetObject, Transform _parent )
    {
        if( _cellModel != null )
        {
            // The tool takes the parent first, so the arguments are passed in a different order
            // than this method receives them.
            _cellModel.Setup( _parent, _mapObjects, _targetObject );
        }

        // Initialize runs even when no tool model is assigned.
        Initialize( null );
    }
}
