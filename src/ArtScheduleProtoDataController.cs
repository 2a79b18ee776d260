using System.Collections.Generic;

using UnityEngine;

public class ArtScheduleProtoDataController : MonoBehaviour, IUserBlobCallbacks2
{
	ArtSchedule _artSchedule;
	/// <summary>
	/// Null until Initialize runs or a save restores it, so entities without a schedule are never
	/// matched.
	/// </summary>
	public ArtSchedule artSchedule
	{
		get { return _artSchedule; }
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	//monobehaviours
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public void Awake()
	{
		//sign up for registration callbacks
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
	}

	public void Initialize(ArtSchedule artSchedule)
	{
		_artSchedule = artSchedule;
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	//registration callbacks
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary saveData = new BlobSaveDictionary();
		// An entity with no schedule saves an empty entry, and on restore that entry resolves to
		// no schedule and the entity is destroyed.
		if(_artSchedule != null)
			saveData.Add("asid", _artSchedule.id);

		return saveData;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		//get the artschedule id
		string artScheduleId = membersAndValues.GetOrDefault("asid", string.Empty);

		//attempt to find the artschedule
		_artSchedule = ArtScheduleManager.GetArtScheduleById(artScheduleId);
		// Entities whose schedule is missing, has no proto data or no longer meets its
		// requirements are removed on load. Requirements with no result count as met.
		if (_artSchedule == null ||
			_artSchedule.Data == null ||
			_artSchedule.Data.protoDataArt == null ||
			!_artSchedule.Data.requirements.EvaluateOrDefault(true))
		{
			//it doesnt exist, we more than likely are loading from an old save, lets get rid of this object
			ArtScheduleProtoData.CleanupProtoData(gameObject);
			return;
		}

		//loop through the object one more the refresh the effects
		foreach (ProtoArtScheduleProtoData data in artSchedule.Data.protoDataArt)
		{
			if (data.protoId == GetComponent<SVDataScript>().ProtoInstanceName)
			{
				Component[] callbacks = gameObject.GetComponentsInChildren(typeof(IArtScheduleCallbacks));
				if (callbacks != null)
				{
					foreach (Component component in callbacks)
					{
						IArtScheduleCallbacks callback = component as IArtScheduleCallbacks;
						if (callback != null)
						{
							callback.ArtScheduleActivate(_artSchedule, new object[]{data.param1});
						}
					}
				}
			}
		}
	}
}
