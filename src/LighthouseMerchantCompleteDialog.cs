/*
 * Shows the rewards for a finished lighthouse merchant order. Setup fills parallel icon and label
 * slots from the reward list, and either the icon or the collect button closes the dialog. On
 * closing, DropDoober spawns the reward doobers, records analytics and adds achievement flags, and
 * then the caller's callback runs. The character loops its celebrate animation for about three
 * cycles, then crossfades to idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class LighthouseMerchantCompleteDialog : MonoBehaviour, IHardwareBackButtonHandler {

	public Animation CharacterAnimation;
	public SVButtonCallDelegate CollectButton;
	public UISprite[] RewardIcons;
	public UILabel[] RewardLabels;
	
	List<KeyValuePair<string, int>> _rewards;
	System.Action _callback;
	int _celebTimes = 3;

	void Start()
	{
		if(CharacterAnimation != null)
		{
			CharacterAnimation["celebrate_01"].wrapMode = WrapMode.Loop; 
			CharacterAnimation["idle_01"].wrapMode = WrapMode.Loop; 
			CharacterAnimation.Play("celebrate_01");
			StartCoroutine(PlayIdleAnimation());
		}
	}

	IEnumerator PlayIdleAnimation()
	{
		// Waits three celebrate cycles less 0.3 seconds, so the crossfade to idle starts just
		// before the third cycle ends.
		yield return new WaitForSeconds(CharacterAnimation.GetClip("celebrate_01").length * _celebTimes - 0.3F);
		CharacterAnimation.CrossFade("idle_01");
	}

	/// <summary>
	/// Reward i fills RewardIcons[i] and RewardLabels[i], so both arrays need at least as many
	/// slots as there are rewards. The collect button is wired only when some icon slot is set.
	/// </summary>
	public void Setup(List<KeyValuePair<string, int>> rewards, System.Action callback)
	{
		_rewards = rewards;
		_callback = callback;
		
		ItemManager im = ItemManager.Instance;
		
		if(rewards != null)
		{		   
			for(int i = 0; i < rewards.Count; i++)
			{
				var item = im.GetItem(rewards[i].Key);

				if(RewardIcons[i] != null)
				{
					var iconName = item.Icon;
					
					var atlas = SVUIManager.Instance.GetAtlasForSpriteName(iconName);
					// MakePixelPerfect resizes the sprite, so the prefab's scale is saved and
					// restored around it.
					var axisrotation = RewardIcons[i].transform.localScale;
					
					if(atlas != null)
					{
						RewardIcons[i].atlas = atlas;
						RewardIcons[i].spriteName = iconName;
						RewardIcons[i].MakePixelPerfect();
						RewardIcons[i].transform.localScale = axisrotation;
					}
					
					UIEventListener.Get(RewardIcons[i].gameObject).onClick += RewardClickCallback;
					CollectButton.OnActivateMethod = TapClickCallback;
				}
				
				if(RewardLabels[i] != null)
				{
					var amount = rewards[i].Value;
					RewardLabels[i].text = ZLoc.T2("Dialogs", "LighthouseMerchant_Reward", "amount", amount, "itemName", item.GetItemNameToken(amount));
				}
			}
		}
	}
	
	void OnDialogClosing()
	{
		DropDoober();
		if(_callback != null) 
		{
			_callback();
		}
	}
	
	void TapClickCallback(SVButtonCallDelegate d) {
		SVUIManager.Instance.CloseDialog(gameObject);
	}

	void RewardClickCallback(GameObject go)
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}

	/// <summary>
	/// For each reward, tracks it as merchant inflow and spawns a doober at its icon at a third of
	/// the icon's scale, paused for a second and kept off the map. Each reward is also added to a
	/// per-item achievement total. The finish-order flag is added even when there are no rewards.
	/// </summary>
	void DropDoober()
	{
		if(_rewards != null)
		{
			var hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
			
			if(hud != null)
			{
				hud.SetDPExpanded(true);
			}
			
			for(int i = 0; i < _rewards.Count; i++)
			{
				
				StatManager.Instance.TrackEconomy(_rewards[i].Value, _rewards[i].Key, "inflow", "merchant", null, null, null);
				// Doobers start at each reward icon's position, so the icon array must still be
				// alive here; an empty icon slot falls back to the dialog's position.
				var iconTransform = RewardIcons[i] != null ? RewardIcons[i].transform : transform;
				var dooberGo = SVUIManager.Instance.CreateDooberForResource(_rewards[i].Key, _rewards[i].Value, iconTransform.position);
				
				if(dooberGo != null)
				{
					
					var doober = dooberGo.GetComponent<SVDoober>();
					
					if(doober != null)
					{
						doober.transform.position = iconTransform.position;
						
						if(RewardIcons[i] != null)
							doober.customSize = RewardIcons[i].transform.localScale.x / 3F;
						doober.PauseTime = 1F;
						doober.DisperseOnMap = false;
						doober.TextColor = new Color(0,0,0);
					}
				}
				
				InventoryHelper.Flags.Add("totalLighthouseMerchantRewards" + _rewards[i].Key, _rewards[i].Value, "Achievements", false, "Flag", true);
			}
		}
		
		InventoryHelper.Flags.Add("LighthouseMerchantFinishOrder", 1, "Achievements", false, null, true);
	}

	/// <summary>
	/// Turns off the engine's own back handling and closes through the UI manager, as the collect
	/// button does.
	/// </summary>
	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{		
		// close the dialog here instead of in the engine
		flags.BackButtonEnabled = false;
		flags.CloseDialogInEngine = false;
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
