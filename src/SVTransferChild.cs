/*
 * Holds an inspector reference to a GameObject and has no behaviour of its own.
 */
using UnityEngine;

public class SVTransferChild : MonoBehaviour {
	public GameObject NewParent;
}
