/// <summary>
/// An event fired at an entity through its EventComponent: its name, which picks the listeners,
/// and the value it carries.
/// </summary>
public class EntityEvent
{
	public string Name;

	public object Value;
}
