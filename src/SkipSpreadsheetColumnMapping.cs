/*
 * Property marker attribute with no data of its own.
 */
using System;

[AttributeUsage(AttributeTargets.Property)]
public class SkipSpreadsheetColumnMapping : Attribute
{
}
