/*
 * Builds, for each MethodInfo, a compiled lambda that takes a target and an argument array, and
 * keeps it in a dictionary keyed by the method. Later calls then do a locked lookup and a direct
 * delegate call.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

/// <summary>
/// Calls a method found by reflection through a delegate compiled once per method, instead of
/// through reflection on every call (view models read their properties each frame this way).
/// </summary>
public static class DelegateSupport
{
	private static readonly Dictionary<MethodInfo, Func<object, object[], object>> _invokers = new Dictionary<MethodInfo, Func<object, object[], object>>();

	public static object FastInvoke(this MethodInfo method, object target, params object[] args)
	{
		// A null args becomes an empty array. The array must still hold one element per parameter,
		// each convertible to its parameter's type.
		return GetInvoker(method)(target, args ?? new object[0]);
	}

	private static Func<object, object[], object> GetInvoker(MethodInfo method)
	{
		Func<object, object[], object> invoker;
		lock (_invokers)
		{
			if (_invokers.TryGetValue(method, out invoker))
			{
				return invoker;
			}
		}

		ParameterExpression targetParam = Expression.Parameter(typeof(object), "target");
		ParameterExpression argsParam = Expression.Parameter(typeof(object[]), "args");
		ParameterInfo[] parameters = method.GetParameters();
		Expression[] callArgs = new Expression[parameters.Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			callArgs[i] = Expression.Convert(Expression.ArrayIndex(argsParam, Expression.Constant(i)), parameters[i].ParameterType);
		}
		// Static methods ignore target; instance methods cast it to the declaring type.
		Expression instance = method.IsStatic ? null : Expression.Convert(targetParam, method.DeclaringType);
		Expression call = Expression.Call(instance, method, callArgs);
		// Void methods return null; other results are boxed to object.
		Expression body = method.ReturnType == typeof(void)
			? (Expression)Expression.Block(call, Expression.Constant(null, typeof(object)))
			: Expression.Convert(call, typeof(object));
		invoker = Expression.Lambda<Func<object, object[], object>>(body, targetParam, argsParam).Compile();

		lock (_invokers)
		{
			_invokers[method] = invoker;
		}
		return invoker;
	}
}
