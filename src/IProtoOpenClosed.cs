/// <summary>
/// Proto with an expression for whether it is open.
/// </summary>
public interface IProtoOpenClosed
{
	ProtoExpression openExpression
	{
		get;
		set;
	}
}
