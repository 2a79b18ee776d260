/*
 * Subscribes a handler to the assigned button's Clicked event when the component wakes.
 */
using UnityEngine;

public class RUX_RewardDialogController : MonoBehaviour
{    
    public SVButtonCallDelegate Button;
    private void Awake()
    {        
        Button.Clicked += Button_Clicked;
    }

    void Button_Clicked(SVButtonCallDelegate dispatchingComponent)
    {
    }
}
