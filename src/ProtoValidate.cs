using System;

/// <summary>
/// Base attribute for validating the value of a field.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
public abstract class ProtoValidate : Attribute
{
    /// <summary>
    /// Returns true when the value passes. Several validators may be stacked on one field.
    /// </summary>
    public abstract bool Eval(System.Object o);
}

[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
public class ProtoValidateNonNegativeInt32 : ProtoValidate
{
    public ProtoValidateNonNegativeInt32() :
        base()
    {
    }

    public override bool Eval(System.Object o)
    {
        // Throws unless the value is a boxed int.
        return (int)o >= 0;
    }
}
