/*
 * Tooltip that destroys itself instead of hiding: Show only restarts the timer, and with
 * autoDismiss set Update destroys it after autoDismissInterval seconds.
 */
using UnityEngine;

public class TTTooltip : SVTooltip
{
    public override void Hide()
    {
        Destroy();
    }

    protected override void Awake()
    {
        _widgets = GetComponentsInChildren<UIWidget>();
    }

    public override void Show()
    {
        _timeElapsed = 0;
        _hideCalled = false;
    }

    protected override void Update()
    {
        if (autoDismiss)
        {
            _timeElapsed += Time.deltaTime;
            if (_timeElapsed>autoDismissInterval)
                Destroy();
        }
    }

}
