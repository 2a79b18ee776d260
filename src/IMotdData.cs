public interface IMotdData
{
	/// <summary>
	/// Data behind the motd
	/// </summary>
	ProtoMotd MotdData
	{
		// Both properties are settable, linking the motd data with its dialog.
		get;
		set;
	}
	
	/// <summary>
	/// SignBoardUI that is active with this motd
	/// </summary>
	MotdMainDialog MotdMainDialog
	{
		get;
		set;
	}
}
