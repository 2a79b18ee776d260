/*
 * A Unity component with a coin constant and two click handlers that do nothing.
 */
using UnityEngine;

public class ItemsCleanedUpDialog : MonoBehaviour 
{
    public const int COINS_PER_DOOBER = 6;

    public void OnClickClose () {
    }

    public void OnClickOk () {
    }
}
