/// <summary>
/// Flags enum for file access; ReadWrite is Read | Write, which is 3.
/// </summary>
[System.Flags]
public enum FileAccess {
	Read = 1,
	Write = 2,
	ReadWrite = Read | Write
}
