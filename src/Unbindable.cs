using System;

/// <summary>
/// Dynamic binder will not bind MonoBehaviour properties with this attribute.
/// </summary>
public class Unbindable : Attribute
{
}
