// Stands in for the Unity engine's AndroidJavaClass: the bridge to a Java class on an Android
// device. There is no Java side here; the calls answer defaults (see AndroidJavaObject).
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
