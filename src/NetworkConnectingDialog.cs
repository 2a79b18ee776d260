using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class NetworkConnectingDialog : MonoBehaviour, IHardwareBackButtonHandler {
    public System.Action HardwareBackButtonMessage;
    public GameObject Spinner;

    /// <summary>
    /// Restored on destroy; defaults to true if no touch manager existed when the dialog woke.
    /// </summary>
    private bool guiTouchSwallowLastState = true;

    private void Awake() {
        // Swallowing starts in Awake so no touch reaches the game while the spinner dialog is up.
        SwallowAllTouches();
    }

    private void OnDestroy() {
        StopSwallowingTouches();
        // Set HardwareBackButtonMessage to null to prevent multicast being called on destroyed object.
        if (HardwareBackButtonMessage != null) {
            HardwareBackButtonMessage = null;
        }
    }

    /// this is called by the exit button inside the dialog
    public void Close() {
        // Needed to make sure dialog closes properly and doesn't get into broken state. The 'guiTouchSwallow' issue
        //  when engine does it's job.
        SVUIManager.Instance.CloseDialog(gameObject);
    }

    public void SwitchToReady() {
        Spinner.SetActive(false);
    }

    public void SwitchToWaiting() {
        Spinner.SetActive(true);
    }

    /// <summary>
    /// Called by Engines when a hardware back button is pressed.
    /// </summary>
    public void OnHardwareBackButtonPressed(ref BackButtonFlags flags) {
        // With a handler set, the handler owns the back press and the engine neither closes the
        // dialog nor reports it.
        if (HardwareBackButtonMessage != null) {
            HardwareBackButtonMessage();
            // We don't let the engine close dialogs, and don't give any feedback to the framework regarding the status of closing this dialog.
            flags.BackButtonEnabled = false;
            flags.CloseDialogInEngine = false;
        } else {
            // Without a handler the back button stays enabled, but the engine still does not close
            // this dialog.
            flags.BackButtonEnabled = true;
            flags.CloseDialogInEngine = false;
            flags.ReportDialogDismissed = false;
        }
    }

    private void SwallowAllTouches() {
        SVTouchManager sVTouchManager = SVTouchManager.Instance;
        if(sVTouchManager != null) {
            // keep track of the last state
            guiTouchSwallowLastState = sVTouchManager.guiTouchSwallow;
            sVTouchManager.guiTouchSwallow = true;
        }
    }
    private void StopSwallowingTouches() {
        SVTouchManager sVTouchManager = SVTouchManager.Instance;
        if (sVTouchManager != null) {
            sVTouchManager.guiTouchSwallow = guiTouchSwallowLastState;
        }
    }

}
