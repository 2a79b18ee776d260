using System.Collections.Generic;

/// <summary>
/// Creator interface for coroutine based non-blocking read \ write operations
/// </summary>
public interface ISVLocalBlobStorageCoroutine : ISVLocalBlobStorage
{
	/// <summary>
	/// Enumerates the read contents coroutine.
	/// </summary>
	IEnumerable<object> ReadContentsFromLocalStorageCoroutine(bool decompress);
	
	/// <summary>
	/// Enumerates the write contents according to the do copy flag.
	/// </summary>
	IEnumerable<object> WriteContentsToLocalStorageCoroutine(bool doCopy);
}
