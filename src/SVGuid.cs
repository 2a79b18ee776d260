using UnityEngine;

/// <summary>
/// Marks a world entity placed by the entities manager; nested entities carry their own mark
/// under their root's.
/// </summary>
public class SVGuid : MonoBehaviour
{
}
