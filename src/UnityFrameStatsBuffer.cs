/// <summary>
/// One sample of rendering counts and timings: draw calls, triangles and vertices, their batched
/// counterparts, and frame time extremes and average.
/// </summary>
public struct UnityFrameStatsBuffer
{
    public int drawCallCount;
    public int triCount;
    public int vertCount;
    public int batchedDrawCallCount;
    public int batchedTris;
    public int batchedVerts;
    public float drawCallTime;
    public float batchDt;
    public float frametimeMax;
    public float frametimeMin;
    public float frametimeAvg;
}
