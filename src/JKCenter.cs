/*
 * Each frame, places MiddleObject halfway between LeftObject and RightObject. R - (R - L) * 0.5
 * equals (R + L) / 2, so R = (10,0,0) and L = (2,0,0) give (6,0,0). The positions are local, so
 * this is a true midpoint only when all three objects share a parent.
 */
using UnityEngine;

public class JKCenter : MonoBehaviour
{
    public GameObject RightObject;
    public GameObject LeftObject;
    public GameObject MiddleObject;

    void Update () {
        MiddleObject.transform.localPosition = RightObject.transform.localPosition - (RightObject.transform.localPosition - LeftObject.transform.localPosition)*0.5f;
    }
}
