/*
 * Field attribute holding one description string from its constructor.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class ProtoTooltipDescription : Attribute
{
    public string description;

    public ProtoTooltipDescription(string desc)
    {
        description = desc;
    }
}
