/*
 * Button action that hands dialogPrefab to SVUIManager, which queues or opens it according to
 * isQueued; subclasses may override OpenDialog.
 */
using UnityEngine;

public class SVButtonOpenDialog : SVButtonAction
{
    public SVDialog dialogPrefab;
    public bool isQueued;

    protected override void PerformAction()
    {
        base.PerformAction();

        OpenDialog();
    }

    protected virtual void OpenDialog()
    {
        SVUIManager.Instance.QueueOrOpenDialog(dialogPrefab, isQueued);
    }
}
