/*
 * Reward box icon that shows a localized tooltip while pressed.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class FarmSceneRewardBox : MonoBehaviour
{
	public GameObject TooltipPrefab;		
	public bool DisableTooltip = false;
	
	private SVTooltip _tooltip;	
	public Vector3 TooltipOffset = new Vector3( -0.39f, -0.29f, 0f );
	
	
	private void Start()
	{
        // When no collider exists, one is added, centred half a unit to the left, so the box can
        // receive presses.
        if ( GetComponent<BoxCollider>() == null )
        {
            var collider = gameObject.AddComponent<BoxCollider>();
            collider.center = new Vector3( -0.5f, 0f, 0f );
        }

		// Falls back to the shared arrow tooltip prefab.
		if ( TooltipPrefab == null )
		{
			TooltipPrefab = SVAssetManager.Load<GameObject>( "UIPrefabFolder/CenterArrowTooltip" );
		}
	}
	
	private void OnDestroy()
	{
		if ( _tooltip != null )
		{
			_tooltip.Hide();
			_tooltip = null;
		}
    }
	
	private void OnPress ( bool pressed )
	{
		if ( pressed )
		{			
			if ( !DisableTooltip && TooltipPrefab != null )
			{
				string text = ZLoc.T( "Dialogs", "Adventure_RewardBox", null );
				_tooltip = SVTooltip.AddTooltip( gameObject, TooltipPrefab, text );
				_tooltip.offset = TooltipOffset;
			}
		}
	}
}
