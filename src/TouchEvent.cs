/// <summary>
/// A touch feedback event fired at an entity (highlight or tint begin and end); the payload is the
/// group of the highlight (EventGroup, TouchStateType).
/// </summary>
public class TouchEvent : EntityEvent
{
	public int payload;

	public static TouchEvent CreateEvent(string name, int payload)
	{
		return new TouchEvent()
		{
			Name = name,
			Value = payload,
			payload = payload
		};
	}
}
