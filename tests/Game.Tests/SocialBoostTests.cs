using System.Linq;
using UnityEngine;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using Xunit;

/// <summary>
/// The rules the alliance-wide boosts rest on, from the start, the server stand-in answering:
/// an alliance holds at most five boosts (the server refuses one more and the scroll comes back;
/// once the player's market shows five, the game refuses itself without spending), a boost
/// cancelled while another of its kind runs in the alliance stays on through the other, and the
/// boosts end for a player who leaves the alliance.
/// </summary>
public class SocialBoostTests : GameTest
{
	const string kScroll = "BoostScroll_SellWheat";

	/// <summary>
	/// Makes the player the leader of a new alliance, once the game's own question for the
	/// player's alliance is answered, and waits for the first read of the alliance's market.
	/// </summary>
	internal static void JoinNewAlliance()
	{
		bool refreshed = false;
		AllianceManager.RefreshCurrentAlliance(() => refreshed = true);
		Assert.True(EngineLoop.RunUntil(() => refreshed, kMaxFrames), "the player's alliance was not asked for");
		int marketReads = 0;
		AllianceMarketV2Manager.Refreshed += () => marketReads++;
		CreateAlliance("Boosters");
		Assert.True(EngineLoop.RunUntil(() => marketReads > 0, kMaxFrames), "the new alliance's market was not read");
	}

	static SocialBoostManager.ActivationResult Send()
	{
		SocialBoostManager.ActivationResult? result = null;
		SocialBoostManager.Instance.SendBoostToAlliance(kScroll, r => result = r);
		Assert.True(EngineLoop.RunUntil(() => result != null, kMaxFrames), "the boost got no answer");
		return result.Value;
	}

	static void ReadMarket()
	{
		int reads = 0;
		AllianceMarketV2Manager.Refreshed += () => reads++;
		AllianceMarketV2Manager.Instance.Refresh();
		Assert.True(EngineLoop.RunUntil(() => reads > 0, kMaxFrames), "the alliance's market was not read");
	}

