/*
 * Pairs string ids with animation curves on a prefab, which the leaderboard looks up by id.
 */
using UnityEngine;
using System;

public class FauxLeaderboardMemberCurve : MonoBehaviour
{
	public CurveMapping[] _curves;

	[Serializable]
	public struct CurveMapping
	{
		/// <summary>
		/// Must be unique, because building the leaderboard's lookup dictionary throws on
		/// duplicates.
		/// </summary>
		public string _id;
		public AnimationCurve _curveData;
	}
}
