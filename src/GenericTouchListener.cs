using System;
using UnityEngine;

/// <summary>
/// Single process-wide relay for NGUI click and drag callbacks.
/// </summary>
public class GenericTouchListener
{
	private static GenericTouchListener _instance;
	
	private GenericTouchListener()
	{
        // Assignment replaces any handler UICamera already held, and the hooks exist only after
        // Instance is first read.
        UICamera.onClick = HandleClick;
        UICamera.onDrag = HandleDrag;
	}
	
	public static GenericTouchListener Instance
	{
		get
		{
			if (_instance == null)
				_instance = new GenericTouchListener();
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Native on click handler.
	/// </summary>
	/// <param name="go">Go.</param>
	void HandleClick (GameObject go)
	{
        if (OnClick != null)
		{
			OnClick(go);
		}
	}
	
	/// <summary>
	/// Handles hooking into what has been dragged.
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="delta">Delta.</param>
	void HandleDrag(GameObject go, Vector2 delta)
	{
        if (OnDrag != null)
		{
			OnDrag(go, delta);
		}
	}

	/// <summary>
	/// Delegate to handle click events.
	/// </summary>
	public event UICamera.VoidDelegate OnClick;

	/// <summary>
	/// Delegate to handle drag events.
	/// </summary>
	public event UICamera.VectorDelegate OnDrag;
}
