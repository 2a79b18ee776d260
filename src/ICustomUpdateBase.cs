/// <comments type="xml" purpose="DOCUMENTATION">
/// The <c>ICustomUpdateBase</c> interface is a copy of Unity's Automatic Event
/// Functions. Systems that use custom updates can't use the UnityEngine updates
/// and must use their own approach. This was taken from Unity's documentation.
/// Automatic event functions are either called repeatedly, like Update once 
/// per frame, or by the occurence of a game event, like OnCollisionEnter 
/// (called when a collision happens).
///
/// Overriding these functions is how you write the majority of game code,
/// many games consist of only these. This is primarily due to the flexibility
/// offered only by Update functions. Update is called once per frame, while
/// FixedUpdate is oftentimes used for physics.
///
/// Note that message names are case sensitive. If the name does not match 
/// then the function will be silently ignored.
/// </comments>
public interface ICustomUpdateBase
{
	/// <summary>
	/// Names match Unity's messages exactly, so a MonoBehaviour implementing this also has them
	/// called by Unity.
	/// </summary>
	void Awake();
	void OnEnable();
	/// <summary>
	/// OnDisable pairs with OnEnable; OnDestroy comes last.
	/// </summary>
	void OnDisable();
	void OnDestroy();
}
