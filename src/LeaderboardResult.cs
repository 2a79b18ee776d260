/// <summary>
/// Holds one leaderboard's stored outcome (rank, score, times, period); Score keeps its default of
/// -1 until set from stored data, and IsValid treats -1 as not yet known.
/// </summary>
public class LeaderboardResult
{
	public int Rank = -1;
	public int Score = -1;
	public int BucketUserCount;
	public long RolloverTime;
	public long StartTime;
	public long ClaimTime;
	public int Period;

	public override string ToString()
	{
		return "Rank: " + Rank + " Score: " + Score + " BucketUserCount: " + BucketUserCount + " RolloverTime: " + RolloverTime + " ClaimTime: " + ClaimTime + " StartTime: " + StartTime + " Period: " + Period;
	}

	public bool IsValid()
	{
		return Score != -1;
	}
}
