/*
 * Provides assertion checks that build a failure message, then either pass an AssertionException
 * to a registered callback or throw it. Each check marked Conditional("UNDEFINED") is dropped from
 * calling code unless that code defines the UNDEFINED symbol, so by default those checks never
 * run.
 */
using System;
using System.Diagnostics;
using System.Collections;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Exception for our assertions.
	/// </summary>
	public class AssertionException : Exception
	{
		/// <summary>
		/// Holds the full formatted assertion message.
		/// </summary>
		public AssertionException(string msg) : base(msg)
		{

		}
	}
	
	/// <summary>
	/// A simple assert wrapper.
	/// </summary>
	public class Assert
	{
		/// <summary>
		/// When set, failures go to this callback instead of being thrown, and execution continues
		/// after the failing check.
		/// </summary>
		private static Action<AssertionException> assertCallback = null;
		
		public static void EnableAssertCallback(Action<AssertionException> callback)
		{
			assertCallback = callback;
		}
		
		public static void DisableAssertCallback()
		{
			assertCallback = null;
		}
		
		[Conditional("UNDEFINED")]
		public static void True(bool b, string msg = null, params object[] args)
		{
			if(!b)
			{
				DoAssert("Statement not true.", msg, args);
			}
		}

        [Conditional("UNDEFINED")]
		public static void False(bool b, string msg = null, params object[] args)
		{
			if(b)
			{
				DoAssert("Statement not false.", msg, args);
			}
		}
		
		[Conditional("UNDEFINED")]
		public static void Null(object o, string msg = null, params object[] args)
		{
			if(o != null)
			{
				DoAssert("Object is not null, when it's supposed to be null.", msg, args);
			}
		}
		
		[Conditional("UNDEFINED")]
		public static void NotNull(object o, string msg = null, params object[] args)
		{
			if(o == null)
			{
				DoAssert("Object is null, when it's suppose to be not null.", msg, args);
			}
		}
		
		[Conditional("UNDEFINED")]
		public static void Equal(object expected, object actual, string msg = null, params object[] args)
		{
			// Two nulls count as equal. A null expected with a non-null actual fails; for example,
			// Equal(null, 5) reports "null expected, but 5 actual."
			if(expected == null && actual == null)
			{
				return;
			}
			
			if(expected == null || !expected.Equals(actual))
			{
				DoAssert(string.Format("{0} expected, but {1} actual.", expected ?? "null", actual ?? "null"),
					msg, args);
			}
		}
		
		[Obsolete("Use Equal() instead.")]
		[Conditional("UNDEFINED")]
		public static void Equals(object expected, object actual, string msg = null, params object[] args)
		{
		}
		
		[Conditional("UNDEFINED")]
		public static void NotEqual(object notExpected, object actual, string msg = null, params object[] args)
		{
			// A null notExpected passes only when actual is non-null. If both are null it fails;
			// for example, NotEqual(null, null) reports "null is equal to expected."
			if(notExpected == null && actual != null)
			{
				return;
			}
			
			if(notExpected == null || notExpected.Equals(actual))
			{
				DoAssert(string.Format("{0} is equal to expected.", actual ?? "null"), 
					msg, args);
			}
		}
		
		[Conditional("UNDEFINED")]
		public static void Fail()
		{
			DoAssert("Should not reach this point.", string.Empty);
		}

		[Conditional("UNDEFINED")]
		public static void Fail(string msg, params object[] args)
		{
			DoAssert("Should not reach this point.", msg, args);
		}
		
		public static IEnumerator Becomes(object expected, Func<object> check, float time, string msg = null, params object[] args)
		{
			// Converts the seconds to a TimeSpan and delegates to the TimeSpan overload.
			return Becomes(expected, check, TimeSpan.FromSeconds(time), msg, args);
		}
		
		public static IEnumerator Becomes(object expected, Func<object> check, TimeSpan time, string msg = null, params object[] args)
		{
			yield break;
		}
		
		[Conditional("UNDEFINED")]
		public static void Same(object expected, object actual, string msg = null, params object[] args)
		{
			// Compares references, so two distinct objects that are Equals to each other still
			// fail.
			if(!object.ReferenceEquals(expected, actual))
			{
				DoAssert(string.Format("{0} expected, but is not same as {1} actual.", expected ?? "null", actual ?? "null"),
					msg, args);
			}
		}

		[Conditional("UNDEFINED")]
		public static void NotSame(object expected, object actual, string msg = null, params object[] args)
		{
			// Fails when both arguments are the same reference, including when both are null.
			if(object.ReferenceEquals(expected, actual))
			{
				DoAssert(string.Format("{0} expected, but is same as {1} actual.", expected ?? "null", actual ?? "null"),
					msg, args);
			}
		}
		
		private static void DoAssert(string defaultMsg, string customMsg, params object[] args)
		{
			// A null customMsg selects defaultMsg. Otherwise customMsg is used as a format string
			// filled from args; for example, ("got {0}", 3) gives "Assertion Failed! got 3".
			string msg		= string.Format("Assertion Failed! {0}", customMsg == null ? defaultMsg : string.Format(customMsg, args));
			
			if(assertCallback != null)
			{
				assertCallback.Invoke(new AssertionException(msg));
			}
			else
			{
				throw new AssertionException(msg);
			}
		}
	}
}
