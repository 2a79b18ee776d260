/*
 * Closes a wholesaler info dialog, optionally dropping sand-dollar reward doobers first and then
 * invoking a close callback. With grantRewards set, it expands the current HUD panel and spawns
 * one doober per assigned reward tier, configured to pause for a second and not disperse on the
 * map.
 */
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class WholesalerInfoDialog : MonoBehaviour
{
    public Action OnCloseAction;
    public Transform bronzeReward;
    public Transform silverReward;
    public Transform goldReward;
    public bool grantRewards;
    /// <summary>
    /// Rewards are dropped before OnCloseAction runs; a null callback is skipped.
    /// </summary>
    private void OnDialogClosing()
    {

        if (this.grantRewards)
        {
            this.DropDoober();
        }

        if (this.OnCloseAction != null)
        {
            this.OnCloseAction();
        }
    }

    void DropDoober()
    {
        HUD hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
        if (hud != null)
        {
            hud.SetDPExpanded(true);
        }
        
        // Each tier's transform is optional; a null transform skips that reward.
        if (this.bronzeReward != null)
        {
            this.CreateDooberFor("Sand_Dollar_Common", 1, this.bronzeReward.position, 0f, 0);
        }
        if (this.silverReward != null)
        {
            this.CreateDooberFor("Sand_Dollar_Uncommon", 1, this.silverReward.position, 0f, 0);
        }
        if (this.goldReward != null)
        {
            this.CreateDooberFor("Sand_Dollar_Rare", 1, this.goldReward.position, 0f, 0);
        }
    }
    

    void CreateDooberFor(string resourceName, int amount, Vector3 position, float uiOffset, int index = 0)
    {
        GameObject dooberObject = SVUIManager.Instance.CreateDooberForResource(resourceName, amount, position, uiOffset, 0, false, null);
        // Creation may yield no object or one without SVDoober; either case leaves nothing further
        // to configure.
        if (dooberObject != null)
        {
            SVDoober doober = dooberObject.GetComponent<SVDoober>();
            if (doober != null)
            {
                doober.transform.position = goldReward.position;
                doober.customSize = goldReward.localScale.x;
                doober.PauseTime = 1f;
                doober.DisperseOnMap = false;
            }
        }
    }
}
