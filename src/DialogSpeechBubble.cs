/*
 * Shows a localized line in an optional speech bubble. The public setter looks up the key in the
 * given package, writes the text and activates the bubble. Each step does nothing when no bubble
 * is assigned.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class DialogSpeechBubble : MonoBehaviour
{
	public SpeechBubble SpeechBubble;

	private void ShowSpeechBubble()
	{
		if (this.SpeechBubble != null)
		{
			this.SpeechBubble.gameObject.SetActive(value: true);
		}
	}

	public void HideSpeechBubble()
	{
		if (this.SpeechBubble != null)
		{
			this.SpeechBubble.gameObject.SetActive(value: false);
		}
	}

	private void SetSpeechBubbleText(string text)
	{
		if (this.SpeechBubble != null)
		{
			this.SpeechBubble.Content = text;
		}
	}

	public void SetSpeechBubbleText(string locKey, string locPackage)
	{
		SetSpeechBubbleText(ZLoc.T2(locPackage, locKey));
		ShowSpeechBubble();
	}
}
