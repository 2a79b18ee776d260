/// <summary>
/// Cell content states, plain and fulfilled, each with a variant; valued 0 to 3.
/// </summary>
public enum CellContentState
{
	Default,
	Default_HasItems,
	Fulfilled,
	Fulfilled_Help,
}
