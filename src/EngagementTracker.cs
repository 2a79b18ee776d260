using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How engaged the player is, as daily averages over the last days: coins, experience and
/// premium currency gained (counted from the inventory changes), and the mill, crop, craft,
/// parts and weekly challenge figures.
/// </summary>
public class EngagementTracker : MonoBehaviour
{
	/// <summary>
	/// How many days the averages cover.
	/// </summary>
	public const int DaysAveraged = 7;

	private const long SecondsPerDay = 86400;

	public static EngagementTracker Instance { get; private set; }

	/// <summary>
	/// A per-day total averaged over the last days: CurrentAverage includes today, PreviousAverage
	/// covers the days before today.
	/// </summary>
	public class RollingAverage
	{
		private readonly Dictionary<long, double> _totals = new Dictionary<long, double>();

		public void Add(double amount)
		{
			long day = SVTime.CurrentUnix() / SecondsPerDay;
			double total;
			_totals.TryGetValue(day, out total);
			_totals[day] = total + amount;
			_totals.Remove(day - DaysAveraged - 1);
		}

		private double Average(long lastDay)
		{
			double sum = 0;
			for (long day = lastDay - DaysAveraged + 1; day <= lastDay; day++)
			{
				double total;
				if (_totals.TryGetValue(day, out total))
				{
					sum += total;
				}
			}
			return sum / DaysAveraged;
		}

		public double CurrentAverage
		{
			get { return Average(SVTime.CurrentUnix() / SecondsPerDay); }
		}

		public double PreviousAverage
		{
			get { return Average(SVTime.CurrentUnix() / SecondsPerDay - 1); }
		}
	}

	public readonly RollingAverage MillActionsPerDay = new RollingAverage();
	public readonly RollingAverage CropActionsPerDay = new RollingAverage();
	public readonly RollingAverage CraftActionsPerDay = new RollingAverage();
	public readonly RollingAverage CoinGainedPerDay = new RollingAverage();
	public readonly RollingAverage XpGainedPerDay = new RollingAverage();
	public readonly RollingAverage GemGainedPerDay = new RollingAverage();
	public readonly RollingAverage ClearingPartsGainedPerDay = new RollingAverage();
	public readonly RollingAverage SiloPartsGainedPerDay = new RollingAverage();
	public readonly RollingAverage BoathousePartsGainedPerDay = new RollingAverage();
	public readonly RollingAverage WeeklyChallengeRollingAverage = new RollingAverage();

	public RollingAverage CoinGainedRollingAverage
	{
		get { return CoinGainedPerDay; }
	}

	public RollingAverage XpGainedRollingAverage
	{
		get { return XpGainedPerDay; }
	}

	public RollingAverage CraftActionsRollingAverage
	{
		get { return CraftActionsPerDay; }
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnEnable()
	{
		TormeVexNotifications.ResourceChanged += OnResourceChanged;
	}

	private void OnDisable()
	{
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (delta <= 0 || SVGameManager.VisitMode)
		{
			return;
		}
		if (itemName == GameProtoDatabase.GetSoftCostCurrencyName())
		{
			CoinGainedPerDay.Add(delta);
		}
		else if (itemName == GameProtoDatabase.GetHardCostCurrencyName())
		{
			GemGainedPerDay.Add(delta);
		}
		else if (itemName == "xp")
		{
			XpGainedPerDay.Add(delta);
		}
	}
}
