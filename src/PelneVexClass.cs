using System;

/// <summary>
/// Names the data class for the data editor and the kind of file its entries go to.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PelneVexClass : Attribute
{
	public string name;
	public PelneVexFileType fileType;

	public PelneVexClass(string name, PelneVexFileType fileType)
	{
		this.name = name;
		this.fileType = fileType;
	}
}