	/// <summary>
	/// With too few coins the boosts shop's bottle offers the buy-through dialog, whose close
	/// spends nothing; its buy pays the missing coins in cash and the bottle is bought, and once the boosts panel is closed the bottle
	/// opens in the collect dialog (a tap shows its scroll, the next takes it, done closes it); the
	/// shop then shows the bottle's buy cooldown in place of its buy button.
	/// </summary>
	[Fact]
	public void BottleBoughtOpensInTheCollectDialogAndCoolsDown()
	{
		StartGame();
		JoinNewAlliance();
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		currency.Add("coin", 4, "saved");
		Tap(Shown("AddBoostButton"));
		Tap(Shown("GetMoreButton"));
		Tap(Shown("SocialBoostBuy(Clone)").transform.Find("Card0/BuyButton").gameObject);
		Tap(Shown("SocialBoostBuyConfirm(Clone)").transform.Find("BuyButton").gameObject);
		Tap(Shown("BuyThroughDialog(Clone)").transform.Find("CloseButton").gameObject);
		EngineLoop.RunSeconds(1);
		Assert.Null(Shown("BuyThroughDialog(Clone)"));
		Assert.Equal(4, currency.GetCount("coin"));
		Assert.Equal(0, currency.GetCount(kScroll));

		currency.Add("cash", 7, "saved");
		Tap(Shown("SocialBoostBuyConfirm(Clone)").transform.Find("BuyButton").gameObject);
		GameObject buyThrough = Shown("BuyThroughDialog(Clone)");
		Assert.Equal("6", buyThrough.transform.Find("BuyButton/Cost").GetComponent<UILabel>().text);
		Tap(buyThrough.transform.Find("BuyButton").gameObject);
		EngineLoop.RunSeconds(1);
		Assert.Null(Shown("BuyThroughDialog(Clone)"));
		Assert.Equal(1, currency.GetCount("cash"));
		Assert.Equal(0, currency.GetCount("coin"));
		Assert.Equal(1, currency.GetCount(kScroll));
		// The boosts panel closed and the club's notification prompt declined, the bottle opens.
		Tap(Shown("CommunityDialog(Clone)").transform.Find("CloseButton").gameObject);
		Tap(Shown("PushNotifSoftPrompt(Clone)").transform.Find("DeclineButton").gameObject);
		EngineLoop.RunSeconds(1);
		GameObject collect = Shown("SocialBoostsCollect(Clone)");
		Tap(collect.transform.Find("Bottle").gameObject);
		EngineLoop.RunSeconds(1);
		Assert.Equal("Wheat sale scroll", collect.transform.Find("Card/Name").GetComponent<UILabel>().text);
		Tap(collect.transform.Find("Bottle").gameObject);
		EngineLoop.RunSeconds(1);
		Tap(collect.transform.Find("DoneButton").gameObject);
		EngineLoop.RunSeconds(1);
		Assert.Null(Shown("SocialBoostsCollect(Clone)"));

		Tap(Shown("AddBoostButton"));
		Tap(Shown("GetMoreButton"));
		Transform card = Shown("SocialBoostBuy(Clone)").transform.Find("Card0");
		Assert.False(card.Find("BuyButton").gameObject.activeSelf);
		Assert.StartsWith("Next bottle in ", card.Find("Cooldown").GetComponent<UILabel>().text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Five boosts fill the alliance's slots: a sixth sent before the player's market shows them
	/// is refused by the server and its scroll given back; once the market shows five, the game
	/// refuses it without asking and the scroll stays.
	/// </summary>
	[Fact]
	public void SixthBoostIsRefusedAndItsScrollKept()
	{
		StartGame();
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		currency.Add(kScroll, 6, "earned");
		JoinNewAlliance();
		for (int i = 0; i < 5; i++)
		{
			Assert.Equal(SocialBoostManager.ActivationResult.Success, Send());
		}
		Assert.Equal(1, currency.GetCount(kScroll));

		Assert.Equal(SocialBoostManager.ActivationResult.TooManyActive, Send());
		Assert.Equal(1, currency.GetCount(kScroll));

		ReadMarket();
		Assert.Equal(5, SocialBoostManager.Instance.GetActiveMarketBoosts().Count());
		Assert.False(SocialBoostManager.Instance.CanActivateBoost());
		Assert.Equal(SocialBoostManager.ActivationResult.TooManyActive, Send());
		Assert.Equal(1, currency.GetCount(kScroll));
	}

	/// <summary>
	/// Two boosts of one kind run in the alliance: cancelling the one applied hands the boost on
	/// to the other, so wheat still sells for more; once the other is cancelled too, none of its
	/// kind is left and the boost ends.
	/// </summary>
	[Fact]
	public void CancelledBoostStaysOnThroughAnotherOfItsKindUntilNoneIsLeft()
	{
		StartGame();
		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		currency.Add(kScroll, 2, "earned");
		JoinNewAlliance();
		Assert.Equal(SocialBoostManager.ActivationResult.Success, Send());
		Assert.Equal(SocialBoostManager.ActivationResult.Success, Send());
		ReadMarket();
		SocialBoostConfig config = (SocialBoostConfig)DynamicBoostManager.Instance.GetConfigFromItem(kScroll);
		Assert.True(config.IsBoostActive());
		MarketV2EntityBoost first = config.MarketItem;

		SocialBoostManager.Instance.CancelBoost(first);
		Assert.True(config.IsBoostActive());
		Assert.NotNull(config.MarketItem);
		Assert.NotEqual(first.ParentItem.MarketId, config.MarketItem.ParentItem.MarketId);
		Assert.Equal(12, BoostManager.ApplyBoost(10, BoostModifierType.BonusSellCoins, "wheat"));

		SocialBoostManager.Instance.CancelBoost(config.MarketItem);
		Assert.False(config.IsBoostActive());
		Assert.Equal(10, BoostManager.ApplyBoost(10, BoostModifierType.BonusSellCoins, "wheat"));
	}

	/// <summary>
	/// The alliance's boosts end for a player who leaves it.
	/// </summary>
	[Fact]
	public void LeavingTheAllianceEndsItsBoosts()
	{
		StartGame();
		SVPlayer.Instance.GetInventory("currency").Add(kScroll, 1, "earned");
		JoinNewAlliance();
		Assert.Equal(SocialBoostManager.ActivationResult.Success, Send());
		ReadMarket();
		BoostConfig config = DynamicBoostManager.Instance.GetConfigFromItem(kScroll);
		Assert.True(config.IsBoostActive());

		bool left = false;
		AllianceManager.CurrentAlliance.Leave(result => left = result.Result == Legacy.Wellezo.Dravalin.GuildsV2.Result.Success);
		Assert.True(EngineLoop.RunUntil(() => left, kMaxFrames), "the player did not leave the alliance");
		Assert.False(config.IsBoostActive());
		Assert.Equal(10, BoostManager.ApplyBoost(10, BoostModifierType.BonusSellCoins, "wheat"));
	}
}
