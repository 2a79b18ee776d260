/// <summary>
/// An animation event (begin, end, vertex update) fired at an entity; the payload is a time in
/// seconds, -1 for none, or the current offset of a vertex animation.
/// </summary>
public class FVAnimationEvent : EntityEvent
{
	public float payload;

	public static FVAnimationEvent CreateEvent(string name, float payload)
	{
		return new FVAnimationEvent()
		{
			Name = name,
			Value = payload,
			payload = payload
		};
	}
}
