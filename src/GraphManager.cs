using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using Wellezo.Core.Tasks;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Graph;

/// <summary>
/// The player's friend graph: friends, invites both ways, blocked players, friend codes and the
/// recommended friends. Requests go to the graph service of DRAVALINPackageManager.Graph; the
/// answers are kept here and callers are called back on the main thread.
/// </summary>
public class GraphManager : MonoBehaviour
{
	/// <summary>
	/// Why another player is worth recommending as a friend; kept with the recommendation.
	/// </summary>
	public enum FriendReason
	{
		VIEWED_PROFILE,
		COMPETED_WITH,
		COMPETING_WITH,
		SEEN_RANDOMLY,
		VISITED,
		I_HELPED,
		HELPED_ME,
		I_LIKE,
		LIKES_ME
	}

	/// <summary>
	/// Providers of a better rank are asked first for recommendations.
	/// </summary>
	public enum RecommendationProviderRank
	{
		BASIC,
		FILLER
	}

	/// <summary>
	/// The most friends a player can have.
	/// </summary>
	public const int MaxNumFriends = 100;

	/// <summary>
	/// How many top friends are kept in the player's summary.
	/// </summary>
	public const int MaxTopFriends = 10;

	public static GraphManager Instance { get; private set; }

	/// <summary>
	/// Raised when the friends list or an invite list changed.
	/// </summary>
	public static event Action OnFriendsListUpdated;

	/// <summary>
	/// Raised for each interaction with another player that makes them a friend candidate: pid,
	/// reason, extra data.
	/// </summary>
	public static event Action<string, FriendReason, string> OnFriendableInteraction;

	public FriendManager Friends { get; private set; }

	public InviteManager Invites { get; private set; }

	public BlockManager Blocks { get; private set; }

	public FriendCodeManager FriendCodes { get; private set; }

	public RecommendedFriendManager Recommended { get; private set; }

	/// <summary>
	/// Actions queued by service callbacks (any thread), run on the next frame.
	/// </summary>
	private readonly Queue<Action> _mainThreadActions = new Queue<Action>();

