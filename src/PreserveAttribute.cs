/*
 * Declares a sealed attribute usable on assemblies, types, members, interfaces and delegates,
 * carrying a Conditional flag (default false) and an AllMembers flag (default true).
 */
using System;
using System.Reflection;

using UnityEngine;


// Preserve attribute handling for compression.

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
public sealed class PreserveAttribute : System.Attribute
{
	public bool  Conditional;
	public bool AllMembers = true;
}
