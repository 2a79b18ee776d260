using System;
using System.Collections;
using Legacy.Wellezo.Dravalin;
using UnityEngine;

/// <summary>
/// Start-up initializer that signs the device in (the SDK's anonymous device session) once the
/// SDK is set up. The session's player id becomes the game's player id; a session for another
/// player than the stored one is reported as a mismatch. Without an answer within the timeout, or
/// with an error, the game goes on without a session. AuthAction is raised when it is done.
/// </summary>
public sealed class SVWellezoAuthInitializer : MonoBehaviour
{
	const float kTimeoutSeconds = 10f;

	/// <summary>
	/// How the sign-in ended.
	/// </summary>
	public enum ErrorCode
	{
		None,
		Failed,
		Timeout,
		Mismatch
	}

	/// <summary>
	/// Raised when the sign-in is done, whatever its end.
	/// </summary>
	public static event Action AuthAction;

	/// <summary>
	/// How the last sign-in ended.
	/// </summary>
	public static ErrorCode errorCode = ErrorCode.None;

	void Awake()
	{
		SVStartupManager.AddInitializer(StartupInitializer, typeof(SVZDKInitializer));
	}

	IEnumerator StartupInitializer()
	{
		bool done = false;
		WellezoUsersession session = null;
		string error = null;
		WellezoAuth.Authenticate((data, errorMessage) =>
		{
			session = data;
			error = errorMessage;
			done = true;
		});

		float deadline = Time.time + kTimeoutSeconds;
		while (!done && Time.time < deadline)
		{
			yield return null;
		}

		if (!done)
		{
			errorCode = ErrorCode.Timeout;
		}
		else if (session == null || string.IsNullOrEmpty(session.PlayerId))
		{
			errorCode = ErrorCode.Failed;
		}
		else if (SVGameManager.PlayerID != 0 && SVGameManager.PlayerIDString != session.PlayerId)
		{
			errorCode = ErrorCode.Mismatch;
		}
		else
		{
			errorCode = ErrorCode.None;
			SVGameManager.SetPlayerId(session.PlayerId);
		}

		Debug.Log("SVWellezoAuthInitializer: " + (errorCode == ErrorCode.None ? "signed in as player " + session.PlayerId : "no session (" + errorCode + (error != null ? ": " + error : string.Empty) + ")"));
		if (errorCode == ErrorCode.None)
		{
			TormeVexNotifications.RaiseAuthenticate(session, true);
		}
		if (AuthAction != null)
		{
			AuthAction();
		}
	}
}
