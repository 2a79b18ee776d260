/*
 * A state that lasts a fixed time plus a random extra, optionally hiding the target meanwhile. The
 * deadline lives in a FarmWaitData component on the controller, and that component is added the
 * first time it is needed.
 */
using UnityEngine;
using System;

public class FarmWaitData : MonoBehaviour
{
    public float EndTime = 0;
}

public class FarmWaitState : FarmState
{
    public float WaitTime = 0;
    public float ExtraWaitTime = 0;
    public bool Hide = false;

    private static FarmWaitData GetHideData(GameObject controller)
    {
        var hideData = controller.GetComponent<FarmWaitData>();
        if (hideData == null)
        {
            hideData = controller.AddComponent<FarmWaitData>();
        }
        return hideData;
    }

    public override bool OnEnter(FarmStateParams stateParams, GameObject controller, GameObject target)
    {
        var canPlay = base.OnEnter(stateParams, controller, target);
        if (canPlay == false)
        {
            return false;
        }

        if (this.Hide && target != null)
        {
            // Hiding deactivates the whole target object; OnExit reactivates it.
            target.SetActive(false);
        }

        var hideData = GetHideData(controller);
        // For example, WaitTime 2, ExtraWaitTime 3 and Random.value 0.5 give an end 3.5 seconds
        // after entry.
        hideData.EndTime = Time.time + WaitTime + UnityEngine.Random.value * ExtraWaitTime;
        return true;
    }

    public override void OnExit(FarmStateParams stateParams, GameObject controller, GameObject target)
    {
        base.OnExit(stateParams, controller, target);
        if (this.Hide && target != null)
        {
            target.SetActive(true);
        }
    }

    public override bool IsPlaying(FarmStateParams stateParams, GameObject controller, GameObject target)
    {
        var hideData = GetHideData(controller);
        // The state keeps playing until Time.time reaches the stored end.
        bool keepPlaying = Time.time < hideData.EndTime;
        return keepPlaying;
    }
}
