/// <summary>
/// Handlers report through the ref bool, so with several subscribers each one sees the value left
/// by the previous one.
/// </summary>
public delegate void IsMapChunkVisibleHandler(string chunkId, ref bool isVisible);
