/*
 * Shows a pin earned from a merchant order in the first icon and label slot. On closing, it may
 * queue the crafting dialog for the CountyFair_01 workshop, scrolled to that pin, before invoking
 * the caller's callback. The character plays celebrate for about three cycles, then idles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class LighthouseMerchantCompletePinDialog : MonoBehaviour, IHardwareBackButtonHandler {
	public Animation CharacterAnimation;
	public SVButtonCallDelegate CollectButton;
	public UISprite[] RewardIcons;
	public UILabel[] RewardLabels;
	
	System.Action _callback;
	GameObject _target;
	string _pinName;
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
		
		// The workshop is looked up once at start; if it is missing, closing skips the crafting
		// dialog.
		_target = GameActionUtils.FindObjectByName("CountyFair_01");
	}

	IEnumerator PlayIdleAnimation()
	{
		yield return new WaitForSeconds(CharacterAnimation.GetClip("celebrate_01").length * _celebTimes - 0.3F);
		CharacterAnimation.CrossFade("idle_01");
	}

	/// <summary>
	/// Only slot 0 is used; with a null pin name nothing is shown and closing will not queue the
	/// crafting dialog.
	/// </summary>
	public void Setup(string pinName, System.Action callback = null)
	{
		_callback = callback;		
		ItemManager im = ItemManager.Instance;
		int i = 0;		
		if(pinName != null)
		{	
			_pinName = pinName;
			var item = im.GetItem(pinName);
			if(RewardIcons[i] != null)
			{
				var iconName = item.Icon;				
				var atlas = SVUIManager.Instance.GetAtlasForSpriteName(iconName);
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
				RewardLabels[i].text = ZLoc.T2("Dialogs", "LighthouseMerchant_Reward_Pin", "itemName", item.GetItemName());
			}
		}
	}
	
	/// <summary>
	/// The crafting dialog is queued only outside the merchant FTUE and when the target has a
	/// WorkshopCollect. Its setup runs when the queue shows it, and in treasure hunting mode that
	/// setup also pans the camera to the workshop. The callback runs either way, right after the
	/// queueing step.
	/// </summary>
	void OnDialogClosing()
	{
		if(_target != null && !LighthouseMerchantBehavior.IsFtueActive())
		{
			var wc = _target.GetComponent<WorkshopCollect>();
			
			if(wc != null && !string.IsNullOrEmpty(_pinName))
			{
				SVUIManager.Instance.QueueCustomDialog<CraftingDialog>((go, data) => {
					var cd = go.GetComponent<CraftingDialog>();
					
					if(cd != null)
					{
						cd.Setup(wc);
						cd.GotoItem(_pinName);
						
						if(SVGameStateManager.Instance.CurrentState() == TreasureHuntingMode.Instance)
						{
							var pos = _target.transform.position;
							var dist = SVRtsCameraController.GetNonNormalizedDistance(0.25F);
							GameActionUtils.PanCameraUninterrupted(pos, dist, null);
						}
					}
					
				}, null);
			}
		}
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

	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{		
		// close the dialog here instead of in the engine
		flags.BackButtonEnabled = false;
		flags.CloseDialogInEngine = false;
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
