/// <summary>
/// How often something is observed: each frame, each second, or each minute.
/// </summary>
public enum ObserveFrequency
{
    Frame,
    Second,
    Minute,
};
