/*
 * View model for the daily-drip message-of-the-day dialog. Start closes at once if there is no
 * RUXManager, else logs a view stat, fills the day numbers and initializes. The getters read
 * RUXManager state for each day's reward grid, the reward state and the timers, while Update
 * closes the dialog when the drip time runs out. OnCollectRewardClick confirms the collect, sprays
 * doobers from each reward cell's icon, logs stats and re-raises the properties that depend on
 * collection state.
 */
using UnityEngine;
using System.Collections.Generic;

public class RUXMOTDViewModel : ViewModelBase, IMotdData
{
	const int REWARD_SLOTS_PER_DAY = 3;

	public ProtoMotd _MotdData;

	private MotdMainDialog _motdMainDialog;
	public MotdMainDialog MotdMainDialog
	{
		get
		{
			return _motdMainDialog;
		}
		set
		{
			_motdMainDialog = value;
		}
	}

	public ProtoMotd MotdData
	{
		get
		{
			return _MotdData;
		}
		set
		{
			_MotdData = value;
		}
	}

	private int[] dayNumbers;

	private void Start()
	{
		if(RUXManager.Instance == null)
		{
			// Closing returns early, so the code below only runs when RUXManager.Instance exists.
			OnCloseClick();
			return;
		}

		StatManager.Instance.TrackCount("oops_dialog", 
		                                "daily_drip_" + RUXManager.Instance.CurrentDailyDripFlow, 
		                                "day_" + RUXManager.Instance.CurrentRUXDay, 
		                                ((int)SVGameManager.TimeSinceLastPlayed.TotalDays).ToString(), 
		                                "view", 
		                                1);

		// Holds 1-based display numbers, e.g. NumDailyDrips 5 gives {1,2,3,4,5}.
		dayNumbers = new int[RUXManager.Instance.NumDailyDrips];
		for (int i = 0; i < dayNumbers.Length; i++)
		{
			dayNumbers[i] = i + 1;
		}

		// Initialize runs only after dayNumbers is filled, so getDayNum is set when it is bound.
		Initialize(null, null);
	}

	private void Update()
	{
		// With no manager the time left reads 0, so this branch also closes the dialog.
		if (getDailyDripTimeLeft <= 0)
		{
			if (IsReadyToCollect) 
			{
				// A reward still ready when the time runs out is collected for the player before
				// the close.
				OnCollectRewardClick ();
			}

			OnCloseClick();
		}
	}

	private string[] getRewardSetupForDay(int day)
	{
		List<string> dayGrid = new List<string>(0);
		if (RUXManager.Instance && day >= 0 && day < RUXManager.Instance.NumDailyDrips) 
		{
			ProtoLootTable dailyDripLootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable> (RUXManager.Instance.GetDailyDripLootTableId(day));
			if (dailyDripLootTable != null) 
			{
				Dictionary<string, int> doobers = LootTableManager.Instance.PeekDoobers (dailyDripLootTable.id, null);
				// Example: day 2 with five peeked entries gives {"2","2","2"}, capped at three
				// slots; an invalid day or missing table gives an empty array.
				int rewardCount = Mathf.Min (REWARD_SLOTS_PER_DAY, doobers.Count);
				for (int i = 0; i < rewardCount; i++)
				{
					dayGrid.Add (day.ToString());
				}
			}
		}
		return dayGrid.ToArray ();
	}

	/// <summary>
	/// The five day getters pass zero-based days 0 to 4 to the grid builder.
	/// </summary>
	public string[] getDay1GridSetup
	{
		get
		{ 
			return getRewardSetupForDay(0);
		}
	}

	public string[] getDay2GridSetup
	{
		get
		{
			return getRewardSetupForDay(1);
		}
	}
		
	public string[] getDay3GridSetup
	{
		get
		{
			return getRewardSetupForDay(2);
		}
	}

	public string[] getDay4GridSetup
	{
		get
		{
			return getRewardSetupForDay(3);
		}
	}

	public string[] getDay5GridSetup
	{
		get	
		{ 
			return getRewardSetupForDay(4);
		}
	}

	public int[] getDayNum
	{
		get
		{ 
			return dayNumbers; 
		}
	}

	public bool IsReadyToCollect
	{
		get 
		{
			return RUXManager.Instance != null && RUXManager.Instance.CanCollectDailyDrip;
		}
	}

	public bool ShowNextRewardLabel
	{
		get 
		{
			// Shown only when nothing is ready, drips remain uncollected, and the next drip comes
			// before the drip period ends.
			return RUXManager.Instance != null && 
				!RUXManager.Instance.CanCollectDailyDrip &&
					RUXManager.Instance.NumRewardsCollected < RUXManager.Instance.NumDailyDrips &&
						getTimeUntilNextDrip < getDailyDripTimeLeft;
		}
	}

