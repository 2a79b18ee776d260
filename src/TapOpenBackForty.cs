/*
 * Touch behavior that drives the back forty truck. On Start, an object named BACK_FORTY_TRUCK
 * registers with BackFortyManager, hides its renderers while visiting a friend and shows them
 * again on leaving visit mode; objects named neither that nor "Air_Pump_01" have tapping disabled.
 * DriveInFull, DriveInEmpty and DriveOutFull move driveState through an in or out animation, with
 * coroutines waiting out the clip length before setting the next state. A tap raises
 * TapOpenBackFortyTap and opens the manager's dialog unless DisableTapOpen is set.
 */
using UnityEngine;
using System.Collections;

public class TapOpenBackForty : SVTouchBehavior
{
    private const string BACK_FORTY_TRUCK = "Back_Forty_Truck_01";
    
    public delegate void TapOpenBackFortyHandler(TapOpenBackForty tapOpenBackFortyComponent);
    
    /// <summary>
    /// Raised through TapOpenBackFortyTapped on each handled tap, before the dialog opens.
    /// </summary>
    public static event TapOpenBackFortyHandler TapOpenBackFortyTap;
    public GameObject packages;
    public Animation truckChassis;

    /// <summary>
    /// Away and Arrived are the resting states; the others mark a drive in progress, during which
    /// the Drive methods do nothing.
    /// </summary>
    private DriveState driveState;
    private Animation _anim;
    
    public static void TapOpenBackFortyTapped(TapOpenBackForty tapOpenBackFortypComponent)
    {
        if (TapOpenBackFortyTap != null)
        {
            TapOpenBackFortyTap(tapOpenBackFortypComponent);
        }
    }
    
    public bool enableFeature = true;

    void Start()
    {
        // Doing it this way bypasses all of their other crap
        _anim = GetComponent<Animation>();
        driveState = DriveState.Away;
        
        // Register the truck with our manager. This is a little preemptive, but it will let us enable abilities
        // or show animations when certain events are broadcast, such as someone's truck being here/away.
        // If the name of the object this script is attached to is the truck
        if (this.gameObject.name == BACK_FORTY_TRUCK)
        {
            // Only the truck subscribes to visit events, and OnDestroy unsubscribes under the same
            // name check.
            BackFortyManager.Instance.SetTruck(this);
            NeighborVisitManager.OnVisitFriend += HandleOnVisitFriend;
            SVGameManager.VisitModeChanged += HandleVisitModeChanged;
        }
        else if (this.gameObject.name != "Air_Pump_01")
        {
            enableFeature = false;
        }
    }

    private void HandleOnVisitFriend(string playerId)
    {
        if (this.gameObject.name == BACK_FORTY_TRUCK)
        {
            SetVisible(false);
        }
    }

    private void HandleVisitModeChanged(bool visitMode)
    {
        if (this.gameObject.name == BACK_FORTY_TRUCK)
        {
            if (!visitMode)
            {
                SetVisible(true);
            }
        }
    }

    private void OnDestroy()
    {
        if (this.gameObject.name == BACK_FORTY_TRUCK)
        {
            NeighborVisitManager.OnVisitFriend -= HandleOnVisitFriend;
            SVGameManager.VisitModeChanged -= HandleVisitModeChanged;
        }   
    }

    private void SetVisible(bool visible)
    {
        // Includes inactive children and toggles renderers only, so the object itself stays
        // active.
        Renderer[] componentsInChildren = gameObject.GetComponentsInChildren<Renderer>(true);
        foreach (var rend in componentsInChildren)
        {
            rend.enabled = visible;
        }
    }
    
    public void DriveInFull()
    {
        // So I think we just make sure that the truck driving animation isn't taking place and then activate ours.
        if (driveState == DriveState.Away)
        {
            driveState = DriveState.DriveInFull;
            ShowPackages();
            DriveUp();
        }
        else if (driveState == DriveState.Arrived)
        {
            // From Arrived the truck first drives out empty; OnDriveAwayAnimationFinished then
            // calls DriveInFull again from Away to bring it back full.
            driveState = DriveState.DriveOutEmptyDriveInFull;
            HidePackages();
            DriveAway();
        }
    }
    
