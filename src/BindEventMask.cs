using UnityEngine;

/// <summary>
/// This is an attribute for setting the default binding flag on any new binding monobehaviors.
/// </summary>
public class BindEventMask : PropertyAttribute
{
}
