/*
 * Class attribute recording a numeric tag and the type a class derives from.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class ProtoDerivedFromData : Attribute
{
    public int tag;
    public Type baseType;

    public ProtoDerivedFromData(int t, Type derivedFrom)
    {
        tag = t;
        baseType = derivedFrom;
    }
}
