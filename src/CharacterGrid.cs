using UnityEngine;

/// <summary>
/// Handles arranging NGUI UIGrid item where NGUI's grid just doesn't cut it.
/// This grid will grow right along the x axis first, then grow upwards on the z axis. 
/// This was originally created for character selection on the launch screen. 
/// </summary>
public class CharacterGrid : MonoBehaviour
{
	public int XSpacing = 50;			// Spacing between character tiles
	public int YSpacing = 50;			// Spacing between character tiles
	public int Columns = 15;           // Max characters per row before going up to the next row
	
	private int m_XPos = 0;
	private int m_ZPos = 0;
	private Transform m_transform;
	private Vector3 m_nextPos = new Vector3();
	
	// Use this for initialization
	void Start () 
	{
		m_transform = transform;
	}
	
	public void Clear()
	{
		foreach (Transform child in transform)
		{
			Destroy (child.gameObject);	
		}
		// Layout restarts at the local origin after clearing.
		m_nextPos = new Vector3();
		m_XPos = 0;
		m_ZPos = 0;

	}
	
	public void Add( Transform obj)
	{
		obj.parent = m_transform;
		obj.localPosition = m_nextPos;
		obj.localRotation = new Quaternion();
		
		m_XPos++;
		// Using greater-than lets m_XPos reach Columns, so each row holds Columns + 1 tiles; with
		// Columns 15 a row has 16.
		if ( m_XPos > Columns)
		{
			m_XPos = 0;
			m_ZPos++;
		}
		// Rows grow along local z, not y, and YSpacing sets that z step.
		m_nextPos = new Vector3 (m_XPos * XSpacing, 0, m_ZPos * YSpacing);
	}

};
