using System;

/// <summary>
/// Marks a static method that registers expression functions with ProtoExpression.RegisterFunction.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class ProtoExpressionMethodTableSetup : Attribute
{
}
