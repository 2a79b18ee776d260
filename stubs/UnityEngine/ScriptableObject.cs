// Stands in for the Unity engine: a data object that is not attached to a game object.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineLoop.RegisterLoose(so);
			Messages.Call(so, "Awake", null, false);
			Messages.Call(so, "OnEnable", null, false);
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
