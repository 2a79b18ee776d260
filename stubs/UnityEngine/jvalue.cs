// Stands in for the Unity engine's jvalue: one argument of a raw Java call (see AndroidJNI).
namespace UnityEngine
{
	public struct jvalue
	{
	}
}
