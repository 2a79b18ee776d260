using System;
using System.Collections.Generic;
using System.Globalization;
using ProtoBuf;

/// <summary>
/// An expression from the game data, kept as a stream of tokens in reverse Polish notation and
/// evaluated on a stack. Tokens: a leading apostrophe marks a string literal ("'abc"); numbers
/// ("12", "0.5"); "true" and "false"; the operators + - * / % &lt; &lt;= &gt; &gt;= == != &amp;&amp; || and
/// the unary !; a call is its arguments, their count, the function name and "()" (so
/// "'a 1 getX ()" is getX("a")). Any other token is a variable of the evaluation context, or, when
/// there is none of that name, a name pushed as a string (a function name before "()").
/// </summary>
[ProtoContract]
public class ProtoExpression
{
	[ProtoMember(1, IsRequired = false)]
	public string[] rpnStream { get; set; }

	private static readonly Dictionary<string, ProtoExpressionFunction> _functions = new Dictionary<string, ProtoExpressionFunction>();
	private static readonly Dictionary<string, string> _functionArgs = new Dictionary<string, string>();

	static ProtoExpression()
	{
		RegisterFunction("if", "condition, ifTrue, ifFalse", If);
	}

	/// <summary>
	/// Makes a function callable from expressions by name; a later registration of the same name
	/// replaces the earlier one. args describes the arguments (for the data editor).
	/// </summary>
	public static void RegisterFunction(string name, string args, ProtoExpressionFunction function)
	{
		_functions[name] = function;
		_functionArgs[name] = args;
	}

	/// <summary>
	/// Throws when a function got another number of arguments than the names it expects.
	/// </summary>
	public static void CheckArgCount(string functionName, object[] args, params string[] argNames)
	{
		int expected = argNames == null ? 0 : argNames.Length;
		int actual = args == null ? 0 : args.Length;
		if (actual != expected)
		{
			throw new ArgumentException(string.Format("{0}({1}) takes {2} argument(s), got {3}", functionName,
				argNames == null ? "" : string.Join(", ", argNames), expected, actual));
		}
	}

	/// <summary>
	/// Evaluates the token stream and returns what is left on the stack: null for an empty
	/// stream. Throws on an unknown function, a malformed stream or operands of the wrong kind.
	/// </summary>
	public object RPNEvaluate(ProtoExpressionEvalContext context = null)
	{
		if (rpnStream == null || rpnStream.Length == 0)
		{
			return null;
		}
		if (context == null)
		{
			context = new ProtoExpressionEvalContext();
		}

		Stack<object> stack = new Stack<object>();
		foreach (string token in rpnStream)
		{
			if (token == null)
			{
				throw new FormatException("null token");
			}
			if (token.Length > 0 && token[0] == '\'')
			{
				stack.Push(token.Substring(1));
				continue;
			}

			switch (token)
			{
				case "()":
					{
						string name = Pop(stack) as string;
						int count = Convert.ToInt32(Pop(stack), CultureInfo.InvariantCulture);
						object[] args = new object[count];
						for (int i = count - 1; i >= 0; i--)
						{
							args[i] = Pop(stack);
						}
						ProtoExpressionFunction function;
						if (name == null || !_functions.TryGetValue(name, out function))
						{
							throw new InvalidOperationException("unknown function " + name);
						}
						stack.Push(function(context, args));
					}
					break;
				case "!":
					stack.Push(!ToBool(Pop(stack)));
					break;
				case "+":
				case "-":
				case "*":
				case "/":
				case "%":
				case "<":
				case "<=":
				case ">":
				case ">=":
				case "==":
				case "!=":
				case "&&":
				case "||":
					{
						object right = Pop(stack);
						object left = Pop(stack);
						stack.Push(Apply(token, left, right));
					}
					break;
				case "true":
					stack.Push(true);
					break;
				case "false":
					stack.Push(false);
					break;
				default:
					stack.Push(Operand(token, context));
					break;
			}
		}

		if (stack.Count != 1)
		{
			throw new FormatException("the expression leaves " + stack.Count + " values");
		}
		return stack.Pop();
	}

