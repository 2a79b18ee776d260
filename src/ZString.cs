/// <summary>
/// Names of the localization packages.
/// </summary>
public static class ZString
{
	public const string Dialogs = "Dialogs";
}
