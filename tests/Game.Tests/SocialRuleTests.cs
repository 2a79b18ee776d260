using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the social features rest on, on the parts of the social code in the build: the tweet
/// order of the birdhouse (each tweet once a round, the same order for the same seed), the
/// profile picture cache (one download a picture, kept while shown), and the pushed chat messages
/// (one entry a message id, another game's kept out).
/// </summary>
public class SocialRuleTests : IDisposable
{
	readonly string _dataPath;

	public SocialRuleTests()
	{
		EngineLoop.Reset();
		_dataPath = Path.Combine(Path.GetTempPath(), "p06-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataPath);
		EngineLoop.DataPath = _dataPath;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		EngineLoop.DataPath = null;
		try
		{
			Directory.Delete(_dataPath, true);
		}
		catch (IOException)
		{
		}
	}

	/// <summary>
	/// The birdhouse tweets in turn: a round gives every tweet once, and the same seed and
	/// position give the same next tweet, so the order survives a restart.
	/// </summary>
	[Fact]
	public void TweetOrderGivesEachTweetOnceARoundAndRepeatsForTheSameSeed()
	{
		const int length = 7;
		HashSet<int> round = new HashSet<int>();
		for (int position = 0; position < length; position++)
		{
			int next = new FullCycle(42, length, position, true).NextInt(1);
			Assert.InRange(next, 0, length - 1);
			Assert.True(round.Add(next), "tweet " + next + " came twice in one round");
			Assert.Equal(next, new FullCycle(42, length, position, true).NextInt(1));
		}
		Assert.Equal(length, round.Count);

		FullCycle cycle = new FullCycle(42, length, 0, true);
		List<int> twoRounds = new List<int>();
		for (int i = 0; i < 2 * length; i++)
		{
			twoRounds.Add(cycle.NextInt(1));
		}
		Assert.Equal(twoRounds.GetRange(0, length), twoRounds.GetRange(length, length));
	}

	/// <summary>
	/// Friends' pictures in the lists and the visit HUD: one handle a picture, shared by
	/// every view showing it; an empty address has none.
	/// </summary>
	[Fact]
	public void ProfilePicturesShareOneHandleAPicture()
	{
		SVSocialPictureCache.Handle first = SVSocialPictureCache.Handle.GetHandle("http://pictures.invalid/p06-a.png");
		Assert.Same(first, SVSocialPictureCache.Handle.GetHandle("http://pictures.invalid/p06-a.png"));
		Assert.NotSame(first, SVSocialPictureCache.Handle.GetHandle("http://pictures.invalid/p06-b.png"));
		Assert.Null(SVSocialPictureCache.Handle.GetHandle(string.Empty));
		Assert.False(first.IsLoadComplete());
	}

	static SVConversationMessage Pushed(string conversationId, long messageId, string appId, string text, string metaValue)
	{
		string body = "{\"conversationID\":\"" + conversationId + "\",\"messageID\":" + messageId + ",\"creationTime\":" + messageId
			+ ",\"text\":\"" + text + "\",\"zid\":\"4321\",\"meta\":{\"state\":\"" + metaValue + "\"}}";
		Dictionary<string, object> json = new Dictionary<string, object> { { "fromzid", "4321" }, { "msg", body } };
		if (appId != null)
		{
			json["appid"] = appId;
		}
		return SVConversationMessage.FromZoomJSON(json);
	}

	/// <summary>
	/// Alliance chat, messages pushed while it is open: a message is kept once a message
	/// id; pushed again (a help request answered) only its meta changes and it is announced as
	/// updated, not received; a message of another game stays out of the conversation.
	/// </summary>
	[Fact]
	public void PushedMessageIsKeptOnceAnIdAndOtherGamesStayOut()
	{
		string id = "p06-push-" + Guid.NewGuid().ToString("N");
		List<SVConversationMessage> received = new List<SVConversationMessage>();
		List<SVConversationMessage> updated = new List<SVConversationMessage>();
		SVConversationInfo.ConversationMessageReceived onReceived = m => received.Add(m);
		Action<SVConversationMessage> onUpdated = m => updated.Add(m);
		SVConversationInfo.OnConversationMessageReceived += onReceived;
		SVConversationInfo.OnConversationMessageUpdated += onUpdated;
		try
		{
			SVConversationInfo.ZoomMessageReceived(Pushed(id, 1, null, "need wheat", "open"));
			SVConversationInfo.ZoomMessageReceived(Pushed(id, 1, null, "need wheat", "filled"));
			SVConversationInfo.ZoomMessageReceived(Pushed(id, 2, "another-game", "elsewhere", "open"));
		}
		finally
		{
			SVConversationInfo.OnConversationMessageReceived -= onReceived;
			SVConversationInfo.OnConversationMessageUpdated -= onUpdated;
		}

		SVConversationMessage kept = Assert.Single(SVConversationInfo.Get(id).ReceivedMessages);
		Assert.Equal("need wheat", kept.Text);
		Assert.Equal("4321", kept.FromZid);
		Assert.Equal("filled", kept.Meta["state"]);
		Assert.Same(kept, Assert.Single(received));
		Assert.Same(kept, Assert.Single(updated));
	}
}
