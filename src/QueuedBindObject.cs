/// <summary>
/// A binder queued with the delay and duration for its bind, or a flag to skip it.
/// </summary>
public struct QueuedBindObject
{
    public UIBinderBase Binder;
    public float BindDuration;
    public float BindDelay;
    public bool SkipBind;
}
