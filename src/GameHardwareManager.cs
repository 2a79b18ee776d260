/*
 * Routes the platform back button through three callbacks that Start installs on
 * SVHardware.Singleton and OnDestroy clears. BackButtonEnabled refuses the button while the FTUE
 * is active and shows a toaster explaining why. DismissUI closes every piece of transient UI that
 * is open and reports whether it closed anything. BackButtonExit opens a confirmation dialog: in
 * visit mode it offers a return home, and otherwise it offers to leave the game.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class GameHardwareManager : MonoBehaviour
{
    private void Start()
    {
        // The hooks are bound to this instance, so a second GameHardwareManager would overwrite
        // them.
        SVHardware.Singleton.BackButtonEnabledCallback = BackButtonEnabled;
        SVHardware.Singleton.DismissUICallback = DismissUI;
        SVHardware.Singleton.BackButtonExitCallback = BackButtonExit;
    }

    private void OnDestroy()
    {
        // Clearing the hooks stops SVHardware from calling into a destroyed component; it also
        // clears hooks that another instance may have installed since.
        SVHardware.Singleton.BackButtonEnabledCallback = null;
        SVHardware.Singleton.DismissUICallback = null;
        SVHardware.Singleton.BackButtonExitCallback = null;
    }

    private bool BackButtonEnabled()
    {
        // The toaster appears on every press that is refused, not just the first one.
        bool isEnabled = !FTUEManager.IsFTUEActive();
        if (!isEnabled)
        {
            ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled"));
        }
        return isEnabled;
    }

    private bool DismissUI()
    {
        // The checks are separate ifs, not else-ifs, so one call closes everything that is open;
        // e.g. an open toaster and a selected entity both close, and true is returned once.
        bool dismissed = false;
        if (SVToaster.ActiveToaster != null)
        {
            SVToaster.DismissToaster(SVToaster.ActiveToaster);
            dismissed = true;
        }
        if (EntityPlacementController.Instance.IsEntitySelected())
        {
            EntityPlacementController.Instance.PlacementDone(false);
            dismissed = true;
        }
        if (ToolInteractController.Instance.toolUIElement != null)
        {
            ToolInteractController.Instance.EndInteractionMode();
            dismissed = true;
        }
        // Unlike the two controllers above, this Instance is null-checked before it is used.
        PickWindowManager pickwindowManager = PickWindowManager.Instance;
        if (pickwindowManager != null && pickwindowManager.IsPickWindowOpen())
        {
            pickwindowManager.ShutdownPickWindow();
            dismissed = true;
        }

        return dismissed;
    }

    public void BackButtonExit()
    {
        // In visit mode nothing happens at all when NeighborVisitManager.VisitsAllowed() is false.
        if (SVGameManager.VisitMode)
        {
            if (NeighborVisitManager.VisitsAllowed())
            {
                // Button positions matter here: index 0 is cancel and index 1 is confirm, and both
                // the callbacks array and HardwareBackButtonIndex below refer to these positions.
                SVGenericMultifunctionDialog confirmDialog = SVGenericMultifunctionDialog.OpenLocalized( "ReturnHomeTitle", 
				                                                                                        "ReturnHomeBody", 
				                                                                                        new String[2]{
                    "ReturnHomeCancelButton",
                    "ReturnHomeConfirmButton",
				});
                if (confirmDialog == null)
                {
                    return;
                }

                // The state is popped only if the current state is still VisitState, so an
                // unrelated state is never popped; the dialog closes either way.
                Action a = () =>
                {
                    SVGameStateManager sgsm = SVGameStateManager.Instance;
                    if (sgsm != null && sgsm.CurrentState() == VisitState.Instance)
                    {
                        sgsm.PopGameState();
                    }
                    confirmDialog.Close();
                };
				
				// The null entry at index 0 gives the cancel button no extra action.
				confirmDialog.SetButtonCallbacks(new Action[]{ null, a });
                // A hardware back press while this dialog is open maps to cancel.
                confirmDialog.HardwareBackButtonIndex = 0;
            }
        }
        else
        {
            try
            {
                // The order is reversed from the visit dialog: index 0 confirms the exit and index
                // 1 cancels.
                SVGenericMultifunctionDialog confirmDialog = SVGenericMultifunctionDialog.OpenLocalized("ExitGameConfirmationTitle",
				                                                                                        "ExitGameConfirmationBody", 
				                                                                                        new String[2]{ 
																										"ExitGameConfirmButton",
                                                                                                        "ExitGameCancelButton"});
                if (confirmDialog != null)
                {
                    confirmDialog.SetButtonCallbacks(new Action[]{new Action( () =>
                                                                            {
                                                                            SVPlugin.ReturnToHomescreen();
                                                                            confirmDialog.Close();
                                                                            }),
                                                                            null });

                    // Back maps to cancel (index 1), and a tap outside the dialog also dismisses
                    // it.
                    confirmDialog.HardwareBackButtonIndex = 1;
                    confirmDialog.DismissOnFocusOutside = true;
                }
            }
            catch (Exception e)
            {
                // Any exception from opening or wiring the dialog is logged and swallowed, so the
                // back press simply does nothing.
                SVDebugLog.SplunkLogSampled("BackButtonExit() threw exception!", "Exception", e.ToString());
            }
        }
    }
}
