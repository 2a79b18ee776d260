/*
 * Unity MonoBehaviour component declared with no fields or methods.
 */
using UnityEngine;

public class PrefabValidationUtility : MonoBehaviour {
}
