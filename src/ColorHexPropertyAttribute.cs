/*
 * Marker attribute with no members; it only derives from Unity's PropertyAttribute.
 */
using UnityEngine;

public class ColorHexPropertyAttribute : PropertyAttribute
{
}
