/*
 * Turns taps on a scene object into resource pickups from a loot table. A tap first passes a time
 * gate. SpawnResource then plays an optional particle effect, peeks at the drops and asks farm
 * storage whether they fit. If they fit, the loot table spawns them. If a total overflow is
 * reported, the barn upgrade dialog opens instead; otherwise only the part of each overflowing
 * item that fits is sprayed. The static events let other code react to each collect tap and to
 * items that hit their storage limit.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class ResourceCollect : SVTouchBehavior
{
	public string lootTableId;
	public GameObject particlePrefab;
	public string onTapSoundId;
	public float tapDelay = 1f;
	public bool isImmediate;
	private float lastTapTimestamp;

	public delegate void ResourceCollectTappedHandler(ResourceCollect resourceCollectComponent);
	public static event ResourceCollectTappedHandler ResourceCollectTap;
	
	public delegate void ResourceOverflowHandler(string itemId);
	public static event ResourceOverflowHandler ResourceOverflow;

	public static void ResourceCollectTapped(ResourceCollect resourceCollectComponent)
	{
		if(ResourceCollectTap != null)
		{
			ResourceCollectTap(resourceCollectComponent);
		}
	}

	public static void RaiseResourceOverflow(string itemId)
	{
		if (ResourceOverflow != null)
		{
			ResourceOverflow(itemId);
		}
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if(gesture is SVTapEvent)
		{
			// Taps closer together than tapDelay seconds of real time are rejected. Because
			// lastTapTimestamp starts at 0, taps within the first tapDelay seconds after startup
			// are rejected too.
			if(Time.realtimeSinceStartup - lastTapTimestamp < tapDelay)
			{
				return false;
			}
			
			lastTapTimestamp = Time.realtimeSinceStartup;
			
			SpawnResource(SVTouchManager.GroundPositionFromScreen(gesture.Position));
			
			return true;
		}

		return false;
	}

	public void SpawnResource(Vector3 pos)
	{
		//Heart beat for the interstitial checking logic.
		ResourceCollectTapped(this);

		//resource gain prefab (i.e. coins_touch_effect)
		if(particlePrefab != null)
		{
			SVParticleEffectManager particleManager = SVParticleEffectManager.Instance;
			if(particleManager != null)
			{
				particleManager.Play(transform, particlePrefab, transform.InverseTransformPoint(pos));
			}
		}

		var doobersToSpawn = LootTableManager.Instance.PeekDoobers(lootTableId);
		StorageCheckResult result = FarmStorageManager.Instance.CheckForOverflow(doobersToSpawn);
		if(!result.success)
		{
			if(result.totalOverflow > 0)
			{
				FarmStorageManager.ShowUpgradeDialog(result, FarmStorageType.Barn);
			}
			else
			{
				int totalDoobers = 0;
				foreach(var pair in result.itemOverflow)
				{
					// Sprays the peeked count minus the overflow, never below 0. For example, 5
					// peeked with 2 overflowing sprays 3. totalDoobers carries the running count
					// into the next spray call.
					int actualSpawnCount = Mathf.Clamp(doobersToSpawn[pair.Key] - pair.Value, 0, int.MaxValue);
					SVUIManager.Instance.SprayDoobersForResource(pair.Key, actualSpawnCount, 1, pos, 0, isImmediate, totalDoobers);
					totalDoobers += actualSpawnCount;

					// A zero spray means the item is already at its limit, so the limit is shown
					// as fly-off text and the overflow event is raised.
					if(actualSpawnCount == 0)
					{
						ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(pair.Key);
						string localizedText = ZLoc.T2("Dialogs",  "ResourceCollect_Max_Reached", "amount", item.storageLimit, "itemName", item.GetItemName());
						Vector3 uiPos = UIHelper.WorldToUIPoint(pos);
						uiPos.z = 0;
						SVFlyOffTextManager.Instance.SpawnText(localizedText, uiPos, 1.5f);
						
						RaiseResourceOverflow(item.id);
					}
				}
			}
		}
		else
		{
			LootTableManager.Instance.SpawnDoobersAtWithImmediateOption(lootTableId, 1, pos, 0f, isImmediate);
		}
	}
}
