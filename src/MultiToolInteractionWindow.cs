using UnityEngine;

/// <summary>
/// The window that offers several tools at once, one ToolInteractionWindow per tool among its
/// children. Dialogs opened over it hide it and show it again when they close.
/// </summary>
public class MultiToolInteractionWindow : MonoBehaviour
{
}
