// Stands in for the Unity engine: a data object that is not attached to a game object.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
