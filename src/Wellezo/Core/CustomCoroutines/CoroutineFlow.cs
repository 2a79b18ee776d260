/*
 * Extension methods turn a plain IEnumerator into a CustomCoroutine through CustomCoroutine.Wrap,
 * then set a timeout or attach catch, finally or completion callbacks, and return the wrapper so
 * calls can chain. CoroutineStack captures a coroutine's parent and child chain for diagnostics.
 * CoroutineTimeoutException carries the coroutine that ran out of time.
 */
using Wellezo.Core.CustomCoroutines;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Wellezo.Core.Tasks;

namespace Wellezo.Core.CustomCoroutines {
	public static class CoroutineExtensions {
		public static CustomCoroutine TryCatch<E>(this IEnumerator coroutine, Action<E> catchCallback) where E : Exception{
			return CustomCoroutine.Wrap(coroutine).TryCatch(catchCallback);
		}

		/// <summary>
		/// Combines SetTimeout with a catch typed to CoroutineTimeoutException, so other exception
		/// types never reach this callback.
		/// </summary>
		public static CustomCoroutine OnTimeout(this IEnumerator coroutine, float time, Action<CoroutineTimeoutException> callback) {
			return coroutine.SetTimeout(time).TryCatch(callback);
		}

		public static CustomCoroutine TryCatch<E>(this IEnumerator coroutine, Action<E, CoroutineStack> catchCallback) where E : Exception{
			return CustomCoroutine.Wrap(coroutine).TryCatch(catchCallback);
		}
		public static CustomCoroutine Finally(this IEnumerator coroutine, Action callback) {
			return CustomCoroutine.Wrap(coroutine).Finally(callback);
		}

		public static CustomCoroutine OnFinished(this IEnumerator coroutine, Action<Exception> callback) {
			return CustomCoroutine.Wrap(coroutine).OnFinished(callback);
		}

		public static CustomCoroutine SetTimeout(this IEnumerator coroutine, float time)  {
			CustomCoroutine coroutineInstance = CustomCoroutine.Wrap(coroutine);
			coroutineInstance.Timeout = time;
			return coroutineInstance;
		}

		/// <summary>
		/// The returned task completes with true when the callback fires; the antecedent is never
		/// inspected, so its fault or result is not carried over.
		/// </summary>
		public static Task IgnoreExceptions(this Task task) {
			var src = new TaskCompletionSource<bool>();
			task.Callback(antecedent => { src.SetResult(true); });
			return src.Task;
		}
	}


	public class CoroutineStack {
		CustomCoroutine coroutine;

		public CoroutineStack(CustomCoroutine coroutine) {
			this.coroutine = coroutine;

			Frames = new List<CustomCoroutine>();
			// First walks Child links down to the deepest coroutine, then Parent links back up, so
			// Frames runs from the innermost frame outward. For a chain A to B to C built from a
			// parentless A, Frames is C, B, A.
			var curCoroutine = coroutine.Child;
			var lastCoroutine = coroutine;
			while(curCoroutine != null) {
				lastCoroutine = curCoroutine;
				curCoroutine = curCoroutine.Child;
			}

			curCoroutine = lastCoroutine;
			while(curCoroutine != null) {
				Frames.Add(curCoroutine);
				curCoroutine = curCoroutine.Parent;
			}
		}

		public List<CustomCoroutine> Frames { get; private set; }

        public override string ToString() {
            var builder = new System.Text.StringBuilder();
            builder.AppendLine("Coroutine stack trace:");
            foreach(CustomCoroutine c in Frames) {
            	// The coroutine this stack was built from is marked with a leading " **" before
            	// its tab.
            	if(c == coroutine) {
                	builder.Append(" **");
                }
            	builder.Append('\t').Append(c.ToString());
                builder.Append('\n');
            }
            return builder.ToString();
        }
    }

	public class CoroutineTimeoutException : System.Exception {
		public CoroutineTimeoutException(CustomCoroutine enumerator) : base("Coroutine has timed out: " + enumerator.WrappedEnum.GetType().FullName) {
			this.TimedOutCoroutine = enumerator;
		}
		public CustomCoroutine TimedOutCoroutine { get; private set; }
	}
}
