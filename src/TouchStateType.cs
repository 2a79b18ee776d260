/// <summary>
/// The touch states an entity shows, as the group of its touch events.
/// </summary>
public enum TouchStateType
{
	TOUCH_STATE_NORMAL = 0,
	TOUCH_STATE_TINT = 1,
	TOUCH_STATE_FRIENDLY = 3,
	TOUCH_STATE_PURPLE = 4
}
