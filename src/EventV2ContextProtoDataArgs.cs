/// <summary>
/// Pairs an event context with an arbitrary data object; the constructor sets both once and the
/// class only exposes them for reading.
/// </summary>
public class EventV2ContextProtoDataArgs
{
    public EventV2ContextProtoDataArgs(IEventTypeV2Context context, object data)
    {
        _data = data;
        _context = context;
    }

    public object Data
    {
        get { return _data; }
    }

    public IEventTypeV2Context Context
    {
        get { return _context; }
    }


    private object _data;
    private IEventTypeV2Context _context;
}
