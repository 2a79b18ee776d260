/*
 * Holds HeroPlacement and TweenLocation references and requires an SVUIFollowTarget component.
 */
using UnityEngine;

[RequireComponent(typeof(SVUIFollowTarget))]
public class ExploringRuinPickWindow : MonoBehaviour {

    public GameObject HeroPlacement;
    public Transform TweenLocation;

}
