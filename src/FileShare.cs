/// <summary>
/// Share flags; ReadWrite equals Read | Write (3), and Inheritable is 16, skipping 8.
/// </summary>
[System.Flags]
public enum FileShare
{
	None = 0,
	Read = 1,
	Write = 2,
	ReadWrite = 3,
	Delete = 4,
	Inheritable = 16
}
