using System;

/// <summary>
/// Names the spreadsheet column that a field is mapped from.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SpreadsheetColumnName : Attribute
{
    /// <summary>
    /// The column name this field is read from.
    /// </summary>
    public string Name;
}
