using Xunit;

/// <summary>
/// The rules the game data rests on: the expressions it holds (settings, costs, timers,
/// unlocks) and how they are evaluated.
/// </summary>
public class ExpressionTests
{
	[Fact]
	public void AnExpressionCallsItsFunctionsWithTheArgumentsInOrder()
	{
		// The function is registered on the type, not on one expression. Subtracting args[1] from
		// args[0] gives 10 - 4 = 6 only when the arguments arrive in written order. Reversed, they
		// would give -2, 6 > 5 would turn false, and 'no' would fail the assert.
		ProtoExpression.RegisterFunction("p04Minus", "a, b", (context, args) => (int)args[0] - (int)args[1]);
		// if(p04Minus(10, 4) > 5, 'yes', 'no')
		ProtoExpression expression = new ProtoExpression
		{
			rpnStream = new[] { "10", "4", "2", "p04Minus", "()", "5", ">", "'yes", "'no", "3", "if", "()" }
		};

		// The stream evaluates as follows: 10, 4 and count 2 call p04Minus, giving 6. Then 6 > 5
		// is true, and 'yes, 'no and count 3 call if. The leading quote marks a string literal.
		Assert.Equal("yes", expression.EvaluateOrDefault("none"));
	}

	[Fact]
	public void AnExpressionThatCannotBeEvaluatedGivesTheDefault()
	{
		ProtoExpression unknownFunction = new ProtoExpression { rpnStream = new[] { "0", "p04NoSuchFunction", "()" } };
		ProtoExpression missingOperand = new ProtoExpression { rpnStream = new[] { "1", "+" } };

		// p04NoSuchFunction is never registered, and "+" finds only one operand. Both must fall
		// back to 7 rather than throw.
		Assert.Equal(7, unknownFunction.EvaluateOrDefault(7));
		Assert.Equal(7, missingOperand.EvaluateOrDefault(7));
		// A null reference can give the default, instead of throwing NullReferenceException, only
		// because EvaluateOrDefault is an extension method.
		Assert.True(((ProtoExpression)null).EvaluateOrDefault(true));
	}

	[Fact]
	public void WholeNumbersStayWholeAndAFloatMakesTheResultAFloat()
	{
		// The expected values are compared as boxed objects, so each assert also pins the type.
		// 7/2 must give int 3, a "2.0" operand must give float 3.5, and 1500000000*2, past
		// int.MaxValue, must give a long.
		Assert.Equal(3, new ProtoExpression { rpnStream = new[] { "7", "2", "/" } }.RPNEvaluate());
		Assert.Equal(3.5f, new ProtoExpression { rpnStream = new[] { "7", "2.0", "/" } }.RPNEvaluate());
		Assert.Equal(3000000000L, new ProtoExpression { rpnStream = new[] { "1500000000", "2", "*" } }.RPNEvaluate());
	}

	[Fact]
	public void AnEntrysExpressionSeesTheEntrysFields()
	{
		ProtoRewardReel reel = new ProtoRewardReel { spinCostAmount = 4 };
		ProtoExpression expression = new ProtoExpression { rpnStream = new[] { "spinCostAmount", "3", ">" } };

		// spinCostAmount resolves through the context to the reel's field, so 4 > 3. With false as
		// the default, an unresolved name would fail the test.
		Assert.True(expression.EvaluateOrDefault(false, new ProtoExpressionAutoEvalContext(reel)));
	}
}
