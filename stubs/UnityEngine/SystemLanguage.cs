// Stands in for the Unity engine's SystemLanguage: the language the device is set to (this
// stand-in's device is set to English).
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English,
		Unknown
	}
}
