using System;
using System.Collections.Generic;
using System.Text;

namespace Wellezo.Core.JsonUtil
{
	/// <summary>
	/// Writes JSON text piece by piece. A fragment need not be a whole JSON value: a fragment of
	/// "key":value members can be written into an object opened in another fragment
	/// (<see cref="Write"/>), and already serialized text can be taken in as it is
	/// (<see cref="WriteSerialized"/>). Commas between members and elements are placed here.
	/// </summary>
	public class JsonFragment
	{
		private readonly StringBuilder builder = new StringBuilder();

		/// <summary>
		/// Whether the current level (top level, object or array) already has an element, so the
		/// next one needs a comma. One entry per open level, the top level included.
		/// </summary>
		private readonly Stack<bool> hasElement = new Stack<bool>();

		/// <summary>
		/// True right after a key, when the value follows without a comma.
		/// </summary>
		private bool afterKey;

		public JsonFragment()
		{
			hasElement.Push(false);
		}

		/// <summary>
		/// Opens an object: "{".
		/// </summary>
		public void ObjectBegin()
		{
			BeginElement();
			builder.Append('{');
			hasElement.Push(false);
		}

		/// <summary>
		/// Closes the innermost object: "}".
		/// </summary>
		public void ObjectEnd()
		{
			EndLevel();
			builder.Append('}');
		}

		/// <summary>
		/// Opens an array: "[".
		/// </summary>
		public void ArrayBegin()
		{
			BeginElement();
			builder.Append('[');
			hasElement.Push(false);
		}

		/// <summary>
		/// Closes the innermost array: "]".
		/// </summary>
		public void ArrayEnd()
		{
			EndLevel();
			builder.Append(']');
		}

		/// <summary>
		/// Writes a member's key, "key":; the next value written is that member's value.
		/// </summary>
		public void ObjectKey(string key)
		{
			BeginElement();
			builder.Append(Json.Serialize(key)).Append(':');
			afterKey = true;
		}

		/// <summary>
		/// Writes a value (string, number, bool, null, dictionary or list) as JSON.
		/// </summary>
		public void Value(object value)
		{
			BeginElement();
			builder.Append(Json.Serialize(value));
		}

		/// <summary>
		/// Writes a whole member, "key":value, the value as <see cref="Value"/> writes it.
		/// </summary>
		public void Put(string key, object value)
		{
			ObjectKey(key);
			Value(value);
		}

		/// <summary>
		/// Writes the contents of another fragment at this point, as one more element of the
		/// current level.
		/// </summary>
		public void Write(JsonFragment fragment)
		{
			WriteSerialized(fragment.ToString());
		}

		/// <summary>
		/// Writes already serialized JSON text at this point, as one more element of the current
		/// level. Empty text writes nothing.
		/// </summary>
		public void WriteSerialized(string serialized)
		{
			if (string.IsNullOrEmpty(serialized))
			{
				return;
			}
			BeginElement();
			builder.Append(serialized);
		}

		/// <summary>
		/// The JSON text written so far.
		/// </summary>
		public override string ToString()
		{
			return builder.ToString();
		}

		/// <summary>
		/// Two fragments are equal when their text is.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as JsonFragment;
			return other != null && other.ToString() == ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		private void BeginElement()
		{
			if (afterKey)
			{
				afterKey = false;
				return;
			}
			if (hasElement.Peek())
			{
				builder.Append(',');
			}
			else
			{
				hasElement.Pop();
				hasElement.Push(true);
			}
		}

		private void EndLevel()
		{
			if (hasElement.Count <= 1)
			{
				throw new InvalidOperationException("No open object or array to close.");
			}
			hasElement.Pop();
			afterKey = false;
		}
	}
}
