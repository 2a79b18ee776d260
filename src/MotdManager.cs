using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the messages of the day that may show now (the cards), and keeps their cooldowns.
/// </summary>
public class MotdManager : MonoBehaviour
{
	/// <summary>
	/// Cards are shown whatever their experiment says (a test setting).
	/// </summary>
	public static bool IgnoreExperiments { get; set; }

	/// <summary>
	/// Purchase cards are shown whatever the store catalog holds (a test setting).
	/// </summary>
	public static bool IgnoreMECOCatalog { get; set; }

	public static MotdManager Instance { get; private set; }

	/// <summary>
	/// The time the cooldowns count in, in seconds.
	/// </summary>
	public static long Now
	{
		get { return SVTime.CurrentUnix(); }
	}

	private List<ProtoMotd> _activeCards = new List<ProtoMotd>();

	/// <summary>
	/// The cards picked last.
	/// </summary>
	public List<ProtoMotd> ActiveCards
	{
		get { return _activeCards; }
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		PickCards();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Every message whose requirements (cooldown, level, experiment, custom) hold now.
	/// </summary>
	public void PickCards()
	{
		_activeCards.Clear();
		Dictionary<string, ProtoMotd> motds = PelneVexDatabase.GetDataByType<ProtoMotd>();
		if (motds == null)
		{
			return;
		}
		foreach (ProtoMotd motd in motds.Values)
		{
			if (motd.CheckRequirements())
			{
				_activeCards.Add(motd);
			}
		}
	}

	public bool IsCardActive(string motdId)
	{
		return _activeCards.Exists(card => card.id == motdId);
	}

	/// <summary>
	/// The card waits its cooldown before it may show again, and leaves the picked cards.
	/// </summary>
	public void BeginManualCooldown(ProtoMotd card)
	{
		if (card == null)
		{
			return;
		}
		card.runtimeCooldownExpiration = Now + card.cooldownSeconds;
		_activeCards.Remove(card);
	}
}
