/*
 * Exposes one co-op challenge row to the UI. Initialize takes the challenge and its row index,
 * then keeps both the challenge and its proto definition. Each property then derives a display
 * value from them: clamped progress, goal and current points, reward icon, start date, state and
 * seconds left. Most getters return a neutral default (0, an empty string, NOTSTARTED or false)
 * when initialization failed or the data is missing. The theme icon and name come from the parent
 * tab view model's event context, so they only resolve when the parent is a
 * CoopEventV2_ChallengeTabViewModel.
 */
using UnityEngine;
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;


[Unbindable]
public class CoopEventV2_ChallengeProgressViewModel : ViewModelBase
{
	/// <summary>
	/// UI-facing mirror of CoopChallenge.State, except that getChallengeState splits the finished
	/// case into WON or LOST.
	/// </summary>
	public enum ChallengeState
	{
		WON,
		LOST,
		INPROGRESS,
		NOTSTARTED
	}
	private ProtoCoopChallenge _protoCoopChallenge; 
	private CoopChallenge _challengeData;
	private int _index;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// Expects exactly [CoopChallenge, int]. With any other shape the fields stay null, so
		// every getter falls back to its default.
		if (models.Length != 2 || !(models[1] is int) || !(models[0] is CoopChallenge))
		{
			LogError("Wrong argument types");
			return;
		}
		_index = (int)models[1];
		_challengeData = models[0] as CoopChallenge;
		if (_challengeData != null)
		{
			_protoCoopChallenge = _challengeData.protoData;
		}
	}

	public float getChallengeProgress
	{
		get 
		{ 
			if (_protoCoopChallenge == null || _challengeData == null)
			{
				return 0f;
			}
			// Ratio of co-op score to goal, clamped to 0..1. For example, 750 of 1000 gives 0.75,
			// and 1200 of 1000 gives 1.
			return Mathf.Max(0, Mathf.Min(1, (float)_challengeData.CurrentCoopScore / (float)_challengeData.goalScore));
		}
	}

	
	public double getChallengeGoalPoints
	{
		get { 
			if (_protoCoopChallenge == null || _challengeData == null)
			{
				return 0;
			}
			return _challengeData.goalScore;
		}
	}

	
	public int getChallengeCurrentPoints
	{
		get { 
			if (_protoCoopChallenge == null || _challengeData == null)
			{
				return 0;
			}
			return _challengeData.CurrentCoopScore;
		}
	}

	public string getChallengeReward
	{
		get { 
			if (_protoCoopChallenge == null)
			{
				return string.Empty;
			}
			
			ProtoLootTable tableRef = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(_protoCoopChallenge.rewardsLootTableId);
			if (tableRef == null)
			{
				LogError("getChallengeReward: Could not find Loot table '" + _protoCoopChallenge.rewardsLootTableId + "' for Challenge " );
				return string.Empty;
			}
			
			return tableRef.icon;
		}
	}
	
	public string getStartDate
	{
		get
		{
			if (_protoCoopChallenge == null)
			{
				LogError("getStartDate: ProtoChallenge is null");
				return string.Empty;
			}
			// A start time that cannot be evaluated falls back to timestamp 0 before formatting.
			return SVTime.UnixTimestampAsMonthDayString(_protoCoopChallenge.startTime.EvaluateOrDefault(0));
		}
	}

	public ChallengeState getChallengeState
	{
		get {
			// A missing challenge reads as not started. Any state other than NotStarted and
			// InProgress is treated as finished and resolved through isCompleted().
			if (_challengeData == null || _challengeData.challengeState == CoopChallenge.State.NotStarted)
			{
				return ChallengeState.NOTSTARTED;
			}
			if (_challengeData.challengeState == CoopChallenge.State.InProgress)
			{
				return ChallengeState.INPROGRESS;
			}
			
			return _challengeData.isCompleted() ? ChallengeState.WON : ChallengeState.LOST;
		}
	}

	public bool didUserParticipate
	{
		get
		{
			if (_challengeData == null)
			{
				return false;
			}
			// Participation means a positive personal score; zero or negative counts as not
			// participating.
			if (_challengeData.CurrentPlayerScore <= 0)
			{
				return false;
			}
			return true;
		}
	}
	
	/// <summary>
	/// Re-read every second. It counts down to the end while in progress and to the start while not
	/// started. It is 0 in any finished state or once that time has passed.
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public long getSecondsLeft
	{
		get
		{
			if(_challengeData != null)
			{
				switch(_challengeData.challengeState)
				{
				case CoopChallenge.State.InProgress:
					return Math.Max(0, _challengeData.expTime - SVTime.CurrentUnix());
				case CoopChallenge.State.NotStarted:
					return Math.Max(0, _challengeData.startTime - SVTime.CurrentUnix());
				default:
					break;
				}
			}
			return 0;
		}
	}

	public int getRowIndex
	{
		get
		{
			return ++_index;
		}
	}

	/// <summary>
	/// Gets the theme icon.
	/// </summary>
	public string getThemeIcon
	{
		get
		{
			// The theme comes from the parent tab's event context, not from this challenge, so
			// every row of the tab shows the same current theme.
			CoopEventV2_ChallengeTabViewModel viewModel = _parent as CoopEventV2_ChallengeTabViewModel;
			if (viewModel != null)
			{
				CoopEventV2Manager.EventContext eventContext = viewModel.getEventContext as CoopEventV2Manager.EventContext;
				if(eventContext != null)
				{
					ProtoCoopChallengeTheme challengeTheme = eventContext.CurrentChallengeTheme;
					if(challengeTheme != null)
					{
						return challengeTheme.themeIcon;
					}
				}
			}
			return string.Empty;
		}
	}

	public string getCurrentThemeName
	{
		get
		{
			CoopEventV2_ChallengeTabViewModel viewModel = _parent as CoopEventV2_ChallengeTabViewModel;
				if (viewModel != null)
				{
					CoopEventV2Manager.EventContext eventContext = viewModel.getEventContext as CoopEventV2Manager.EventContext;
					if(eventContext != null)
					{
						ProtoCoopChallengeTheme challengeTheme = eventContext.CurrentChallengeTheme;
						if(challengeTheme != null)
						{
							// Looks up the localized theme name by the key themeId + "_name" in
							// the Item table, then wraps it with the friendly-name format from the
							// App table.
							ILocalizerToken rawThemeName = ZLoc.TK("Item", challengeTheme.themeId + "_name", string.Empty, int.MinValue);
							return ZLoc.T2("App", "ItemNameToFriendlyItemName", new object[] { "itemName", rawThemeName });
						}
					}
				}
			return string.Empty;
		}
	}
}
