public enum EosEventType
{
	/// <summary>
	/// View is 0, so an unset type reads as View, not Result.
	/// </summary>
	View, 
	Result // engagement + conversion
}
