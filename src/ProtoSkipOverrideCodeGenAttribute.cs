/*
 * Class marker attribute with no data of its own.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class ProtoSkipOverrideCodeGenAttribute : Attribute
{
    public ProtoSkipOverrideCodeGenAttribute()
    {
    }
}
