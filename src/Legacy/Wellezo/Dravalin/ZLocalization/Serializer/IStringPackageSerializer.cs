namespace Legacy.Wellezo.Dravalin.ZLocalization.Serializer
{
	public interface IStringPackageSerializer
	{
		// use this interface purely to have a common names
		object Serialize(string inputPackage);
		/// <summary>
		/// These two are not inverses by type: Serialize takes a string, while Deserialize returns
		/// a StringPackage.
		/// </summary>
		StringPackage Deserialize(object input);
	}
}
