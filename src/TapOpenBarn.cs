/*
 * Opens the barn on tap: plays the door-open animation, raises the storage-UI and open-barn
 * notifications, opens the "Barn-New" dialog and starts listening for dialogs closing. When a
 * dialog with id "Vault" closes, it plays the door-close animation, stops listening and raises the
 * close-barn event.
 */
using UnityEngine;
using AnimationOrTween;

public class TapOpenBarn : SVTouchBehavior
{

    private const string DOOR_CLOSE_ANIMATION = "doors_close_01";
    private const string DOOR_OPEN_ANIMATION = "doors_open_01";
    private const string IDLE_ANIMATION = "idle_01";
    private const string DIALOG_ID = "Vault";


    public  AnimationPlayer animationPlayer;

    public void Start()
    {
        // Falls back to the first AnimationPlayer among the children when none is assigned.
        if(animationPlayer == null)
            animationPlayer = gameObject.GetComponentInChildren<AnimationPlayer>();
    }

    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (gesture is SVTapEvent)
        {   
            if(animationPlayer != null)
                animationPlayer.CrossFade(DOOR_OPEN_ANIMATION,false);

            SVGameNotifications.RaiseOpenStorageUI(FarmStorageType.Barn);
            PlayOnBarnEvent.RaiseBarnEvent(PlayOnBarnEvent.EventID.OpenBarn);

            SVUIManager.Instance.OpenDialog(SVUIManager.Instance.GetCustomDialogPrefab("Barn-New"));
            TormeVexNotifications.UICloseDialog += HandleDialogClosed;

            return true;
        }
        return false;
    }

    void OnDestroy()
    {
        TormeVexNotifications.UICloseDialog -= HandleDialogClosed;
    }

    void HandleDialogClosed(string dialogId)
    {
        // Unity's null check returns early if this component has already been destroyed.
        if(this == null)
            return;


        // Handle close barn animation
        if (dialogId == DIALOG_ID)
        {
            if(animationPlayer != null)
                animationPlayer.CrossFade(DOOR_CLOSE_ANIMATION,false);


            TormeVexNotifications.UICloseDialog -= HandleDialogClosed;

            PlayOnBarnEvent.RaiseBarnEvent(PlayOnBarnEvent.EventID.CloseBarn);

        }
    }
}
