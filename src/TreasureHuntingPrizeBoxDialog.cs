/*
 * Treasure-hunting variant of PrizeBoxDialog. Setup stores the prizes and net type, loads a fixed
 * prize-box prefab, lets TreasureHuntingPrizeBoxHelper keep only the children for the search tool,
 * and instantiates it under PrizeBoxAnchor. The reveal starts the box tweens and the base reveal,
 * then HideChest fades the box and scales it away after a delay; closing tracks the collected
 * prizes before invoking callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreasureHuntingPrizeBoxDialog : PrizeBoxDialog
{
	public StateObjectPair[] ToolPrefabRelations;

	public System.Action callback;

	private string _netType;

	public override void Setup(int amount, string icon, string searchTool, List<KeyValuePair<string, int>> allPrizes)
	{
		// An empty prize list returns before any field is set, leaving the dialog unconfigured.
		if (allPrizes.Count == 0)
		{
			return;
		}
		_amount = amount;
		_icon = icon;
		_prefab = "UI-Prefabs-F2M/LighthouseFeature/TreasureHunting_PrizeBox";
		_allPrizes = allPrizes;
		_netType = searchTool;
		if (ButtonClose != null)
		{
			ButtonClose.SetActive(value: false);
		}
		if (LabelAmount != null)
		{
			LabelAmount.gameObject.SetActive(value: false);
		}
		if (PrizeBoxAnchor != null && !string.IsNullOrEmpty(_prefab))
		{
			UIHelper.RemoveAllChildren(PrizeBoxAnchor);
			GameObject gameObject = SVAssetManager.Load<GameObject>(_prefab);
			if (gameObject != null)
			{
				TreasureHuntingPrizeBoxHelper component = gameObject.GetComponent<TreasureHuntingPrizeBoxHelper>();
				if (component != null)
				{
					// Filtering is applied to the loaded prefab before it is instantiated, so the
					// copy starts with only the matching tool children active.
					component.FilterPrefabs(searchTool);
				}
			}
			_prizeBox = NGUITools.AddChild(PrizeBoxAnchor, gameObject);
		}
		LabelTapToOpen.SetActive(value: true);
		LabelCollectRewards.SetActive(value: false);
		UIHelper.DestroyPlaceholders(base.gameObject);
	}

	public override void OnStartReveal()
	{
		if (!isRevealing)
		{
			TweenRotation[] rotations = _prizeBox.GetComponentsInChildren<TweenRotation>();
			for (int i = 0; i < rotations.Length; i++)
			{
				// Rotations run only on active objects, so filtered-out tools stay still.
				rotations[i].enabled = rotations[i].gameObject.activeSelf;
			}
			base.OnStartReveal();
			// The delay grows with the prize count, e.g. 3 prizes give 0.2 × 3 + 0.683 = 1.283
			// seconds.
			float duration = 0.2f * _allPrizes.Count + 0.683f;
			StartCoroutine(HideChest(duration));
		}
	}

	private IEnumerator HideChest(float duration)
	{
		TweenColor[] fades = _prizeBox.GetComponentsInChildren<TweenColor>();
		for (int j = 0; j < fades.Length; j++)
		{
			fades[j].enabled = true;
		}
		yield return new WaitForSeconds(duration);
		TweenScale[] hides = _prizeBox.GetComponentsInChildren<TweenScale>();
		for (int k = 0; k < hides.Length; k++)
		{
			hides[k].enabled = true;
		}
		ParticleSystem[] particles = _prizeBox.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Stop();
		}
	}

	protected override void OnDialogClosing()
	{
		string softCurrency = (string)PelneVexDatabase.GetSetting("SoftCostCurrency");
		string prizeKeys = string.Empty;
		string prizeValues = string.Empty;
		foreach (KeyValuePair<string, int> prize in _allPrizes)
		{
			// Builds semicolon-terminated lists, e.g. prizes (a, 5) and (b, 2) give "a;b;" and
			// "5;2;"; soft-currency prizes are also tracked as economy inflow.
			prizeKeys = prizeKeys + prize.Key + ";";
			prizeValues = prizeValues + prize.Value + ";";
			if (prize.Key == softCurrency)
			{
				StatManager.Instance.TrackEconomy(prize.Value, softCurrency, "inflow", "treasure_hunting", _netType);
			}
		}
		StatManager.Instance.TrackCount("game_actions", "treasure_hunting", "collected", _netType, prizeKeys, prizeValues, 1);
		base.OnDialogClosing();
		// Runs after the tracking and the base closing.
		callback?.Invoke();
	}
}
