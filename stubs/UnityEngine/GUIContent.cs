// Stands in for the Unity engine's GUIContent: what an immediate-mode GUI element shows.
namespace UnityEngine
{
	public class GUIContent
	{
	}
}
