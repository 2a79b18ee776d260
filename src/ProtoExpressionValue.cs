/// <summary>
/// What EvaluateOrDefault() with no default gives: the expression, evaluated when it is read as
/// the int, float or bool the caller takes; a missing or failed result reads as 0 or false.
/// </summary>
public struct ProtoExpressionValue
{
	private readonly ProtoExpression _expression;

	public ProtoExpressionValue(ProtoExpression expression)
	{
		_expression = expression;
	}

	public static implicit operator int(ProtoExpressionValue value)
	{
		return value._expression.EvaluateOrDefault(0);
	}

	public static implicit operator float(ProtoExpressionValue value)
	{
		return value._expression.EvaluateOrDefault(0f);
	}

	public static implicit operator bool(ProtoExpressionValue value)
	{
		return value._expression.EvaluateOrDefault(false);
	}
}
