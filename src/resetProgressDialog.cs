/*
 * Asks the player to type a confirmation word before resetting progress. The localized reset word
 * leaves any alliance, logs out of every social network, resets the user blob and reloads.
 * "LOCALIDRESET" instead leaves the alliance, logs out, deletes stored sessions and reloads under
 * a new player id. Both paths queue steps on an SVAsyncChain, and each step continues only when it
 * calls chain.Next. buttonPressed blocks repeat clicks until a session error clears it.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class ResetProgressDialog : MonoBehaviour
{
	public UILabel TitleLabel;

	public UILabel Desc1Label;

	public UILabel Desc2Label;

	public UILabel Desc3Label;

	public UILabel OkLabel;

	public UIInput Input;

	public SVButtonCallDelegate Button;

	public UIButton UIButton;

	private bool buttonPressed;

	private bool resetRequested;

	private string resetWord;

	private string NormalColor => (string)PelneVexDatabase.GetSetting("ResetProgressNormalColor");

	private string BoldColor => (string)PelneVexDatabase.GetSetting("ResetProgressBoldColor");

	private void Start()
	{
		string normalColor = NormalColor;
		string boldColor = BoldColor;
		resetWord = ZLoc.T2("Dialogs", "ResetProgress_Reset");
		string okText = ZLoc.T2("Dialogs", "ResetProgress_OK");
		Dictionary<string, object> parms = new Dictionary<string, object>();
		parms.Add("color1", normalColor);
		parms.Add("color2", boldColor);
		parms.Add("reset", resetWord);
		parms.Add("ok", okText);
		string title = ZLoc.T("Dialogs", "ResetProgress_Title", parms);
		string desc1 = ZLoc.T("Dialogs", "ResetProgress_Desc1", parms);
		string desc2 = ZLoc.T("Dialogs", "ResetProgress_Desc2", parms);
		string desc3 = ZLoc.T("Dialogs", "ResetProgress_Desc3", parms);
		if (TitleLabel != null)
		{
			TitleLabel.text = title;
		}
		if (Desc1Label != null)
		{
			Desc1Label.text = desc1;
		}
		if (Desc2Label != null)
		{
			Desc2Label.text = desc2;
		}
		if (Desc3Label != null)
		{
			Desc3Label.text = desc3;
		}
		if (OkLabel != null)
		{
			OkLabel.text = okText;
		}
		if (Button != null)
		{
			Button.Clicked += delegate
			{
				OnResetPlayerClick();
			};
		}
		// Dismisses toasts and sends a disperse tween when the dialog opens; OnDestroy sends the
		// matching reset.
		SVToaster.DismissAllToasters();
		HUDTween.RaiseTween(HUDTweenType.disperse);
	}

	private void OnDestroy()
	{
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}

	private void OnResetPlayerClick()
	{
		// Once a reset has started, further clicks are ignored.
		if (buttonPressed)
		{
			return;
		}
		if (!NetStatus.IsOnline())
		{
			string title = ZLoc.T2("Dialogs", "ResetProgress_RetryTitle");
			string message = ZLoc.T2("Dialogs", "ResetProgress_RetryBody");
			string ok_text = ZLoc.T2("Dialogs", "ResetProgress_RetryOk");
			SVGenericDialog.Open(title, message, ok_text, delegate
			{
			});
		}
		else if (Input != null)
		{
			if (Input.value == resetWord)
			{
				buttonPressed = true;
				// The blob reset itself runs from Update on a later frame, through the
				// resetRequested flag.
				resetRequested = true;
			}
			else if (Input.value == "LOCALIDRESET")
			{
				buttonPressed = true;
				SVAsyncChain chain = new SVAsyncChain();
				ChainedLeaveAlliance(chain);
				ChainedLocalIDReset(chain);
				chain.Next();
			}
		}
	}

	private void Update()
	{
		if (Input != null && UIButton != null)
		{
			// The button is enabled only while the input exactly matches one of the two accepted
			// words.
			this.UIButton.isEnabled = (Input.value == resetWord || Input.value == "LOCALIDRESET");
		}
		if (resetRequested)
		{
			resetRequested = false;
			SVAsyncChain chain = new SVAsyncChain();
			ChainedLeaveAlliance(chain);
			ChainedBlobResetAndReload(chain);
			chain.Next();
		}
	}

	private static void ChainedLeaveAlliance(SVAsyncChain chain)
	{
		// Without a current alliance nothing is queued, so the chain goes straight to the next
		// step.
		if (AllianceManager.CurrentAlliance != null)
		{
			chain.Enqueue(delegate
			{
				AllianceManager.CurrentAlliance.Leave(delegate
				{
					// The chain moves on only when the leave call reports back.
					chain.Next();
				});
			});
		}
	}

	private static void ChainedBlobResetAndReload(SVAsyncChain chain)
	{
		chain.Enqueue(delegate
		{
			// The logout callbacks are empty here, so the reset and reload do not wait for the
			// logouts to finish.
			ZDKSNID[] externalNetworks = (ZDKSNID[])Enum.GetValues(typeof(ZDKSNID));
			Action action = delegate
			{
			};
			foreach (ZDKSNID externalNetwork in externalNetworks)
			{
				WellezoMiSocial.Logout(externalNetwork, action, action, false);
			}
			SVGameManager.ResetUserBlob();
			SVGameManager.Reload("ChainedBlobResetAndReload");
			chain.Next();
		});
	}

	private void ChainedLocalIDReset(SVAsyncChain chain)
	{
		chain.Enqueue(delegate
		{
			StatManager.Instance.TrackCount("auth", "localidreset", 1);
			ZDKSNID[] externalNetworks = (ZDKSNID[])Enum.GetValues(typeof(ZDKSNID));
			int todo = externalNetworks.Length;
			Action reportDone = delegate
			{
				todo--;
				if (todo == 0)
				{
					WellezoAuth.DeleteStoredSessions(delegate(WellezoUsersession session, string errorMessage)
					{
						if (session != null)
						{
							SVPlugin.StoreAnonSession();
							SVGameManager.ResetUserBlob();
							SVGameManager.SetPlayerId(session.PlayerId);
							SVGameManager.Reload("ChainedLocalIDReset");
							chain.Next();
						}
						else
						{
							// On error buttonPressed is cleared so the player can try again, and
							// closing the error dialog advances the chain.
							buttonPressed = false;
							string title = ZLoc.T2("Dialogs", "ResetProgress_ErrorTitle");
							string message = ZLoc.T2("Dialogs", "ResetProgress_ErrorBody");
							string ok_text = ZLoc.T2("Dialogs", "ResetProgress_ErrorOk");
							SVGenericDialog.Open(title, message, ok_text, chain.Next);
						}
					});
				}
			};
			foreach (ZDKSNID externalNetwork in externalNetworks)
			{
				WellezoMiSocial.Logout(externalNetwork, reportDone, reportDone, false);
			}
		});
	}
}
