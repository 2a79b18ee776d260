using UnityEngine;
using Xunit;

public class P06TapTests : GameTest
{
	static GameObject OpenSocialCenter()
	{
		for (int i = 0; i < 10; i++)
		{
			Tap(Shown("ButtonOpenNeighborBar"));
			EngineLoop.Run(5);
			GameObject center = Shown("SocialCenterDialog(Clone)");
			if (center != null)
			{
				return center;
			}
			System.Console.WriteLine(Legacy.Wellezo.Dravalin.WellezoMiSocialFacebook.FBFriendsRequestCount + " dialogs: " + string.Join(",", System.Linq.Enumerable.Select(SVUIManager.Instance.GetOpenDialogs(), d => d.name)));
			Tap(Shown("GenericDialog(Clone)").transform.Find("Button").gameObject);
			EngineLoop.RunSeconds(2);
		}
		return null;
	}

	[Fact]
	public void Explore()
	{
		StartGame();
		Assert.NotNull(OpenSocialCenter());
		Tap(Shown("InboxTab"));
		Assert.Empty(EngineLoop.Exceptions);
		Tap(Shown("BuddiesTab"));
		Tap(Shown("InviteFriendsButton"));
		System.Console.WriteLine("after invite: " + Invitesv2Manager.Instance.Invitesv2ExperimentIsOn + " " + string.Join(",", System.Linq.Enumerable.Select(SVUIManager.Instance.GetOpenDialogs(), d => d.name)));
		foreach (var e in EngineLoop.Exceptions) System.Console.WriteLine("EXC " + e);
		Assert.NotNull(Shown("SocialCenterInviteFriendsDialog(Clone)"));
		Assert.Empty(EngineLoop.Exceptions);
	}
}
