using System;

/// <summary>
/// Marks a view model whose observed properties are watched for changes (ViewModelBase reads the
/// Observe attribute of each property).
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class ObserveChangesAttribute : Attribute
{
}
