/*
 * Implements the package serializer interface without any conversion: Serialize and Deserialize
 * both return null for every input.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;

namespace Legacy.Wellezo.Dravalin.ZLocalization.Serializer
{
	public class StringObjectSerializer : IStringPackageSerializer
	{
		public StringObjectSerializer ()
		{
		}
		
		public object Serialize(string inputPackage)
		{
			return null;
		}
		
		public StringPackage Deserialize(object input)
		{
			return null;
		}
	}
}
