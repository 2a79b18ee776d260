/// <summary>
/// A movement event (begin, position changed) fired at an entity while it is placed or moved.
/// </summary>
public class MovementEvent : EntityEvent
{
	public static MovementEvent CreateEvent(string name, object value = null)
	{
		return new MovementEvent()
		{
			Name = name,
			Value = value
		};
	}
}
