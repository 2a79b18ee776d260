/*
 * Exposes rendering statistics from a frame stats buffer, each returned boxed as object, plus the
 * managed heap size.
 */
using UnityEngine;

public class RenderingProfiler : MonoBehaviour {

	/// Holds the current frame information when we retrieve it.
	UnityFrameStatsBuffer mFrameInfo;
	
	
	// Methods
	
	/// Initialize the frame info buffer.
	void Awake() 
	{
		// Created in Awake so that getters called from other components' Start methods find a
		// non-null buffer.
		mFrameInfo = new UnityFrameStatsBuffer();
	}
	
	void Start () 
	{
	}

	public object getDrawCallCount() 
	{
		return mFrameInfo.drawCallCount;
	}

	public object getTriCount() 
	{
		return mFrameInfo.triCount;
	}

	public object getVrtCount() 
	{
		return mFrameInfo.vertCount;
	}

	public object getBatchedDrawCallCount() 
	{
		return mFrameInfo.batchedDrawCallCount;
	}
	
	public object getBatchedTris() 
	{
		return mFrameInfo.batchedTris;
	}
	
	public object getBatchedVerts() 
	{
		return mFrameInfo.batchedVerts;
	}
	
	public object getDrawCallTime() 
	{
		return mFrameInfo.drawCallTime;
	}
	
	public object getBatchDt() 
	{
		return mFrameInfo.batchDt;
	}

	public object getTotalMemoryBytes() 
	{
		// Passing false returns the current managed heap estimate without forcing a garbage
		// collection first.
		return System.GC.GetTotalMemory(false);
	}

	void Update()
	{
	}
}
