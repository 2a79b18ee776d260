using System;
using System.Globalization;

/// <summary>
/// Null-safe evaluation of expressions read from the game data.
/// </summary>
public static class ProtoExpressionExtensions
{
	/// <summary>
	/// True for a missing expression or one with no tokens.
	/// </summary>
	public static bool IsNullOrEmpty(this ProtoExpression expression)
	{
		return expression == null || expression.rpnStream == null || expression.rpnStream.Length == 0;
	}

	/// <summary>
	/// The expression with 0 or false as its default, read as the int, float or bool the caller
	/// assigns it to.
	/// </summary>
	public static ProtoExpressionValue EvaluateOrDefault(this ProtoExpression expression)
	{
		return new ProtoExpressionValue(expression);
	}

	/// <summary>
	/// Evaluates the expression and converts the result to T. A missing or empty expression, a
	/// null result, a failed evaluation or a result that does not convert gives defaultValue.
	/// </summary>
	public static T EvaluateOrDefault<T>(this ProtoExpression expression, T defaultValue, ProtoExpressionEvalContext context = null)
	{
		if (expression.IsNullOrEmpty())
		{
			return defaultValue;
		}

		object result;
		try
		{
			result = expression.RPNEvaluate(context);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarning("ProtoExpression [" + string.Join(" ", expression.rpnStream) + "] failed: " + e.Message);
			return defaultValue;
		}

		if (result == null)
		{
			return defaultValue;
		}
		if (result is T)
		{
			return (T)result;
		}
		try
		{
			return (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}
}
