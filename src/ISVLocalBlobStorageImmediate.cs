/// <summary>
/// Creator interface for blocking read \ write operations
/// </summary>
public interface ISVLocalBlobStorageImmediate : ISVLocalBlobStorage
{
	/// <summary>
	/// Reads the contents from local storage immediate according to the decompress flag.
	/// </summary>
	void ReadContentsFromLocalStorageImmediate(bool decompress);
	
	/// <summary>
	/// Writes the contents to local storage immediate.
	/// </summary>
	void WriteContentsToLocalStorageImmediate();
}
