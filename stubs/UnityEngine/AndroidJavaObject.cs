// Stands in for the Unity engine's AndroidJavaObject: the bridge to a Java object on an Android
// device. There is no Java side here, so every call does nothing and answers the default value.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public T Get<T>(string fieldName)
		{
			return default(T);
		}

		public T GetStatic<T>(string fieldName)
		{
			return default(T);
		}

		public IntPtr GetRawObject()
		{
			return IntPtr.Zero;
		}

		public void Dispose()
		{
		}
	}
}
