/// <summary>
/// The kind of data file a class marked with PelneVexClass is written to.
/// </summary>
public enum PelneVexFileType
{
	ProtoType,
}
