// Stands in for the Unity engine: a private field that is saved with the object and copied by Instantiate.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
