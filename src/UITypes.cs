/*
 * UI enums for button triggers, screen anchors and transitions, plus the signature of coroutine
 * initializers.
 */
using System.Collections;


public enum SVButtonTrigger
{
    OnClick,
    OnMouseOver,
    OnMouseOut,
    OnPress,
    OnRelease,
};

public delegate IEnumerator SVInitializerCoroutine();

public enum UIScreenAnchor
{
    Default,
    None,
    Center,
    Top,
    Right,
    Bottom,
    Left,
};

public enum UITransitionStyle
{
    Default,
    Zoom,
    Slide,
    None,
};
