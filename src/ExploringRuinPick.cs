/*
 * Holds one inspector-assigned GameObject, AvatarContainer, for other code.
 */
using UnityEngine;

public class ExploringRuinPick : MonoBehaviour {

    public GameObject AvatarContainer;

}
