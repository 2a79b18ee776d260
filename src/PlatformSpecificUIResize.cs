using UnityEngine;

/// <summary>
/// On a tool window: the part of the window whose size is set per platform.
/// </summary>
public class PlatformSpecificUIResize : MonoBehaviour
{
}
