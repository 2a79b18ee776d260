/// <summary>
/// Limited-time market settings, held as two proto expressions.
/// </summary>
public interface IProtoMarketLimitedTime
{
	ProtoExpression limitedTimeExpression
	{
		get;
		set;
	}
	
	ProtoExpression limitedTimeDuration
	{
		get;
		set;
	}
}
