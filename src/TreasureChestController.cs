/*
 * Runs a collectible chest from spawn to payout. Start may replace the inspector reward lists with
 * the fixed drops of a loot table. Opening starts on a tap, on a hold, or when the countdown
 * started by PopFromLocation reaches WaitTime. BeginOpening builds the reward map and checks it
 * with a DooberBatch; only on success does it set _isActivated, spawn particles and cross-fade the
 * "Open" clip. Once that clip stops playing, Update calls Harvest, which spawns doobers, raises
 * both events and destroys the chest. In Hold mode, a hover exit before the point of no return
 * calls StopOpening, which rewinds the clip and restores the material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;

/// <summary>
/// Opens the treasure chest on tap or hold (or after a wait) and hands out its rewards.
/// </summary>
public class TreasureChestController : SVTouchBehavior, IArtScheduleCallbacks
{
	/// <summary>
	/// Tap opens on a tap gesture. Hold opens on a hold gesture, and a hover exit cancels it until
	/// the "Open" clip passes pointOfNoReturn.
	/// </summary>
	public enum ActivationType
	{
		Tap = 0,
		Hold	//< activate on hold, cancel on finger up
	}

	public delegate void RewardsAppliedHandler(Dictionary<string, int> rewardMap, string mapChunkName);
	
	/// <summary>
	/// Raised through RaiseRewardsApplied at the end of Harvest, with the doober batch map and the
	/// loading-bin name of the chest.
	/// </summary>
	public static event RewardsAppliedHandler OnRewardsApplied;
	/// <summary>
	/// Fired first thing in Harvest, before the collider is disabled and the doobers spawn.
	/// </summary>
	public event Action TreasureChestOpened;

	public ActivationType activationType = ActivationType.Tap;
	/// <summary>
	/// currencyIds, currencyAmounts and dooberAmounts are parallel lists: entry i of each describes
	/// one reward. BeginOpening needs currencyAmounts to be at least as long as currencyIds. A
	/// repeated id makes its Dictionary.Add throw.
	/// </summary>
	public List<string> currencyIds = new List<string>( 0 );
	public List<int> currencyAmounts = new List<int>( 0 );
	/// <summary>
	/// A missing entry or a zero gives a single doober for that reward. Any other value is passed
	/// to the spray call in Harvest.
	/// </summary>
	public List<int> dooberAmounts = new List<int>(0);
	public Animation treasureChestAnimation;
	/// <summary>
	/// Seconds counted from PopFromLocation before the chest opens by itself. At -1, Update never
	/// counts, and PopFromLocation sets -1 while the FTUE is active.
	/// </summary>
	public float WaitTime = 3.0f;
	/// <summary>
	/// Normalized time of the "Open" clip after which a Hold cancel is ignored. For example, 0.7
	/// means after 70% of the clip. Start caps it at 1.
	/// </summary>
	public float pointOfNoReturn = 0.7f;
	public GameObject animatedRoot;
	public ParticleSystem particleSystemPrefab;
	
	/// <summary>
	/// Instance created in BeginOpening, repositioned every LateUpdate and dropped by StopOpening.
	/// </summary>
	private ParticleSystem particles;
	private bool _isActivated;
	private bool _isPastPointOfNoReturn;
	/// <summary>
	/// A negative value means no countdown. PopFromLocation sets it to 0 to start counting.
	/// </summary>
	private float _timer = -1.0f;
	private DooberBatch _dooberBatch;
	/// <summary>
	/// Each renderer visited in BeginOpening overwrites this field, so it holds the last renderer's
	/// shared material. StopOpening puts that one material back on every renderer.
	/// </summary>
	private Material _originalMaterial;

	private void Start()
	{
		if (pointOfNoReturn > 1.0f)
		{
			pointOfNoReturn = 1.0f;
		}
		SVDataScript dataScript = GetComponent<SVDataScript>();
		if(dataScript != null && dataScript.Data != null)
		{
			ProtoTreasureChest chest = dataScript.Data as ProtoTreasureChest;
			if (chest  != null && !string.IsNullOrEmpty(chest.lootTableId))
			{ 
				ProtoLootTable loot = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(chest.lootTableId);
				if (loot != null)
				{
					ProtoFixedLootInfo[] infos = loot.fixedDrops;
					// Cleared so the inspector defaults are not mixed with the loot table entries.
					// An empty fixedDrops array leaves the chest with no rewards.
					currencyIds.Clear();
					currencyAmounts.Clear();
					dooberAmounts.Clear();
					foreach (ProtoFixedLootInfo info in infos)
					{
						currencyIds.Add(info.item);
						currencyAmounts.Add(info.amount);
						dooberAmounts.Add(info.dooberAmount);
					}
				}
			}
		}
	}

	private void Update()
	{
		// The chest is harvested only after the "Open" cross-fade has finished. Resetting the flag
		// keeps Harvest from running again on the next frame, since Destroy takes effect later.
		if (_isActivated && !treasureChestAnimation.isPlaying)
		{
			Harvest();
			_isActivated = false;
		}

		AnimationState state = treasureChestAnimation["Open"];
		// With no "Open" state the chest counts as past the point of no return at once, so a Hold
		// cancel never applies.
		if (state == null)
		{
			// cheese on the chest breaks this, just do the chest opening
			_isPastPointOfNoReturn = true;
		}
		else if (state.normalizedTime > pointOfNoReturn)
		{
			_isPastPointOfNoReturn = true;
		}

		// The timer adds deltaTime each frame. With WaitTime 3 it opens the chest after about
		// three seconds, then goes back to -1 so it fires only once.
		if (_timer >= 0f && WaitTime != -1.0f)
		{
			_timer += Time.deltaTime;
			if (_timer >= WaitTime)
			{
				BeginOpening();
				_timer = -1f;
			}
		}
	}

	private void LateUpdate()
	{
		if (particles != null)
		{
			// LateUpdate runs after the animation has moved the root this frame. The particles sit
			// 20 units above animatedRoot, scaled by the chest's y scale, so a scale of 2 puts
			// them 40 units up.
			particles.transform.position = animatedRoot.transform.position + new Vector3(0.0f, 20.0f, 0.0f) * transform.localScale.y;
		}
	}

	/// <summary>
	/// Pop from a specific location.
	/// </summary>
	/// <param name='positionTo'>
	/// Position to.
	/// </param>
	/// <param name='positionFrom'>
	/// Position from.
	/// </param>
	public void PopFromLocation(Vector3 positionTo,Vector3 positionFrom = default(Vector3))
	{
		transform.position = positionTo;

		// A zero vector counts as no source, so a chest that really spawns from the origin snaps
		// to positionTo with no hop.
		if (positionFrom != new Vector3())
		{
			//set up the actual spawn
			transform.position = positionFrom;

			// Path of the hop: Y rises to 200 above the target and falls back, each half taking
			// 0.25 s. X and Z move linearly over 0.5 s. Scale squashes to 0.6x, pops to 1.6x,
			// squashes again and then returns, for 0.25 + 0.25 + 0.05 + 0.1 = 0.65 s in all.
			float introTime = 0.5f;
			float height = 200.0f;
			float squatScale = 0.6f;
			float popScale = 1.6f;
			
			float xPos = positionTo.x;
			float zPos = positionTo.z;
			float yLerp = positionTo.y + height;
			
			float normalScale = transform.localScale.y;
			float scaleSquat = transform.localScale.y * squatScale;
			float scalePop = transform.localScale.y * popScale;
			
			ZTween.Sequence moveSeq = ZTween.CreateSequence();
			ZTween.Group moveGroup = moveSeq.AddGroup();
			
			ZTween.Sequence ySeq = moveGroup.AddSequence();
			ySeq.MoveToY(gameObject, (Vector3.one * yLerp), introTime*0.5f, ZTween.Ease.EaseOutQuad);
			ySeq.MoveToY(gameObject, positionTo, introTime*0.5f, ZTween.Ease.EaseInQuad);
			
			moveGroup.MoveToX(gameObject, (Vector3.one * xPos), introTime, ZTween.Ease.Linear);
			moveGroup.MoveToZ(gameObject, (Vector3.one * zPos), introTime, ZTween.Ease.Linear);
			
			ZTween.Sequence scaleSeq = moveGroup.AddSequence();
			scaleSeq.ScaleTo(gameObject, (Vector3.one * scaleSquat), introTime * 0.5f, ZTween.Ease.Linear);
			scaleSeq.ScaleTo(gameObject, (Vector3.one * scalePop), introTime * 0.5f, ZTween.Ease.Linear);
			scaleSeq.ScaleTo(gameObject, (Vector3.one * scaleSquat), 0.05f, ZTween.Ease.Linear);
			scaleSeq.ScaleTo(gameObject, (Vector3.one * normalScale), 0.1f, ZTween.Ease.Linear);
		}

		if (FTUEManager.IsFTUEActive())
		{
			WaitTime = -1f;
		}

		// Starts the WaitTime countdown in Update, whether or not the hop ran.
		_timer = 0f;
	}

	/// <summary>
	/// Returns true only when the gesture started or stopped an opening. In Tap mode a tap is
	/// ignored once the chest is activated.
	/// </summary>
	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (activationType == ActivationType.Tap)
		{
			if (!_isActivated && gesture is SVTapEvent)
			{
				BeginOpening();
				return true;
			}
		}
		else if (activationType == ActivationType.Hold)
		{
			if (!_isPastPointOfNoReturn)
			{
				if (gesture is SVHoldEvent)
				{
					BeginOpening();
					return true;
				}
				else if (gesture is SVFingerHoverEvent)
				{
					SVFingerHoverEvent hover = gesture as SVFingerHoverEvent;
					if (hover.hoverPhase == HoverPhase.Exit)
					{
						StopOpening();
						return true;
					}
				}
			}
		}
		return false;
	}

	private void BeginOpening()
	{
		// Reading .material gives each renderer its own material instance, so raising the render
		// queue to 3103 leaves the shared asset unchanged.
		SkinnedMeshRenderer goSkinMesh = GetComponentInChildren<SkinnedMeshRenderer>();
		if (goSkinMesh != null)
		{
			_originalMaterial = goSkinMesh.sharedMaterial;
			goSkinMesh.material.renderQueue = 3103;
		}

		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer meshRend in meshRenderers)
		{
			if (meshRend != null)
			{
				_originalMaterial = meshRend.sharedMaterial;
				meshRend.material.renderQueue = 3103;
			}
		}

		Dictionary<string, int> rewards = new Dictionary<string, int>();
		for (int index = 0; index < currencyIds.Count; index++)
		{
			rewards.Add(currencyIds[index], currencyAmounts[index]);
		}
		_dooberBatch = new DooberBatch();
		_dooberBatch.Doobers = rewards;
		
		// The chest activates only when the batch test succeeds. Otherwise no animation or
		// particles start, and the player can try again.
		DooberBatch.Result result = _dooberBatch.TestDooberAttempt(true);
		if (result == DooberBatch.Result.Success)
		{
			_isActivated = true;
			if (particleSystemPrefab != null)
			{
				// The chest's own scale and a fixed 30/45 degree tilt are copied to the particles.
				// SVAutoDestructParticleSystem is added to the instance.
				particles = ((GameObject)Instantiate(particleSystemPrefab.gameObject)).GetComponent<ParticleSystem>();
				particles.gameObject.AddComponent<SVAutoDestructParticleSystem>();
				particles.transform.rotation = Quaternion.Euler(new Vector3(30, 45, 0));
				particles.transform.localScale = transform.localScale;
				particles.Play();
			}

			treasureChestAnimation.CrossFade( "Open" );
		}
	}
	
	private void StopOpening()
	{
		_isActivated = false;
		// Unity's bool conversion on the particles also treats a destroyed instance as absent.
		if (particles)
		{
			particles.Stop();
			particles = null;
		}

		// NOTE: This is a HACK to reset the animation to the initial explored
		//       state. Because we are scrubbing back and forth on the animation, 
		//       rewinding the animation caused it to go into the error state.	
		treasureChestAnimation.Rewind("Open");
		// Sample applies the rewound frame-zero pose before Stop, so the chest shows its closed
		// pose again.
		treasureChestAnimation.Sample();
		treasureChestAnimation.Stop();

		SkinnedMeshRenderer goSkinMesh = GetComponentInChildren<SkinnedMeshRenderer>();
		if (goSkinMesh != null && _originalMaterial != null)
		{
			// Putting the shared material back replaces the instanced material with the raised
			// render queue.
			goSkinMesh.sharedMaterial = _originalMaterial;
		}

		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer meshRend in meshRenderers)
		{
			if (meshRend != null && _originalMaterial != null)
			{
				meshRend.sharedMaterial = _originalMaterial;
			}
		}
	}

	private void Harvest()
	{
		if (TreasureChestOpened != null)
		{
			TreasureChestOpened();
		}

		// Disabling the collider stops any more touches on the chest before it is destroyed.
		GetComponent<Collider>().enabled = false;
		string hardCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		string[] currencyIdsArray = currencyIds.ToArray();
		int[]    currencyAmountsArray = currencyAmounts.ToArray();
		int numCreatedResources = 0;
		// The loop stops at the shorter of the two arrays, so a reward id with no amount is
		// skipped here.
		for (int index = 0; index < currencyIdsArray.Length && index < currencyAmountsArray.Length; index++)
		{
			string currencyId = currencyIds[index];
			int amount = currencyAmountsArray[index];
			// numCreatedResources counts the doobers spawned so far and is passed to each spawn
			// call. For example, 25 with a dooberAmount of 10 adds CeilToInt(2.5) = 3.
			if (index >= dooberAmounts.Count || dooberAmounts[index] == 0)
			{
				SVUIManager.Instance.CreateDooberForResource(currencyIds[index], currencyAmountsArray[index], animatedRoot.transform.position, 0.0f, numCreatedResources, false, (string)null);
				numCreatedResources += 1;
			}
			else
			{
				SVUIManager.Instance.SprayDoobersForResource(currencyIds[index], currencyAmountsArray[index], dooberAmounts[index], animatedRoot.transform.position, 0.0f, numCreatedResources, false, false, (string)null);
				numCreatedResources += Mathf.CeilToInt((float)currencyAmountsArray[index] / (float)dooberAmounts[index]);
			}

			// only show this flyoff if you get bling
			if (currencyId == hardCurrency && amount > 0 && Camera.main != null && UICamera.currentCamera != null)
			{
				SVRtsCameraController cameraController = Camera.main.GetComponent<SVRtsCameraController>();
				if (cameraController != null)
				{
					Vector3 worldPos = animatedRoot.transform.position;
					Vector3 viewportWorldPos = Camera.main.WorldToViewportPoint(worldPos);
					Vector3 screenWorldPos = UICamera.currentCamera.ViewportToWorldPoint(viewportWorldPos);

					string text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2(
						"App",
						(amount < 0) ? "doober_negative" : "doober_positive",
							new object[] {
							"count", amount,
							"thing", Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.TK("Item", currencyId + "_name", string.Empty, amount)
						});

					SVFlyOffTextManager.Instance.SpawnText(text, screenWorldPos, 2.0f);
				}
			}
		}

		// The loading bin of the chest is what listeners receive as the map chunk name.
		string assetName = SVLoadingCoords.GetLoadingBin(this.gameObject);
		TreasureChestController.RaiseRewardsApplied(_dooberBatch.Doobers, assetName);

		// Progress is added before the destroy, and the destroy ends the chest after its payout.
		InventoryHelper.AddProgress(1);
		Destroy(gameObject);
	}

	#region IArtScheduleCallbacks methods
	public void ArtScheduleActivate(ArtSchedule artSchedule, params object[] objects)
	{
		// Hands the chest object to the entities manager when its art schedule activates.
		SVEntitiesManager.Instance.MoveEntity(gameObject);
	}

	public void ArtScheduleCleanup()
	{
	}
	#endregion

	/// <summary>
	/// Static, so the event can be raised without a chest instance. The null check skips the call
	/// when no listener is subscribed.
	/// </summary>
	public static void RaiseRewardsApplied(Dictionary<string, int> rewardMap, string mapChunkName)
	{
		if (OnRewardsApplied != null)
		{
			OnRewardsApplied.Invoke(rewardMap, mapChunkName);
		}
	}

}
