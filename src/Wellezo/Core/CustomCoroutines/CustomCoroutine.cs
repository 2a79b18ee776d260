using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wellezo.Core.CustomCoroutines
{
	/// <summary>
	/// A coroutine wrapper that can be run wherever an IEnumerator coroutine runs. A nested
	/// IEnumerator that the wrapped coroutine yields is run as a child to its end before the
	/// wrapped coroutine goes on (children and parents form the <see cref="CoroutineStack"/>);
	/// every other value it yields is passed on as Current. An exception thrown inside goes to the
	/// first TryCatch handler whose type matches it, which ends the coroutine quietly; without a
	/// matching handler it is passed on to the caller of MoveNext. A coroutine that runs longer
	/// than its Timeout (game seconds, 0 for none) ends with a
	/// <see cref="CoroutineTimeoutException"/>. Finally and OnFinished callbacks run once when it
	/// ends, however it ends.
	/// </summary>
	public class CustomCoroutine : IEnumerator
	{
		private readonly List<KeyValuePair<Type, Action<Exception, CoroutineStack>>> catchHandlers =
			new List<KeyValuePair<Type, Action<Exception, CoroutineStack>>>();
		private readonly List<Action> finallyCallbacks = new List<Action>();
		private readonly List<Action<Exception>> finishedCallbacks = new List<Action<Exception>>();
		private bool started;
		private bool finished;
		private float startTime;

		private CustomCoroutine(IEnumerator wrapped)
		{
			this.WrappedEnum = wrapped;
		}

		/// <summary>
		/// The coroutine as a CustomCoroutine: itself if it already is one, else a new wrapper.
		/// </summary>
		public static CustomCoroutine Wrap(IEnumerator coroutine)
		{
			return coroutine as CustomCoroutine ?? new CustomCoroutine(coroutine);
		}

		/// <summary>
		/// The coroutine this wraps.
		/// </summary>
		public IEnumerator WrappedEnum { get; private set; }

		/// <summary>
		/// The coroutine running this one as a child; null at the top.
		/// </summary>
		public CustomCoroutine Parent { get; private set; }

		/// <summary>
		/// The nested coroutine this one is running now; null if none.
		/// </summary>
		public CustomCoroutine Child { get; private set; }

		/// <summary>
		/// Game seconds the coroutine may run; 0 or less for no limit.
		/// </summary>
		public float Timeout { get; set; }

		public object Current { get; private set; }

		public CustomCoroutine TryCatch<E>(Action<E> catchCallback) where E : Exception
		{
			return TryCatch<E>((e, stack) => catchCallback(e));
		}

		public CustomCoroutine TryCatch<E>(Action<E, CoroutineStack> catchCallback) where E : Exception
		{
			catchHandlers.Add(new KeyValuePair<Type, Action<Exception, CoroutineStack>>(typeof(E), (e, stack) => catchCallback((E)e, stack)));
			return this;
		}

		public CustomCoroutine Finally(Action callback)
		{
			finallyCallbacks.Add(callback);
			return this;
		}

		/// <summary>
		/// The callback gets the exception that ended the coroutine, null if it ran to its end or
		/// a handler caught the exception.
		/// </summary>
		public CustomCoroutine OnFinished(Action<Exception> callback)
		{
			finishedCallbacks.Add(callback);
			return this;
		}

		public bool MoveNext()
		{
			if (finished)
			{
				return false;
			}

			if (!started)
			{
				started = true;
				startTime = Time.time;
			}

			try
			{
				if (Timeout > 0f && Time.time - startTime > Timeout)
				{
					throw new CoroutineTimeoutException(this);
				}

				while (true)
				{
					if (Child != null)
					{
						if (Child.MoveNext())
						{
							Current = Child.Current;
							return true;
						}
						Child.Parent = null;
						Child = null;
					}

					if (!WrappedEnum.MoveNext())
					{
						Finish(null);
						return false;
					}

					var nested = WrappedEnum.Current as IEnumerator;
					if (nested == null)
					{
						Current = WrappedEnum.Current;
						return true;
					}

					Child = Wrap(nested);
					Child.Parent = this;
				}
			}
			catch (Exception e)
			{
				foreach (var handler in catchHandlers)
				{
					if (handler.Key.IsInstanceOfType(e))
					{
						var stack = new CoroutineStack(this);
						Child = null;
						try
						{
							handler.Value(e, stack);
						}
						finally
						{
							Finish(null);
						}
						return false;
					}
				}

				Child = null;
				Finish(e);
				throw;
			}
		}

		public void Reset()
		{
			throw new NotSupportedException("A CustomCoroutine cannot be reset.");
		}

		public override string ToString()
		{
			return "CustomCoroutine(" + WrappedEnum.GetType().FullName + ")";
		}

		private void Finish(Exception e)
		{
			if (finished)
			{
				return;
			}
			finished = true;
			Current = null;
			foreach (var callback in finallyCallbacks)
			{
				callback();
			}
			foreach (var callback in finishedCallbacks)
			{
				callback(e);
			}
		}
	}
}
