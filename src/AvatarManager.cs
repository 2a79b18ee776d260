using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The avatars a player can show instead of a profile picture (ProtoAvatar data): which are
/// available, the player's current one (kept in the user blob), and each avatar's icon.
/// </summary>
public class AvatarManager : MonoBehaviour, IUserBlobCallbacks2
{
	private const string CurrentAvatarKey = "currentAvatar";

	public static AvatarManager Instance { get; private set; }

	/// <summary>
	/// An avatar: its id and icon.
	/// </summary>
	public class Avatar
	{
		public readonly string Id;
		public readonly string Icon;

		public Avatar(ProtoAvatar data)
		{
			Id = data.id;
			Icon = data.icon;
		}
	}

	/// <summary>
	/// The player's avatar id, null or empty for the profile picture.
	/// </summary>
	public string CurrentAvatar { get; set; }

	/// <summary>
	/// Avatars are offered when the game data has any.
	/// </summary>
	public bool IsFeatureActive
	{
		get { return GetAvailableAvatarIds.Count > 0; }
	}

	public void Awake()
	{
		Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private static Dictionary<string, ProtoAvatar> Data
	{
		get { return PelneVexDatabase.GetDataByType<ProtoAvatar>() ?? new Dictionary<string, ProtoAvatar>(); }
	}

	/// <summary>
	/// The avatars the player unlocked (no unlock condition, or one that holds).
	/// </summary>
	public List<string> GetAvailableAvatarIds
	{
		get
		{
			List<string> ids = new List<string>();
			foreach (ProtoAvatar avatar in Data.Values)
			{
				if (avatar.unlockExpression == null || avatar.unlockExpression.EvaluateOrDefault(false))
				{
					ids.Add(avatar.id);
				}
			}
			return ids;
		}
	}

	public bool IsAvatarIdValid(string id)
	{
		return id != null && Data.ContainsKey(id);
	}

	public Avatar GetAvatarById(string id)
	{
		ProtoAvatar data;
		return id != null && Data.TryGetValue(id, out data) ? new Avatar(data) : null;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = new BlobSaveDictionary();
		blob.Add(CurrentAvatarKey, CurrentAvatar ?? string.Empty);
		return blob;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		CurrentAvatar = membersAndValues.GetOrDefault(CurrentAvatarKey, string.Empty);
	}
}
