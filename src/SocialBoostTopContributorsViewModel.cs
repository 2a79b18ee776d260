using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A view model for a dialog that displays the top 50 people who have clicked
/// the most during the participation period.
/// </summary>
public class SocialBoostTopContributorsViewModel : ViewModelBase
{
	/// <summary>
	/// The display list of contributers.  Not easy to straight shot display
	/// so we need a collection that we'll enhance along the way.
	/// </summary>
	private List<SocialBoostTopContributorModel> _contributors = new List<SocialBoostTopContributorModel>();

	/// <summary>
	/// Track the end time so we can count down until it refreshes.
	/// </summary>
	private long _endTimestamp;

	/// <summary>
	/// Initialize and return known data in the models list
	/// </summary>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// call base so children can do init too
		base.Initialize(parent, models);

		// init our list with the latest numbers
		RefreshContributors();

		// watch for updates on the refresh
		SocialBoostManager.OnTopContributorsTurnover += RefreshContributors;

		// Counted once per initialization, not on each refresh.
		StatManager.Instance.TrackCount( "hud_clicks",
										 "social",
										 "boost_ui",
										 "top_contributors",
										 "view",
										 1);
	}


	/// <summary>
	/// OnDestroy callback - Clean up our own event connections.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// clear our connection
		SocialBoostManager.OnTopContributorsTurnover -= RefreshContributors;
	}


	/// <summary>
	/// Refresh - Called when we get a new copy of the contributors to display.
	/// Since some people may not be contributing they aren't in the count list.
	/// We get the members from the Alliance and
	/// move the counts into the model below.  We then sort the model and update
	/// the view.
	/// </summary>
	public void RefreshContributors()
	{
		// clear out the old list
		_contributors.Clear();

		// track the time until we refresh the list again
		_endTimestamp = SocialBoostManager.ParticipationPeriodEndTime;

		// grab the new data
		Dictionary<string, int> counts = SocialBoostManager.Instance.ParticipationCounts;

		// grab the current list of users
		if (AllianceManager.CurrentAlliance == null)
		{
			// Without an alliance the list stays empty but "Contributors" is not notified, so
			// views keep what they last displayed.
			return;
		}
		List<AllianceMemberInfo> members = AllianceManager.CurrentAlliance.Members;

		// create our model list (even if we don't have counts for them)
		foreach (var member in members)
		{
			SocialBoostTopContributorModel cont = new SocialBoostTopContributorModel(member.Id);

			// grab each member's count, defaulting to 0 when missing.
			// NOTE: the counts can only contain users from the alliance, so we're
			// not at risk of missing data
			cont.Count = counts.GetOrDefault(member.Id, 0);
			_contributors.Add(cont);
		}

		// sort our list by count and if counts are the same level as well
		_contributors.Sort((SocialBoostTopContributorModel a, SocialBoostTopContributorModel b) =>
		{
			// Descending by count; a larger count gives a negative result and sorts first.
			int countDiff = b.Count - a.Count;

			// if it equal, check for same level?
			if (countDiff == 0)
			{
				// Among equal counts, level-locked players sort after unlocked ones, matching
				// LevelLocked in the cell.
				bool aLevelLocked = ((a.Friend != null) ? (a.Friend.Level < SocialBoostManager.Instance.Data.levelLock) : true);
				bool bLevelLocked = ((b.Friend != null) ? (b.Friend.Level < SocialBoostManager.Instance.Data.levelLock) : true);
				if (aLevelLocked == bLevelLocked)
				{
					return 0;
				}
				else if (aLevelLocked)
				{
					return 1;
				}
				else if (bLevelLocked)
				{
					return -1;
				}
			}

			return countDiff;
		});

		// notify the list is refreshed
		NotifyPropertyChanged("Contributors");
	}


	// Contributor list
	public List<SocialBoostTopContributorModel> Contributors { get { return _contributors; } }

	/// <summary>
	/// The number of seconds until the top contributors list rotates back to 0 and
	/// we all try and get to the top again
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public int SecondsUntilRefresh { get { return (int)SVTime.SecondsUntil(_endTimestamp); } }
}
