/*
 * Holds a static debugObject slot; its Start method is empty.
 */
using UnityEngine;
using Wellezo.Core.Util;

public class DebugMain:MonoBehaviour
{
	public static GameObject debugObject=null;

	void Start()
	{
	}
}
