/// <summary>
/// The parent tracks one engaged child; engaging another deselects the previous one.
/// </summary>
public interface ISelectableParent
{
	/// <summary>
	/// Engage the given selectable child
	/// </summary>
	/// <param name="id">the selection ID of the child to engage</param>
	/// <param name="child">the child that is being engaged</param>
	void Select(string id, IDeselectableChild child);
}
