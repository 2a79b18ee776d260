/*
 * After the base broadcast, calls the single assignable OnActivateMethod and then each Clicked
 * subscriber, passing this component.
 */
using UnityEngine;

public class SVButtonCallDelegate : SVButtonAction
{
    public delegate void OnActivate(SVButtonCallDelegate dispatchingComponent);
    public OnActivate OnActivateMethod = null;
    public event OnActivate Clicked;

    protected override void PerformAction()
    {
        base.PerformAction();

        if (OnActivateMethod != null)
            OnActivateMethod(this);

        if (Clicked != null)
            Clicked(this);
    }
}
