// Stands in for the NGUI interface kit's EventDelegate: a callback that a widget's event list
// (UIButton.onClick, UITweener.onFinished, UIInput.onChange...) runs.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback held either as a delegate or as a target component and the name of one of its
/// methods, found by reflection when it runs: without parameters, or with the delegate's parameters
/// as its arguments.
/// </summary>
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>
	/// Removed from its list after it has run once.
	/// </summary>
	public bool oneShot;

	/// <summary>
	/// An argument of the method: a value set with the delegate (as NGUI's inspector sets a method's
	/// arguments), else the object, or the value of its field or property of that name.
	/// </summary>
	[System.Serializable]
	public class Parameter
	{
		public Object obj;
		public string field;
		public object value;
	}

	[SerializeField] private MonoBehaviour mTarget;
	[SerializeField] private string mMethodName;
	[SerializeField] private Parameter[] mParameters;
	private Callback mCallback;

	/// <summary>
	/// A delegate for the callback; a method of a script also keeps its target and name, so that
	/// copies of the script's object call the copy.
	/// </summary>
	public EventDelegate()
	{
	}

	public EventDelegate(Callback call)
	{
		mCallback = call;
		MonoBehaviour target = call != null ? call.Target as MonoBehaviour : null;
		if (target != null)
		{
			mTarget = target;
			mMethodName = call.Method.Name;
		}
	}

	public EventDelegate(Callback call, bool oneShot) : this(call)
	{
		this.oneShot = oneShot;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>
	/// Has a delegate, or a living target and a method name.
	/// </summary>
	public bool isValid
	{
		get
		{
			if (mCallback != null)
			{
				return true;
			}
			return mTarget != null && !string.IsNullOrEmpty(mMethodName);
		}
	}

	private Callback Resolve()
	{
		if (mCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
		{
			MethodInfo method = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (method != null)
			{
				mCallback = (Callback)System.Delegate.CreateDelegate(typeof(Callback), mTarget, method);
			}
		}
		return mCallback;
	}

	/// <summary>
	/// Runs the callback; false when there is none to run.
	/// </summary>
	public bool Execute()
	{
		if (mMethodName != null && mTarget == null)
		{
			// the target was destroyed
			return false;
		}
		if (mCallback == null && mParameters != null && mParameters.Length > 0)
		{
			return ExecuteWithParameters();
		}
		Callback call = Resolve();
		if (call == null)
		{
			return false;
		}
		call();
		return true;
	}

	/// <summary>
	/// Calls the target's method that takes as many arguments as the delegate has parameters; an
	/// object given where a component is wanted stands for that component of its game object.
	/// </summary>
	private bool ExecuteWithParameters()
	{
		foreach (MethodInfo method in mTarget.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			ParameterInfo[] wanted = method.GetParameters();
			if (method.Name != mMethodName || wanted.Length != mParameters.Length)
			{
				continue;
			}
			object[] args = new object[wanted.Length];
			for (int i = 0; i < wanted.Length; i++)
			{
				Parameter parameter = mParameters[i];
				object value = parameter.value ?? parameter.obj;
				if (parameter.value == null && parameter.obj != null && !string.IsNullOrEmpty(parameter.field))
				{
					FieldInfo f = parameter.obj.GetType().GetField(parameter.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					value = f != null ? f.GetValue(parameter.obj) : parameter.obj.GetType().GetProperty(parameter.field).GetValue(parameter.obj);
				}
				GameObject go = value is Component ? ((Component)value).gameObject : value as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(wanted[i].ParameterType) && !wanted[i].ParameterType.IsInstanceOfType(value))
				{
					value = go.GetComponent(wanted[i].ParameterType);
				}
				args[i] = value;
			}
			method.Invoke(mTarget, args);
			return true;
		}
		return false;
	}

	private bool Holds(Callback call)
	{
		return mCallback != null && mCallback == call;
	}

	/// <summary>
	/// Runs every delegate of the list in order; one-shot delegates leave the list after running.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		// a callback may change the list: run what it held when the run began
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null || !list.Contains(del))
			{
				continue;
			}
			if (del.oneShot)
			{
				list.Remove(del);
			}
			del.Execute();
		}
		list.RemoveAll(d => d == null);
	}

	/// <summary>
	/// True when the list holds at least one delegate that can run.
	/// </summary>
	public static bool IsValid(List<EventDelegate> list)
	{
		if (list != null)
		{
			foreach (EventDelegate del in list)
			{
				if (del != null && del.isValid)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	/// <summary>
	/// Adds the callback unless the list already holds it; returns the list's delegate for it.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null)
		{
			return null;
		}
		foreach (EventDelegate del in list)
		{
			if (del != null && del.Holds(callback))
			{
				return del;
			}
		}
		EventDelegate added = new EventDelegate(callback, oneShot);
		list.Add(added);
		return added;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null && ev != null && !list.Contains(ev))
		{
			list.Add(ev);
		}
	}

	/// <summary>
	/// Makes the callback the only delegate of the list.
	/// </summary>
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		if (list != null)
		{
			list.Clear();
			list.Add(new EventDelegate(callback));
		}
	}

	/// <summary>
	/// Takes the callback out of the list; true when it was there.
	/// </summary>
	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != null && list[i].Holds(callback))
				{
					list.RemoveAt(i);
					return true;
				}
			}
		}
		return false;
	}
}