	private void Awake()
	{
		Instance = this;
		Friends = new FriendManager(this);
		Invites = new InviteManager(this);
		Blocks = new BlockManager(this);
		FriendCodes = new FriendCodeManager();
		Recommended = new RecommendedFriendManager();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Update()
	{
		while (true)
		{
			Action action;
			lock (_mainThreadActions)
			{
				if (_mainThreadActions.Count == 0)
				{
					break;
				}
				action = _mainThreadActions.Dequeue();
			}
			action();
		}
	}

	/// <summary>
	/// The graph service, or null when the services are not available.
	/// </summary>
	public static GraphServiceBase Service
	{
		get
		{
			GraphPackageBase graph = DRAVALINPackageManager.Graph;
			return graph != null ? graph.Service : null;
		}
	}

	public static bool ShouldUseGraphService()
	{
		return Instance != null;
	}

	public static bool CheckGraphServiceAvailable()
	{
		return ShouldUseGraphService() && Service != null;
	}

	public static bool IsAtFriendMax()
	{
		return Instance != null && Instance.Friends.GetNumFriends() >= MaxNumFriends;
	}

	/// <summary>
	/// True when invites can be sent: the service is there and the friends list is not full.
	/// Otherwise the player is told why, with the given title and message when they are set.
	/// </summary>
	public static bool VerifyAbleToSendInvites(Action onClose = null, string title = "", string message = "")
	{
		string reason = null;
		if (!CheckGraphServiceAvailable())
		{
			reason = "SocialCenter_NotConnected";
		}
		else if (IsAtFriendMax())
		{
			reason = "SocialCenter_FriendMax";
		}

		if (reason == null)
		{
			return true;
		}

		string shownTitle = string.IsNullOrEmpty(title) ? ZLoc.T("Dialogs", reason + "_Title", null) : title;
		string shownMessage = string.IsNullOrEmpty(message) ? ZLoc.T("Dialogs", reason + "_Description", null) : message;
		ToasterHelper.ShowInfoToaster(shownTitle + "\n" + shownMessage, 3f);
		if (onClose != null)
		{
			onClose();
		}
		return false;
	}

	public static void RaiseFriendableInteraction(string pid, FriendReason reason, string extraData = null)
	{
		if (string.IsNullOrEmpty(pid) || SocialManager.IsMe(pid))
		{
			return;
		}
		if (Instance != null)
		{
			Instance.Recommended.RecordInteraction(pid, reason, extraData);
		}
		if (OnFriendableInteraction != null)
		{
			OnFriendableInteraction(pid, reason, extraData);
		}
	}

	public static void RaiseFriendsListUpdated()
	{
		if (OnFriendsListUpdated != null)
		{
			OnFriendsListUpdated();
		}
	}

	public bool IsAlreadyFriend(string pid)
	{
		return Friends.IsFriend(pid);
	}

	public List<string> GetFriendPids()
	{
		List<string> pids = new List<string>();
		foreach (GraphFriend friend in Friends.All)
		{
			pids.Add(friend.PlayerId);
		}
		return pids;
	}

	/// <summary>
	/// The friends whose game data is known.
	/// </summary>
	public List<Friend> GetFriendsAsFriends()
	{
		List<Friend> friends = new List<Friend>();
		foreach (GraphFriend friend in Friends.All)
		{
			if (friend.FriendData != null)
			{
				friends.Add(friend.FriendData);
			}
		}
		return friends;
	}

	/// <summary>
	/// Sends a friend invite to the player whose friend code this is.
	/// </summary>
	public void InviteFriendWithCode(string code, Action<bool, SendInviteResult> callback)
	{
		string pid = FriendCodeManager.PidFromCode(code);
		if (string.IsNullOrEmpty(pid) || SocialManager.IsMe(pid))
		{
			if (callback != null)
			{
				callback(false, null);
			}
			return;
		}
		Invites.SendFriendInvite(pid, callback);
	}

	/// <summary>
	/// Runs the action on the main thread at the next frame.
	/// </summary>
	internal void RunOnMainThread(Action action)
	{
		lock (_mainThreadActions)
		{
			_mainThreadActions.Enqueue(action);
		}
	}

	/// <summary>
	/// Calls the service; with no service the failure is reported at once.
	/// </summary>
	internal void Call<T>(Func<GraphServiceBase, Task<T>> request, Action<T> done) where T : Wellezo.Core.Util.Result
	{
		GraphServiceBase service = Service;
		if (service == null)
		{
			done(null);
			return;
		}
		request(service).Callback(delegate(Task<T> task)
		{
			T result = task.IsFaulted || task.IsCanceled ? null : task.Result;
			RunOnMainThread(delegate { done(result); });
		});
	}

	internal static bool Succeeded(Wellezo.Core.Util.Result result)
	{
		return result != null && result.IsSuccessful;
	}

	/// <summary>
	/// The friends (friend bonds) of the player.
	/// </summary>
	public class FriendManager
	{
		/// <summary>
		/// Raised once the friends list was first fetched.
		/// </summary>
		public static event Action OnFullyInitialized;

		private readonly GraphManager _owner;
		private readonly List<GraphFriend> _friends = new List<GraphFriend>();
		private bool _initialized;

		public FriendManager(GraphManager owner)
		{
			_owner = owner;
		}

		public IEnumerable<GraphFriend> All
		{
			get { return _friends; }
		}

		public bool IsInitialized()
		{
			return _initialized;
		}

		public int GetNumFriends()
		{
			return _friends.Count;
		}

		public bool IsFriend(string pid)
		{
			return _friends.Exists(f => f.PlayerId == pid);
		}

		/// <summary>
		/// Replaces the list with the service's friend bonds.
		/// </summary>
		public void Refresh(Action<bool> callback = null)
		{
			_owner.Call(s => s.GetBonds(BondType.Friend), delegate(BondsResult result)
			{
				bool ok = Succeeded(result);
				if (ok)
				{
					List<GraphFriend> friends = new List<GraphFriend>();
					foreach (Bond bond in result.Hits)
					{
						friends.Add(new GraphFriend(bond));
					}
					SetFriends(friends);
				}
				if (callback != null)
				{
					callback(ok);
				}
			});
		}

		/// <summary>
		/// Keeps these friends; the first time, the manager counts as initialized.
		/// </summary>
		public void SetFriends(IEnumerable<GraphFriend> friends)
		{
			_friends.Clear();
			_friends.AddRange(friends);
			LoadFriendData(_friends);
			bool first = !_initialized;
			_initialized = true;
			RaiseFriendsListUpdated();
			if (first && OnFullyInitialized != null)
			{
				OnFullyInitialized();
			}
		}

		public void AddFriend(GraphFriend friend)
		{
			if (!IsFriend(friend.PlayerId))
			{
				_friends.Add(friend);
				LoadFriendData(new GraphFriend[] { friend });
				RaiseFriendsListUpdated();
			}
		}

		/// <summary>
		/// Gives each friend without game data the data the game keeps of that player, or asks for
		/// it (the player's summary) when it keeps none; the friends list is told of its answer.
		/// </summary>
		internal static void LoadFriendData(IEnumerable<GraphConnection> friends)
		{
			foreach (GraphConnection friend in friends)
			{
				if (friend.FriendData == null && !friend.SetFriendData())
				{
					GraphConnection asked = friend;
					Action answered = null;
					answered = delegate
					{
						asked.OnFriendDataRefreshed -= answered;
						RaiseFriendsListUpdated();
					};
					asked.OnFriendDataRefreshed += answered;
					asked.ForceRefreshFriendData();
				}
			}
		}

		public void DeleteFriend(string pid, Action<bool> callback)
		{
			_owner.Call(s => s.DeleteBond(new Pid(pid), BondType.Friend), delegate(BondResult result)
			{
				bool ok = Succeeded(result);
				if (ok)
				{
					_friends.RemoveAll(f => f.PlayerId == pid);
					RaiseFriendsListUpdated();
				}
				if (callback != null)
				{
					callback(ok);
				}
			});
		}
	}

	/// <summary>
	/// Friend invites the player sent and received.
	/// </summary>
	public class InviteManager
	{
		private readonly GraphManager _owner;
		private readonly List<GraphOutgoingInvite> _outgoing = new List<GraphOutgoingInvite>();
		private readonly List<GraphIncomingInvite> _incoming = new List<GraphIncomingInvite>();

		public InviteManager(GraphManager owner)
		{
			_owner = owner;
		}

		public IEnumerable<GraphOutgoingInvite> Outgoing
		{
			get { return _outgoing; }
		}

		public IEnumerable<GraphIncomingInvite> Incoming
		{
			get { return _incoming; }
		}

		public bool SentInviteTo(string pid)
		{
			return _outgoing.Exists(i => i.PlayerId == pid);
		}

		public bool HasInviteFrom(string pid)
		{
			return _incoming.Exists(i => i.PlayerId == pid);
		}

		/// <summary>
		/// Takes the friend invites other players sent from the service, with their senders' data.
		/// </summary>
		public void Refresh()
		{
			_owner.Call(s => s.GetInvites(BondType.Friend, Direction.Incoming), delegate(CombinedInvitesResult result)
			{
				if (Succeeded(result))
				{
					foreach (IncomingInvite invite in result.IncomingInvites)
					{
						AddIncoming(new GraphIncomingInvite(invite));
					}
					FriendManager.LoadFriendData(_incoming);
				}
			});
		}

		public void AddIncoming(GraphIncomingInvite invite)
		{
			if (!HasInviteFrom(invite.PlayerId))
			{
				_incoming.Add(invite);
				RaiseFriendsListUpdated();
			}
		}

		/// <summary>
		/// Sends a friend invite; an accepted invite (the other player had invited us) makes a
		/// friend, otherwise the invite is kept as outgoing.
		/// </summary>
		public void SendFriendInvite(string pid, Action<bool, SendInviteResult> callback)
		{
			_owner.Call(s => s.SendInvite(new Pid(pid), BondType.Friend), delegate(SendInviteResult result)
			{
				bool ok = Succeeded(result);
				if (ok)
				{
					if (result.State == InviteState.Bonded || HasInviteFrom(pid))
					{
						_incoming.RemoveAll(i => i.PlayerId == pid);
						_owner.Friends.AddFriend(new GraphFriend(new Bond(new Pid(pid), BondType.Friend, DateTime.UtcNow, null)));
					}
					else if (!SentInviteTo(pid))
					{
						_outgoing.Add(new GraphOutgoingInvite(new OutgoingInvite(new Pid(pid), BondType.Friend, DateTime.UtcNow)));
					}
					RaiseFriendsListUpdated();
				}
				if (callback != null)
				{
					callback(ok, result);
				}
			});
		}

		public void RejectIncomingInvite(string pid, Action<bool> callback)
		{
			_owner.Call(s => s.DiscardIncomingInvite(new Pid(pid), BondType.Friend), delegate(DiscardIncomingInviteResult result)
			{
				bool ok = Succeeded(result);
				if (ok)
				{
					_incoming.RemoveAll(i => i.PlayerId == pid);
					RaiseFriendsListUpdated();
				}
				if (callback != null)
				{
					callback(ok);
				}
			});
		}

		public void CancelOutgoingInvite(string pid, Action<bool> callback)
		{
			_owner.Call(s => s.DiscardOutgoingInvite(new Pid(pid), BondType.Friend), delegate(DiscardOutgoingInviteResult result)
			{
				bool ok = Succeeded(result);
				if (ok)
				{
					_outgoing.RemoveAll(i => i.PlayerId == pid);
					RaiseFriendsListUpdated();
				}
				if (callback != null)
				{
					callback(ok);
				}
			});
		}
	}

	/// <summary>
	/// Players the player blocked.
	/// </summary>
	public class BlockManager
	{
		private readonly GraphManager _owner;
		private readonly HashSet<string> _blocked = new HashSet<string>();

		public BlockManager(GraphManager owner)
		{
			_owner = owner;
		}

		public bool IsBlocked(string pid)
		{
			return _blocked.Contains(pid);
		}

		/// <summary>
		/// Blocking also drops the friend and the invites with that player.
		/// </summary>
		public void BlockPid(string pid, Action<bool, BlockPlayerResult> callback)
		{
			_owner.Call(s => s.BlockPlayer(new Pid(pid)), delegate(BlockPlayerResult result)
			{
				bool ok = Succeeded(result);
				if (ok)
				{
					_blocked.Add(pid);
					_owner.Friends.SetFriends(new List<GraphFriend>(_owner.Friends.All).FindAll(f => f.PlayerId != pid));
				}
				if (callback != null)
				{
					callback(ok, result);
				}
			});
		}

		public void UnblockPid(string pid, Action<bool> callback)
		{
			_owner.Call(s => s.UnblockPlayer(new Pid(pid)), delegate(BlockDatumResult result)
			{
				bool ok = Succeeded(result);
				if (ok)
				{
					_blocked.Remove(pid);
					RaiseFriendsListUpdated();
				}
				if (callback != null)
				{
					callback(ok);
				}
			});
		}
	}

	/// <summary>
	/// A friend code is the player id shown in groups of four digits; entering it back gives the
	/// player id.
	/// </summary>
	public class FriendCodeManager
	{
		private const int GroupSize = 4;

		public string GetMyDisplayFriendCode()
		{
			return CodeFromPid(SVGameManager.PlayerID.ToStringInvariant());
		}

		public static string CodeFromPid(string pid)
		{
			if (string.IsNullOrEmpty(pid))
			{
				return string.Empty;
			}
			StringBuilder code = new StringBuilder();
			for (int i = 0; i < pid.Length; i++)
			{
				if (i > 0 && (pid.Length - i) % GroupSize == 0)
				{
					code.Append('-');
				}
				code.Append(pid[i]);
			}
			return code.ToString();
		}

		/// <summary>
		/// The digits of the code; null when it holds anything but digits, spaces and dashes.
		/// </summary>
		public static string PidFromCode(string code)
		{
			if (string.IsNullOrEmpty(code))
			{
				return null;
			}
			StringBuilder pid = new StringBuilder();
			foreach (char c in code)
			{
				if (char.IsDigit(c))
				{
					pid.Append(c);
				}
				else if (c != '-' && c != ' ')
				{
					return null;
				}
			}
			return pid.Length > 0 ? pid.ToString() : null;
		}
	}

	/// <summary>
	/// Recommended friends: from the players the player interacted with, and from the providers
	/// registered by rank.
	/// </summary>
	public class RecommendedFriendManager
	{
		private readonly Dictionary<IRecommendedFriendProvider, RecommendationProviderRank> _providers = new Dictionary<IRecommendedFriendProvider, RecommendationProviderRank>();
		private readonly Dictionary<string, GraphRecommendedFriend> _interactions = new Dictionary<string, GraphRecommendedFriend>();

		public void RegisterRecommendedFriendProvider(IRecommendedFriendProvider provider, RecommendationProviderRank rank)
		{
			_providers[provider] = rank;
		}

		public void UnregisterRecommendedFriendProvider(IRecommendedFriendProvider provider)
		{
			_providers.Remove(provider);
		}

		public void RecordInteraction(string pid, FriendReason reason, string extraData)
		{
			GraphRecommendedFriend friend;
			if (_interactions.TryGetValue(pid, out friend))
			{
				friend.InteractionCount++;
				friend.RecommendationReason = reason;
			}
			else
			{
				friend = new GraphRecommendedFriend(pid, reason) { InteractionCount = 1 };
				_interactions[pid] = friend;
			}
			friend.EventTimestamp = SVTime.CurrentUnix();
			friend.ExtraData = extraData;
		}

		/// <summary>
		/// The recommendations, interactions first (most interactions first), then the ready
		/// providers by rank; no friends, no one twice, not the player.
		/// </summary>
		public List<GraphRecommendedFriend> GetRecommendedFriends()
		{
			List<GraphRecommendedFriend> result = new List<GraphRecommendedFriend>();
			HashSet<string> seen = new HashSet<string>();
			List<GraphRecommendedFriend> interacted = new List<GraphRecommendedFriend>(_interactions.Values);
			interacted.Sort((a, b) => b.InteractionCount.CompareTo(a.InteractionCount));
			AddRecommendations(result, seen, interacted);
			List<KeyValuePair<IRecommendedFriendProvider, RecommendationProviderRank>> providers = new List<KeyValuePair<IRecommendedFriendProvider, RecommendationProviderRank>>(_providers);
			providers.Sort((a, b) => a.Value.CompareTo(b.Value));
			foreach (KeyValuePair<IRecommendedFriendProvider, RecommendationProviderRank> provider in providers)
			{
				if (provider.Key.IsReadyToRecommendFriends())
				{
					AddRecommendations(result, seen, provider.Key.GetRecommendedFriends());
				}
			}
			return result;
		}

		private static void AddRecommendations(List<GraphRecommendedFriend> result, HashSet<string> seen, IEnumerable<GraphRecommendedFriend> friends)
		{
			if (friends == null)
			{
				return;
			}
			foreach (GraphRecommendedFriend friend in friends)
			{
				if (friend == null || SocialManager.IsMe(friend.PlayerId) || !seen.Add(friend.PlayerId))
				{
					continue;
				}
				if (Instance != null && Instance.IsAlreadyFriend(friend.PlayerId))
				{
					continue;
				}
				result.Add(friend);
			}
		}

		/// <summary>
		/// The pids of the friends the player interacted with most.
		/// </summary>
		public List<string> GetMyTopFriends()
		{
			List<GraphRecommendedFriend> interacted = new List<GraphRecommendedFriend>(_interactions.Values);
			interacted = interacted.FindAll(f => Instance != null && Instance.IsAlreadyFriend(f.PlayerId));
			interacted.Sort((a, b) => b.InteractionCount.CompareTo(a.InteractionCount));
			List<string> top = new List<string>();
			for (int i = 0; i < interacted.Count && i < MaxTopFriends; i++)
			{
				top.Add(interacted[i].PlayerId);
			}
			return top;
		}
	}
}
