/*
 * Plain data holder: a counter, scene object list and load flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIDTracker : MonoBehaviour
{
	public int guidCounter;
	public List<GameObject> sceneObjects;
	public bool m_isLoadComplete;
}
