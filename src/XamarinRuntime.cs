/*
 * A component whose only method, Awake, has an empty body.
 */
using UnityEngine;

public class XamarinRuntime : MonoBehaviour {

    void Awake() {
    }
}
