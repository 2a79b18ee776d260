using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A reward drop (doober): it pops out where it was made, rests for PauseTime seconds, then flies
/// to its target (the HUD counter or the storage that takes its resource, else the fallback) over
/// CollectionTime seconds and grants its amount to the player's currency inventory on arrival
/// (unless granted when made, or not to be granted), with its description; the HUD counter it reaches
/// then shows the inventory's new total. It takes its custom size
/// when that is enabled. The drop, collection and arrival are announced.
/// </summary>
public class SVDoober : MonoBehaviour
{
	public delegate void DooberHandler(string resourceType);
	public delegate void DooberTweenHandler(float delayTime);

	public static event DooberHandler DooberCollected;
	public static event DooberHandler DooberDropped;
	public static event DooberHandler DooberToHUDTweenComplete;
	public static event DooberHandler DooberToSiloTweenComplete;
	public static event DooberTweenHandler DooberTweenStarted;

	public string ResourceType;
	public int Amount;
	public int DisplayAmount;
	public int Index;
	public bool grantImmediately;
	public bool AllowMaxOverflow;
	public bool IsBoosted;
	public bool ShowFlyoffText = true;
	public bool disableGrant;
	public float PauseTime = 1f;
	public float CollectionTime = 0.6f;
	public float DisperseRadius = 0.15f;
	public bool DisperseOnMap = true;
	public Color TextColor = Color.white;
	public float customSize = 1f;
	public bool EnableDooberSize = true;
	public string description;
	public bool DestinationIsHud;
	public GameObject DooberTargetFallback;

	bool _playing;
	bool _granted;

	public static void RaiseDooberCollected(string resourceType)
	{
		if (DooberCollected != null)
		{
			DooberCollected(resourceType);
		}
	}

	public static void RaiseDooberDropped(string resourceType)
	{
		if (DooberDropped != null)
		{
			DooberDropped(resourceType);
		}
	}

	public static void RaiseDooberToHUDTweenComplete(string resourceType)
	{
		if (DooberToHUDTweenComplete != null)
		{
			DooberToHUDTweenComplete(resourceType);
		}
	}

	static void RaiseDooberToSiloTweenComplete(string resourceType)
	{
		if (DooberToSiloTweenComplete != null)
		{
			DooberToSiloTweenComplete(resourceType);
		}
	}

	void Start()
	{
		if (grantImmediately)
		{
			Grant();
		}
		Play();
	}

	/// <summary>
	/// Starts the drop and the flight (once).
	/// </summary>
	public void Play()
	{
		if (_playing)
		{
			return;
		}
		_playing = true;
		if (DisplayAmount == 0)
		{
			DisplayAmount = Amount;
		}
		StartCoroutine(Run());
	}

	IEnumerator Run()
	{
		if (EnableDooberSize)
		{
			transform.localScale = Vector3.one * customSize;
		}
		if (DisperseOnMap)
		{
			Vector2 spread = UnityEngine.Random.insideUnitCircle * DisperseRadius;
			transform.position += new Vector3(spread.x, spread.y, 0f);
		}
		RaiseDooberDropped(ResourceType);
		yield return new WaitForSeconds(PauseTime);

		GameObject target = FindTarget();
		bool toHud = DestinationIsHud || (SVUIManager.Instance != null && SVUIManager.Instance.CurrentHud != null
			&& SVUIManager.Instance.CurrentHud.GetHudDisplayForResourceName(ResourceType) != null);
		if (DooberTweenStarted != null)
		{
			DooberTweenStarted(CollectionTime);
		}
		if (target != null)
		{
			Vector3 start = transform.position;
			float elapsed = 0f;
			while (elapsed < CollectionTime && target != null)
			{
				elapsed += Time.deltaTime;
				float t = Mathf.Clamp01(elapsed / Mathf.Max(0.01f, CollectionTime));
				Vector3 end = target.transform.position;
				transform.position = Vector3.Lerp(start, new Vector3(end.x, end.y, start.z), t * t);
				yield return null;
			}
		}

		Grant();
		RaiseDooberCollected(ResourceType);
		if (toHud)
		{
			SVHudResourceDisplay display = SVUIManager.Instance != null && SVUIManager.Instance.CurrentHud != null ? SVUIManager.Instance.CurrentHud.GetHudDisplayForResourceName(ResourceType) : null;
			if (display != null && InventoryHelper.Currency != null)
			{
				display.SetDisplayAmount(ResourceType, InventoryHelper.Currency.GetCount(ResourceType), Amount);
			}
			RaiseDooberToHUDTweenComplete(ResourceType);
		}
		else
		{
			RaiseDooberToSiloTweenComplete(ResourceType);
		}
		Destroy(gameObject);
	}

	GameObject FindTarget()
	{
		GameObject target = SVDooberTarget.GetDooberTargetForItem(ResourceType);
		if (target == null && SVUIManager.Instance != null && SVUIManager.Instance.CurrentHud != null)
		{
			SVHudResourceDisplay display = SVUIManager.Instance.CurrentHud.GetHudDisplayForResourceName(ResourceType);
			target = display != null ? display.gameObject : null;
		}
		return target ?? DooberTargetFallback;
	}

	void Grant()
	{
		if (_granted || disableGrant || string.IsNullOrEmpty(ResourceType) || Amount == 0)
		{
			_granted = true;
			return;
		}
		_granted = true;
		SVInventory currency = InventoryHelper.Currency;
		if (currency != null)
		{
			currency.Add(ResourceType, Amount, "doober", AllowMaxOverflow, description);
		}
	}
}