	public string getRewardState
	{
		get 
		{
			var state = "inactive";
			if (RUXManager.Instance) 
			{
				if(IsReadyToCollect)
				{
					// "A" means a reward is ready and "C" means none is; the count is capped at
					// NumDailyDrips, e.g. 7 collected of 5 while ready gives "A5".
					state = "A" + Mathf.Min(RUXManager.Instance.NumRewardsCollected, RUXManager.Instance.NumDailyDrips);
				}else
				{
					state = "C" + Mathf.Min(RUXManager.Instance.NumRewardsCollected, RUXManager.Instance.NumDailyDrips);
				}
			}

			return state;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public int getDailyDripTimeLeft
	{
		get
		{ 
			var timeLeft = 0;
			if(RUXManager.Instance != null)
			{
				timeLeft = RUXManager.Instance.TimeUntilDailyDripEnds;
			}
			return timeLeft; 
		}
	}

	[Observe(ObserveFrequency.Second)]
	public int getTimeUntilNextDrip
	{
		get 
		{
			var timeLeft = 0;
			if(RUXManager.Instance != null)
			{
				timeLeft = RUXManager.Instance.TimeUntilNextDailyDrip;
			}
			return timeLeft; 
		}
	}

	public int numRewardsCollected()
	{
		if (RUXManager.Instance != null) 
		{
			return RUXManager.Instance.NumRewardsCollected;
		}
		// -1 marks that there is no manager, as opposed to 0 collected.
		return -1;
	}

	public void OnCloseClick()
	{
		if (RUXManager.Instance != null)
		{
			StatManager.Instance.TrackCount("motd", 
			                                "daily_drip_" + RUXManager.Instance.CurrentDailyDripFlow, 
			                                "day_" + RUXManager.Instance.CurrentRUXDay, 
			                                "close", 
			                                1);
		}

		// A dialog on this object is closed directly; otherwise MotdMainDialog is closed if set,
		// and if neither exists nothing closes.
		SVDialog dialog = GetComponent<SVDialog>();
		if(dialog == null)
		{
			if(MotdMainDialog != null)
			{
				SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject, false);
			}
		}
		else
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);
		}
	}

	public void OnCollectRewardClick()
	{
		// This guard also makes the auto-collect in Update a no-op once the reward is taken.
		if (!IsReadyToCollect) 
		{
			return;	
		}

		string softCostCurrencyName = GameProtoDatabase.GetSoftCostCurrencyName ();
		string hardCostCurrencyName = GameProtoDatabase.GetHardCostCurrencyName ();
		if(RUXManager.Instance)
		{
			var doobersForDay = RUXManager.Instance.ConfirmDailyDripRewardCollect();
			int index = 1;
			foreach(KeyValuePair<string, int> reward in doobersForDay) 
			{
				Vector3 sprayAnchor = Vector3.one;
				// The path uses NumRewardsCollected read after the confirm and a 1-based index
				// written after a literal 0, so the first reward on collect count 2 looks under
				// Day2 for DailyDripRewardCell_01.
				string doobAnchor = string.Format("ScalerDummy/Content/Day{0}/ActiveGroup/RewardGroup/RewardGrid/DailyDripRewardCell_0{1}/Item/IconAnchor", RUXManager.Instance.NumRewardsCollected, index);
				Transform iconAnchor = transform.FindChild(doobAnchor);
				if (iconAnchor != null)
				{
					// If the cell is not found, the spray starts from Vector3.one instead.
					sprayAnchor = iconAnchor.position;
				}
				// The collect above granted the loot: the doobers only show it.
				SVUIManager.Instance.SprayUIDoobersForResource (reward.Key, reward.Value, reward.Value, sprayAnchor, 0, false, 0, default(Color), false, true);

				StatManager.Instance.TrackCount("oops_dialog", 
				                                "daily_drip_" + RUXManager.Instance.CurrentDailyDripFlow, 
				                                "day_" + RUXManager.Instance.CurrentRUXDay, 
				                                SVGameManager.TimeSinceLastPlayed.TotalDays.ToString(), 
				                                "tap", 
				                                reward.Key,
				                                reward.Value);

				// Only the soft and hard currencies also get an economy inflow record, tagged as
				// collected count of total drips.
				if(reward.Key.Equals(softCostCurrencyName) || reward.Key.Equals(hardCostCurrencyName))
				{
					StatManager.Instance.TrackEconomy(reward.Value, 
					                                  reward.Key, 
					                                  "inflow", 
					                                  "daily_drip_" + RUXManager.Instance.CurrentDailyDripFlow, 
					                                  RUXManager.Instance.NumRewardsCollected + "_of_" + RUXManager.Instance.NumDailyDrips, 
					                                  reward.Key, 
					                                  null);
				}
				index++;
			}
		}

		// These three getters depend on collection state, so bindings are told to read them again
		// after the collect.
		NotifyPropertyChanged("IsReadyToCollect");
		NotifyPropertyChanged("getRewardState");
		NotifyPropertyChanged("ShowNextRewardLabel");
	}
}
