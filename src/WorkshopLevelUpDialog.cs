/*
 * Fills a workshop level-up dialog. The summary label receives the workshop name as its "item"
 * argument, and every UISprite under IconGroup shows the workshop's market icon. OnDestroy raises
 * DialogDismissed.
 */
using UnityEngine;
using System;

public class WorkshopLevelUpDialog : MonoBehaviour 
{
	#region Inspector Variables

	public SVLocLabel SummaryLabel;
	public GameObject IconGroup;

	#endregion

	#region Member Variables

	public Action DialogDismissed;

	#endregion

	private void OnDestroy()
	{
		if (DialogDismissed != null)
		{
			DialogDismissed();
		}
	}

	public void Setup(ProtoWorkshop workshop)
	{
		if (SummaryLabel != null)
		{
			SummaryLabel.Localize(new object[] { "item" , workshop.GetItemName() });
		}

		if (IconGroup) 
		{ 
			var icons = IconGroup.GetComponentsInChildren<UISprite>();
			// If no atlas holds the market icon, the sprites are left unchanged.
			var atlas = SVUIManager.Instance.GetAtlasForSpriteName(workshop.marketIcon);
			if (atlas != null)
			{
				foreach (UISprite sprite in icons)
				{
					sprite.atlas = atlas;
					sprite.spriteName = workshop.marketIcon;
					sprite.MakePixelPerfect();
				}
			}
		}

	}

}
