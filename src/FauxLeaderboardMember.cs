using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;


/// <summary>
/// Rival whose score follows a shared progress curve scaled by its own target score.
/// </summary>
public class FauxLeaderboardMember : BaseLeaderboardMember
{
	private const int NUM_SAMPLES_FOR_LOCAL_MAXIMA = 20;

	private ProtoFauxLeaderboardMember _protoData;

	private int _targetScore;

	private AnimationCurve _curveData;
	
	private const string MEMBER_DATA_TARGETSCORE = "ts";
	
	
	public FauxLeaderboardMember() : base()
	{ }

	public FauxLeaderboardMember(ProtoFauxLeaderboardMember newProtoData, AnimationCurve curveData, int targetScore) : base(newProtoData.id)
	{
		Setup(newProtoData, curveData, targetScore);
	}

	public FauxLeaderboardMember(BaseLeaderboardMember member)
		: base(member)
	{ }

	public ProtoFauxLeaderboardMember ProtoData
	{
		get { return _protoData; }
	}

	public void Setup(ProtoFauxLeaderboardMember newProtoData, AnimationCurve curveData, int targetScore)
	{
		_protoData = newProtoData;
		PlayerId = newProtoData.id;
		_curveData = curveData;
		_targetScore = targetScore;
	}

	//for simple second-pass assignment
	public void Setup(AnimationCurve curveData)
	{
		_curveData = curveData;
	}

	public override string GetDisplayName()
	{
		return _protoData != null ? ZLoc.T2("Item", _protoData.nameLocKey) : null;
	}

	public override string GetPlayerImage()
	{
		return _protoData != null ? _protoData.portraitName : null;
	}

	/// <summary>
	/// Time is a 0..1 fraction of the period. At exactly 1 this returns the target score, whatever
	/// the curve's end value.
	/// </summary>
	public int GetScoreAtTime(float time)
	{
		time = Mathf.Clamp01(time);

		if (time == 1)
		{
			return _targetScore;
		}

		float progress = _curveData.Evaluate(time);

		return GetScoreFromProgress(progress);
	}

	private int GetScoreFromProgress(float progress)
	{
		progress = Mathf.Clamp01(progress);
		// Rounds up, so any positive progress gives at least 1. For example, progress 0.501 with
		// target 1000 gives 501.
		return Mathf.CeilToInt(progress * _targetScore);
	}

	//returns the highest score this member will have in a time range
	public int GetLocalMaxForRange(float minTime, float maxTime)
	{
		//sample NUM next intervals and grab the highest result
		float sampleInterval = (maxTime - minTime) / NUM_SAMPLES_FOR_LOCAL_MAXIMA;

		float maxSeen = 0;
		float timeToSample = minTime;

		for (int i = 0; i <= NUM_SAMPLES_FOR_LOCAL_MAXIMA; i += 1)
		{
			float candidateMax = _curveData.Evaluate(timeToSample);
			if (candidateMax > maxSeen)
			{
				maxSeen = candidateMax;
			}
			timeToSample += sampleInterval;
		}

		return GetScoreFromProgress(maxSeen);
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary toReturn = base.GetBlobDataToSave();

		toReturn.Add(MEMBER_DATA_TARGETSCORE, _targetScore);

		return toReturn;
	}

	public override void RestoreFromBlobData(Dictionary<string, object> ht)
	{
		base.RestoreFromBlobData(ht);
		// A save without a target score restores as -1.
		_targetScore = ht.GetOrDefault(MEMBER_DATA_TARGETSCORE, -1);	
		
		_protoData = PelneVexDatabase.GetDataByTypeAndId<ProtoFauxLeaderboardMember>(PlayerId);
	}

	///This comparator sorts faux members by their target score and everybody else by their current score
	public static int CompareByFinalScore(BaseLeaderboardMember a, BaseLeaderboardMember b)
	{
		if (null == a)
		{
			return 1;
		}
		if (null == b)
		{
			return -1;
		}

		//use the target score on faux boards instead of their current Score
		int scoreA = a.Score;
		FauxLeaderboardMember fauxA = a as FauxLeaderboardMember;
		if (fauxA != null)
		{
			scoreA = fauxA._targetScore;
		}

		int scoreB = b.Score;
		FauxLeaderboardMember fauxB = b as FauxLeaderboardMember;
		if (fauxB != null)
		{
			scoreB = fauxB._targetScore;
		}

		// Scores are subtracted, not compared, so a difference beyond the int range would overflow
		// and flip the order.
		int scoreDiff = scoreB - scoreA;
		if (scoreDiff == 0)
		{
			bool aIsPlayer = (a as PlayerLeaderboardMember) != null;
			bool bIsPlayer = (b as PlayerLeaderboardMember) != null;

			//if the scores are equal, scores are to be considered equal for everybody BUT the player - who will win any snap decision.
			if (aIsPlayer == bIsPlayer)
			{
				return 0;
			}
			else
			{
				if (aIsPlayer == true) //a>b
				{
					return -1;
				}
				else //b>a
				{
					return 1;
				}
			}
		}
		else
		{
			return scoreDiff;
		}
	}
}