    public void DriveInEmpty()
    {
        if (driveState == DriveState.Away)
        {
            driveState = DriveState.DriveInEmpty;
            HidePackages();
            DriveUp();
        }
    }
    
    public void DriveOutFull()
    {
        if (driveState == DriveState.Arrived)
        {
            driveState = DriveState.DriveOutFull;
            ShowPackages();
            DriveAway();
        }
    }
    
    public void ShowPackages()
    {
        // Also activates the truck itself, so the packages can show even if it was inactive.
        gameObject.SetActive(true);
        if (packages == null)
        {
            return;
        }
        packages.gameObject.SetActive(true);
    }
    
    public void HidePackages()
    {   
        if (packages == null)
        {
            return;
        }
        packages.gameObject.SetActive(false);
    }

    public bool IsArrived()
    {
        return driveState == DriveState.Arrived;
    }

    private void DriveUp()
    {   
        // This is an undocumented feature. We need to activate the object itself before calling play.
        gameObject.SetActive(true);
        // Without the in clip nothing plays and no coroutine is started.
        if (_anim["back_forty_truck_01_in"] == null) {
            return;
        }       
        _anim.Play("back_forty_truck_01_in");
        
        if (truckChassis != null)
        {
            truckChassis.CrossFade("drive_01");
            // The chassis switches to stop_01 so that it finishes as the drive-in clip ends: a 5 s
            // drive-in with a 1.5 s stop starts stopping at 3.5 s.
            StartCoroutine(WaitForTruckStop(_anim["back_forty_truck_01_in"].length-truckChassis["stop_01"].length));
        }
        // Arrived is set only after the whole drive-in clip length has passed.
        StartCoroutine(WaitForDriveUpAnimation(_anim["back_forty_truck_01_in"].length));
    }

    private IEnumerator WaitForDriveUpAnimation(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        OnDriveUpAnimationFinished();
    }

    private IEnumerator WaitForTruckStop(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        truckChassis.CrossFade("stop_01");
    }
    
    private void OnDriveUpAnimationFinished()
    {
        driveState = DriveState.Arrived;
    }
    
    private void OnDriveAwayAnimationFinished()
    {
        // A combined drive-out-then-in passes through Away so DriveInFull accepts it, and a full
        // drive-out ends by showing the manager's goods-waiting dialog.
        if (driveState == DriveState.DriveOutEmptyDriveInFull)
        {
            driveState = DriveState.Away;
            DriveInFull();
        }
        else if (driveState == DriveState.DriveOutFull)
        {   
            driveState = DriveState.Away;
            BackFortyManager.Instance.ShowGoodsWaitingDialog();
        }
        else
        {
            driveState = DriveState.Away;
        }
    }
    
    private void DriveAway()
    {
        gameObject.SetActive(true);
        if (_anim["back_forty_truck_01_out"] == null) {
            return;
        }       
        _anim.Play("back_forty_truck_01_out");
        
        if (truckChassis != null )
        {
            // The chassis plays start_01 and then drive_01 once it ends.
            truckChassis.CrossFade("start_01");
            truckChassis.CrossFadeQueued("drive_01");
        }
        StartCoroutine(WaitForDriveAwayAnimation(_anim["back_forty_truck_01_out"].length));
    }

    private IEnumerator WaitForDriveAwayAnimation(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        OnDriveAwayAnimationFinished();
    }
    
    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (!enableFeature)
        {
            return false;
        }
        // Make sure we don't have any orders waiting before dispatching it.
        if (BackFortyManager.Instance.DisableTapOpen)
        {
            // Returns true without opening anything while tap-open is disabled.
            return true;
        }
        if (gesture is SVTapEvent)
        {
            TapOpenBackFortyTapped(this);
            BackFortyManager.Instance.ShowDialog();
            return true;
        }
        return false;
    }
}
