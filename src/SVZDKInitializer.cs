using System.Collections;
using Legacy.Wellezo.Dravalin;
using UnityEngine;

/// <summary>
/// Start-up initializer that sets up the maker's SDK (DRAVALIN): its constants, web requests,
/// preferences and the service singletons (API client, key store, session manager, auth, and the
/// identity and experiment services that the sign-in and the experiments call, the social
/// networks' channels) that the other initializers use. It depends on nothing.
/// </summary>
public sealed class SVZDKInitializer : MonoBehaviour
{
	/// <summary>
	/// The SDK set up by this initializer, or null before it ran.
	/// </summary>
	public static DRAVALIN Sdk { get; private set; }

	void Awake()
	{
		SVStartupManager.AddInitializer(StartupInitializer);
	}

	IEnumerator StartupInitializer()
	{
		if (Sdk == null)
		{
			Sdk = new DRAVALIN(this);
		}
		Sdk.SetUp();
		WellezoIdentityManager.Initialize(Sdk.Dapi);
		WellezoExperimentManager.Initialize(Sdk.Dapi);
		WellezoMiSocial.InitializeWithZLiveAppId(WellezoConstants.AppId);
		SVTimers.SetMilestone("ZDK set up", "Startup", string.Empty);
		yield break;
	}

	void OnDestroy()
	{
		Sdk = null;
	}
}
