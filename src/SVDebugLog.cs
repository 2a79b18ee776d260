using UnityEngine;

/// <summary>
/// Remote diagnostics. The log service is out of reach, so each report goes to the console log
/// with its tag and detail.
/// </summary>
public static class SVDebugLog
{
	/// <summary>
	/// The reports that are sampled one by one, each under its own id.
	/// </summary>
	public enum SplunkSampleId
	{
		GiftRequestPanel_OnClickSend_Destroyed,
		GiftRequestPanel_OnClickSend_FinishFail,
		GiftRequestPanel_OnClickSend_FinishNoTimeout,
		GiftRequestPanel_OnClickSend_TimeoutRunning,
		GiftRequestPanel_OnSendTimeout,
		GraphConnection_SetFriendData,
		ItemRemovedFromBoard,
		SendGiftsPanel_RequestCallback_Friends,
		SendGiftsPanel_RequestCallback_Request,
		SendGiftsPanel_RequestCallback_Send,
		SocialGifting_Logs,
		WellezoMiSocial_CacheFriends,
		WellezoMiSocial_GetPlayed_Error,
		WellezoMiSocial_GetPlayed_Session,
		WellezoMiSocial_GetPlayerIds_Exception,
		WellezoMiSocial_GetPlayerIds_Session
	}

	/// <summary>
	/// Reports a message with an optional tag and detail.
	/// </summary>
	public static void SplunkLog(string message, string tag = "", string detail = "")
	{
		Debug.LogWarning(Format(message, tag, detail));
	}

	/// <summary>
	/// Reports a message that the service keeps only a sample of.
	/// </summary>
	public static void SplunkLogSampled(string message, string tag = "", string detail = "")
	{
		SplunkLog(message, tag, detail);
	}

	/// <summary>
	/// Reports a message sampled under its own id.
	/// </summary>
	public static void SplunkLogDynamicSampled(string message, string tag, string detail, SplunkSampleId sampleId)
	{
		SplunkLog(message, string.IsNullOrEmpty(tag) ? sampleId.ToString() : tag, detail);
	}

	static string Format(string message, string tag, string detail)
	{
		string line = string.IsNullOrEmpty(tag) ? message : "[" + tag + "] " + message;
		if (!string.IsNullOrEmpty(detail))
		{
			line += " " + detail;
		}
		return line;
	}
}
