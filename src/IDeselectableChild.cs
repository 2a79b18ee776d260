/// <summary>
/// Paired with ISelectableParent.Select, which passes the child being engaged.
/// </summary>
public interface IDeselectableChild
{
	/// <summary>
	/// Called on the slot when its unselected via another slot's selection
	/// </summary>
	void Deselect();
}
