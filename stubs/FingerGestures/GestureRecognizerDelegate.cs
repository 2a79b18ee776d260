// Stands in for GestureRecognizerDelegate of the FingerGestures input library.
using UnityEngine;

/// <summary>
/// Set as a recognizer's Delegate, it decides whether a gesture may begin.
/// </summary>
public abstract class GestureRecognizerDelegate : MonoBehaviour
{
	public abstract bool CanBegin(Gesture gesture, FingerGestures.IFingerList touches);
}
