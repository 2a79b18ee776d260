/// <summary>
/// Child scripts that can be designed to implement this interface or related ones
/// with these methods to do additional things with a cloud blob compared to 
/// having a simple data mapping.
/// 
/// This interface describes the getter/setter for a unique ID necessary for the scripts 
/// that use it.
/// </summary>
public interface IUserBlobCallbacksUniqueIdentifier {

	/// <summary>
	/// Gets the unique identifier.  Used to identify special scripts and will cached 
	/// in the object cache so they can be identified later.
	/// </summary>
	string UniqueIdentifier {
		// Get-only; the value must be unique among scripts so the cache can find it later.
		get;
	}
}
