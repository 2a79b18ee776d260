/// <summary>
/// File open modes numbered 1 to 6; no member has the value 0, so default(FileMode) matches none of
/// them.
/// </summary>
public enum FileMode {
	CreateNew = 1,
	Create = 2,
	Open = 3,
	OpenOrCreate = 4,
	Truncate = 5,
	Append = 6
}
