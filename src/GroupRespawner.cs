/*
 * Lets a manager show and hide this object as one member of a named respawn group, and keeps its
 * active state in the user save blob. Awake registers with the save system and with
 * GroupRespawnerManager, and OnDestroy deregisters from the manager. Group name, respawn delay and
 * simultaneous count come from the inspector overrides when set, otherwise from the proto data on
 * the required SVDataScript. Respawn and Despawn switch the object and raise the matching events.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SVDataScript))]
public class GroupRespawner : MonoBehaviour, IUserBlobCallbacks2
{
	public delegate void GroupRespawnerEventHandler();

	public GroupRespawnerEventHandler OnRespawned;
	public GroupRespawnerEventHandler OnDespawned;

	public string groupNameOverride = string.Empty;
	public bool forceRespawnOnStart;
	public int secondsBetweenRespawnsOverride;
	public int maxSimultaneousRespawnsOverride;
	private SVDataScript _dataScript;

	private const string VISIBLE_STATUS = "vs";

	#region Private

	protected void RaiseRespawned()
	{
		if (this.OnRespawned != null)
		{
			this.OnRespawned();
		}
	}

	protected void RaiseDespawned()
	{
		if (this.OnDespawned != null)
		{
			this.OnDespawned();
		}
	}

	#endregion
	#region MonoBehaviour

    public void Awake()
	{
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
		// Assigned before RegisterRespawner below, so any group lookup made after registration
		// sees the proto data rather than only the overrides.
		_dataScript = GetComponent<SVDataScript>();
		GroupRespawnerManager.Instance.RegisterRespawner(this);
    }

    public void OnDestroy()
	{		
		GroupRespawnerManager.Instance.DeregisterRespawner(this);
	}

	#endregion
	#region Public

	public ProtoData Proto
	{
		get
		{
			return _dataScript.Data;
		}
	}

	public bool DisableRespawningBehaviour
	{
		get
		{
			RemovableObstacle removable = GetComponent<RemovableObstacle>();
			if (null != removable)
			{
				if (removable.IsInCooldown || removable.Completed)
				{
					return true;
				}
			}
			return false;
		}
	}

	public string GroupName
	{
		get
		{
			// A non-empty override wins. With no SVDataScript the override is returned even when
			// empty. Otherwise only a ProtoMarketItem supplies a name, and other proto types give
			// null.
			if (!string.IsNullOrEmpty(groupNameOverride) || null == _dataScript)
			{
				return groupNameOverride;
			}

			ProtoMarketItem marketItem = _dataScript.Data as ProtoMarketItem;
			if (marketItem != null)
			{
				return marketItem.groupName;
			}

			return null;
		}
	}

	public int TimeBetweenRespawnsSeconds
	{
		get
		{
			// Zero means no override: override 0 with obstacle secondsBetweenRespawns 300 returns
			// 300, while override 60 returns 60 whatever the data says.
			if (secondsBetweenRespawnsOverride != 0 || null == _dataScript)
			{
				return secondsBetweenRespawnsOverride;
			}

			ProtoObstacles obstacle = _dataScript.Data as ProtoObstacles;

			if (obstacle != null)
			{
				return obstacle.secondsBetweenRespawns;
			}

			return 0;
		}
	}

	public int NumToRespawn
	{
		get
		{
			if (maxSimultaneousRespawnsOverride != 0 || null == _dataScript)
			{
				return maxSimultaneousRespawnsOverride;
			}

			ProtoObstacles obstacle = _dataScript.Data as ProtoObstacles;

			if (obstacle != null)
			{
				// The count is an expression evaluated on every read, with 0 as its default.
				return obstacle.numToRespawnExpression.EvaluateOrDefault(0);
			}

			return 0;
		}
	}

	public void Respawn()
	{
		this.gameObject.SetActive(true);
		RaiseRespawned();
	}

	public void Despawn()
	{
		// Despawned is raised before deactivation and Respawned after activation, so handlers of
		// both events see the object active.
		RaiseDespawned();
		this.gameObject.SetActive(false);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary
		{
			{ VISIBLE_STATUS, this.gameObject.activeSelf },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
        // A missing key leaves the current active state unchanged.
        bool? visibleState = dict.GetNullableBoolean(VISIBLE_STATUS);
        if (visibleState.HasValue)
        {
            this.gameObject.SetActive(visibleState.Value);
        }
    }

	#endregion
}
