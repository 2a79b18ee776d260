/*
 * Shows a login failure caused by identity conflicts and picks single-conflict or
 * multiple-conflict wording. It wires its OK and help buttons by adding UIButtonMessage
 * components, and reports the view, each tap and plain closes to stats, tagged with the
 * comma-joined conflict list. Setup must run before any button or close handler, because they all
 * read _conflicts.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class OopsLoginFailedDialog : MonoBehaviour
{
	public UILabel bodyLabel;

	public UILabel okLabel;

	public GameObject okButton;

	public GameObject helpButton;

	private HashSet<string> _conflicts;

	private bool _closedWithButton;

	public void Setup(string snid, HashSet<string> conflicts)
	{
		_conflicts = conflicts;
		string bodyKey = "Oops_LoginFailed_IdentityConflict";
		string okKey = "Oops_LoginFailed_Okay";
		// More than one conflict switches to the multiple-conflict texts, and in that case OK also
		// opens the player support page.
		if (conflicts.Count > 1)
		{
			bodyKey = "Oops_LoginFailed_IdentityConflict_Multiple";
			okKey = "Oops_LoginFailed_Contact";
		}
		// The comma-joined conflicts fill the snids placeholder, for example a,b for two
		// conflicts.
		string conflictList = string.Join(",", conflicts.ToArray());
		Dictionary<string, object> dictionary = new Dictionary<string, object>
		{
			{
				"snid",
				snid
			},
			{
				"snids",
				conflictList
			}
		};
		if (bodyLabel != null)
		{
			bodyLabel.text = ZLoc.T("Dialogs", bodyKey, dictionary);
		}
		if (okLabel != null)
		{
			okLabel.text = ZLoc.T("Dialogs", okKey, dictionary);
		}
		AddButtonMessage(okButton, "OnTapOK");
		AddButtonMessage(helpButton, "OnTapHelp");
		TrackCount("view_dialog");
	}

	private void AddButtonMessage(GameObject button, string functionName)
	{
		if (null != button)
		{
			UIButtonMessage uIButtonMessage = button.AddComponent<UIButtonMessage>();
			if (null != uIButtonMessage)
			{
				// A tap on the button sends functionName as a message to this dialog's object,
				// which reaches the private handlers below.
				uIButtonMessage.target = base.gameObject;
				uIButtonMessage.functionName = functionName;
			}
		}
	}

	private void OnTapOK()
	{
		TrackCount("click_okay");
		Close();
		if (_conflicts.Count > 1)
		{
			GameSettingsDialog.ShowPlayerSupportPage(false);
		}
	}

	private void OnTapHelp()
	{
		TrackCount("click_info");
		Close();
		GameSettingsDialog.ShowPlayerSupportPage(false);
	}

	private void Close()
	{
		// Set before closing so that OnDialogClosing does not also count the close as a plain
		// close_dialog.
		_closedWithButton = true;
		SVUIManager.Instance.CloseDialog(base.gameObject);
	}

	public void OnDialogClosing()
	{
		// Only closes that did not come through the buttons are tracked as close_dialog.
		if (!_closedWithButton)
		{
			TrackCount("close_dialog");
		}
	}

	private void TrackCount(string action)
	{
		string data = string.Join(",", _conflicts.ToArray());
		StatManager.Instance.TrackCount("hud_clicks", "auth_login_fail", action, data, 1);
	}
}
