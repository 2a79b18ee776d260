/*
 * Builds a feedback email and hands it to the device's mail client through a mailto link.
 * SendEmailFeedback runs as a coroutine: it can capture a screenshot first, waits a frame, then
 * escapes a fixed subject and the device report from EmailBody into the link.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Text;

public class FeedbackDebugMenu : MonoBehaviour
{
	public static FeedbackDebugMenu Instance;

	public FeedbackDebugMenu()
	{
		// Because of the exact-type check, a subclass instance never takes over the static
		// Instance.
		if(GetType() == typeof(FeedbackDebugMenu))
		{
			Instance = this;
		}
	}

	public IEnumerator SendEmailFeedback(string email, bool screenShot = true)
	{
		var screenshotName =  string.Empty;
		var screenshotPath = string.Empty;

		if(screenShot)
		{
			// The Unix timestamp gives each capture its own file name, so one capture does not
			// overwrite another.
			screenshotName = "tropic_sc_" + SVTime.CurrentUnix().ToStringInvariant () + ".png";
			screenshotPath = Path.Combine (Application.persistentDataPath, screenshotName);
			Application.CaptureScreenshot (screenshotName);
			while (File.Exists(screenshotPath)) 
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		yield return null;
		
		// EscapeURL writes spaces as '+', which a mailto link does not read as a space, so each
		// '+' becomes %20; a literal '+' in the text was already escaped as %2B and is left alone.
		var subject = WWW.EscapeURL ("[" + "Android" + "]").Replace ("+", "%20");
		var body = WWW.EscapeURL (EmailBody()).Replace ("+", "%20");

		var screenshotArg = string.Empty;

		Application.OpenURL ("mailto:" + email + "?subject=" + subject + "&body=" + body + screenshotArg);
	}

	private string EmailBody()
	{
		var descTxt =  new StringBuilder();
		descTxt.AppendLine(" Explanation of the issue (type below): ");
		descTxt.AppendLine(" ");
		descTxt.AppendLine("----------------------------------------------");
		descTxt.AppendLine("Device Model: "+ SystemInfo.deviceModel);
		descTxt.AppendLine("Device Type: "+ SystemInfo.graphicsDeviceName);
		descTxt.AppendLine("Device Memory Size: "+ SystemInfo.systemMemorySize);
		descTxt.AppendLine("Operating System: "+ SystemInfo.operatingSystem);
		descTxt.AppendLine("App version number: "+SVPlugin.GetBundleVersion());
		
		//Asset Version 
		var buildTime  = "NA";
		if(SVAssetManager.LoadedManifest != null)
		{
			// BuildTime is read as a tick count; with no loaded manifest the line keeps "NA".
			buildTime = new DateTime(SVAssetManager.LoadedManifest.BuildTime).ToString();
		}
		descTxt.AppendLine("DLC build time: " + buildTime);
		descTxt.AppendLine("Player Id: " + SVGameManager.PlayerID.ToStringInvariant());

		return descTxt.ToString ();
	}
}
