using System;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// Marks a field as part of its type's serialized form.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ZSerializedValueAttribute : Attribute
	{
	}
}
