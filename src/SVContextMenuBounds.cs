/*
 * Two corner transforms that SVContextMenu.Show looks for on ancestors to pick an anchor.
 */
using UnityEngine;

public class SVContextMenuBounds : MonoBehaviour 
{

    public Transform UpperLeftLimit;
    public Transform LowerRightLimit;

}