	private static object Pop(Stack<object> stack)
	{
		if (stack.Count == 0)
		{
			throw new FormatException("too few operands");
		}
		return stack.Pop();
	}

	/// <summary>
	/// A number token becomes an int when it fits, else a long, else a float.
	/// </summary>
	private static object Operand(string token, ProtoExpressionEvalContext context)
	{
		int i;
		if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
		{
			return i;
		}
		long l;
		if (long.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
		{
			return l;
		}
		float f;
		if (char.IsDigit(token[0]) && float.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
		{
			return f;
		}
		object value;
		if (context.TryGetVariable(token, out value))
		{
			return value;
		}
		return token;
	}

	private static bool IsIntegral(object o)
	{
		return o is int || o is long || o is short || o is byte || o is uint || o is sbyte || o is ushort;
	}

	private static bool IsNumber(object o)
	{
		return IsIntegral(o) || o is float || o is double || o is decimal;
	}

	private static bool ToBool(object o)
	{
		if (o is bool)
		{
			return (bool)o;
		}
		if (IsNumber(o))
		{
			return Convert.ToDouble(o, CultureInfo.InvariantCulture) != 0;
		}
		if (o is string)
		{
			return bool.Parse((string)o);
		}
		throw new InvalidCastException("not a truth value: " + o);
	}

	/// <summary>
	/// Whole numbers stay whole (an int when the result fits), anything with a float in it is a
	/// float. + joins strings when either side is one; == and != compare strings and truth values
	/// as well as numbers.
	/// </summary>
	private static object Apply(string op, object left, object right)
	{
		switch (op)
		{
			case "&&":
				return ToBool(left) && ToBool(right);
			case "||":
				return ToBool(left) || ToBool(right);
			case "==":
			case "!=":
				{
					bool equal;
					if (IsNumber(left) && IsNumber(right))
					{
						equal = Convert.ToDouble(left, CultureInfo.InvariantCulture) == Convert.ToDouble(right, CultureInfo.InvariantCulture);
					}
					else if (left is bool || right is bool)
					{
						equal = ToBool(left) == ToBool(right);
					}
					else
					{
						equal = object.Equals(left, right);
					}
					return op == "==" ? equal : !equal;
				}
		}

		if (op == "+" && (left is string || right is string))
		{
			return Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);
		}
		if (!IsNumber(left) || !IsNumber(right))
		{
			throw new InvalidCastException(string.Format("{0} needs numbers, got {1} and {2}", op, left, right));
		}

		if (IsIntegral(left) && IsIntegral(right))
		{
			long a = Convert.ToInt64(left, CultureInfo.InvariantCulture);
			long b = Convert.ToInt64(right, CultureInfo.InvariantCulture);
			switch (op)
			{
				case "+": return Whole(a + b);
				case "-": return Whole(a - b);
				case "*": return Whole(a * b);
				case "/": return Whole(a / b);
				case "%": return Whole(a % b);
				case "<": return a < b;
				case "<=": return a <= b;
				case ">": return a > b;
				case ">=": return a >= b;
			}
		}
		else
		{
			double a = Convert.ToDouble(left, CultureInfo.InvariantCulture);
			double b = Convert.ToDouble(right, CultureInfo.InvariantCulture);
			switch (op)
			{
				case "+": return (float)(a + b);
				case "-": return (float)(a - b);
				case "*": return (float)(a * b);
				case "/": return (float)(a / b);
				case "%": return (float)(a % b);
				case "<": return a < b;
				case "<=": return a <= b;
				case ">": return a > b;
				case ">=": return a >= b;
			}
		}
		throw new InvalidOperationException("unknown operator " + op);
	}

	private static object Whole(long value)
	{
		if (value >= int.MinValue && value <= int.MaxValue)
		{
			return (int)value;
		}
		return value;
	}

	private static object If(ProtoExpressionEvalContext evalContext, object[] args)
	{
		CheckArgCount("if", args, "condition", "ifTrue", "ifFalse");
		return ToBool(args[0]) ? args[1] : args[2];
	}
}
