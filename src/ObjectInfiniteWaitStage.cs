/*
 * A stage that never completes itself and ignores taps, returning false.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;

public class ObjectInfiniteWaitStage:ObjectStage
{	
	protected override string saveName
	{
		get{return "InfiniteIdle";}
	}
	
	protected override void OnActivated()
	{
	}
	
	public override bool OnTap()
	{
		return false;
	}
}
