/*
 * Spawns and removes world entities for an art schedule, one per configured proto entry. Activate
 * builds an entity from each entry's prefab unless one tied to the same schedule already exists.
 * It places the entity relative to an optional anchor, tags it with the proto id and gives the
 * schedule to its ArtScheduleProtoDataController. AllowDespawn and Cleanup find those entities
 * with the same test: the proto instance name must equal the proto id, and the controller's
 * schedule id must equal the given schedule's id. AllowDespawn lets callbacks veto a despawn,
 * Cleanup destroys the matches, and Deactivate simply runs Cleanup.
 */
using System.Collections.Generic;

using UnityEngine;

public class ArtScheduleProtoData : IArtSchedule
{
	/// <summary>
	/// Entries from the constructor; each gives a proto id, an optional anchor prefab and child
	/// name, and a parameter passed on to callbacks.
	/// </summary>
	ProtoArtScheduleProtoData[] _data;

	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	//constructors
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public ArtScheduleProtoData(ProtoArtScheduleProtoData[] data)
	{
		_data = data;
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	//IArtSchedule functions
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public bool AllowDespawn(ArtSchedule artSchedule)
	{
		//loop through the data
		foreach (ProtoArtScheduleProtoData data in _data)
		{
			string protoId = data.protoId;
			if (string.IsNullOrEmpty(protoId))
				continue;

			HashSet<GameObject> instances = SVEntitiesManager.GetWorldEntitiesByProtoId(protoId);
			foreach (GameObject entityObject in instances)
			{
				SVDataScript dataScript = entityObject.GetComponent<SVDataScript>();
				if(dataScript != null && dataScript.ProtoInstanceName == protoId)
				{
					//check for the artschedule on the object
					ArtSchedule checkScheduleForObject = GetArtScheduleForProtoDataObject(entityObject);
					if(checkScheduleForObject != null && checkScheduleForObject.id.Equals(artSchedule.id))
					{
						IArtScheduleGroupRespawnCallbacks callbacks = entityObject.GetComponent<IArtScheduleGroupRespawnCallbacks>();
						// One refusal ends the scan and returns false; matching entities without
						// the respawn callbacks component never block.
						if(callbacks != null && !callbacks.AllowDespawn())
							return false;
					}
				}
			}
		}
		// Also reached for an empty array, so a schedule with no entries always permits despawn.
		return true;
	}
	public void Activate(ArtSchedule artSchedule, bool isReactivating)
	{
		//check the data
		if(_data == null || _data.Length <= 0)
			return;

		//loop through the data
		foreach (ProtoArtScheduleProtoData data in _data)
		{
			string protoId = data.protoId;
			if (string.IsNullOrEmpty(protoId))
				continue;

			//check for the item to exist already in the world
			HashSet<GameObject> instances = SVEntitiesManager.GetWorldEntitiesByProtoId(protoId);
			// Set when an entity for this entry already belongs to the same schedule, so running
			// Activate again does not spawn a duplicate.
			bool idFound = false;
			foreach (GameObject entityObject in instances)
			{
				SVDataScript dataScript = entityObject.GetComponent<SVDataScript>();
				if(dataScript != null && dataScript.ProtoInstanceName == protoId)
				{
					//check for the artschedule on the object
					ArtSchedule checkScheduleForObject = GetArtScheduleForProtoDataObject(entityObject);
					if(checkScheduleForObject != null && checkScheduleForObject.id.Equals(artSchedule.id))
					{
						idFound = true;
						break;
					}
				}
			}

			if (idFound)
				continue;

			//get the proto data
			IProtoPrefab protoObject = PelneVexDatabase.GetDataByTypeAndId<IProtoPrefab>(protoId);
			// Entries whose proto is missing or names no prefab are skipped without spawning
			// anything.
			if (protoObject == null || string.IsNullOrEmpty(protoObject.prefab))
				continue;

			//get the prefab
			string prefabName = protoObject.prefab;
			GameObject prefabObject = SVAssetManager.Load<GameObject>(prefabName);
			if (prefabObject == null)
				continue;

			//check for the component
			if (prefabObject.GetComponent<ArtScheduleProtoDataController>() == null)
				continue;

			//create the item
			GameObject entityObj = SVEntitiesManager.CreateEntity(prefabObject, prefabObject.transform.position, 1);
			if (entityObj == null)
				continue;

			//check for an anchor transform to be used, optionally narrowed down to a named child
			if (!string.IsNullOrEmpty(data.anchorPrefab))
			{
				GameObject trackObj = SVAssetManager.Load<GameObject>(data.anchorPrefab);
				if(null == trackObj)
				{
					//just skip this prefab creation
					continue;
				}
				else if (!string.IsNullOrEmpty(data.childName))
				{
					//try to get a child
					Transform childTransform = trackObj.transform.Find(data.childName);
					// If the named child is not found, the anchor's root transform is used
					// instead.
					if(null != childTransform)
					{
						trackObj = childTransform.gameObject;
					}
				}

				if(trackObj != null)
				{
					//set rotation
					Transform trackTrans = trackObj.transform;
					entityObj.transform.rotation = trackTrans.rotation;

					//get the final position
					entityObj.transform.position += trackTrans.position;
				}
			}

			//set the prototypename
			SVDataScript entityDataScript = entityObj.GetComponent<SVDataScript>();
			if (entityDataScript != null)
				entityDataScript.ProtoInstanceName = protoId;

			//initialize the controller
			ArtScheduleProtoDataController entityController = entityObj.GetComponent<ArtScheduleProtoDataController>();
			if (entityController != null)
				entityController.Initialize(artSchedule);

			//send out messages
			//loop through each callback and call them
			Component[] callbacks = entityObj.GetComponentsInChildren(typeof(IArtScheduleCallbacks));
			if (callbacks != null)
			{
				foreach (Component component in callbacks)
				{
					IArtScheduleCallbacks callback = component as IArtScheduleCallbacks;
					if (callback != null)
					{
						callback.ArtScheduleActivate(artSchedule, new object[]{data.param1});
					}
				}
			}

			PollutableEntityManager.Instance.EntityDidLoadCallback(entityObj);
			SVEntitiesManager.Instance.MoveEntity(entityObj);
		}

		//request save
		SVGameManager.RequestSaveUserBlob();
	}
	public void Deactivate(ArtSchedule artSchedule)
	{
		Cleanup(artSchedule);
	}

	public void Cleanup(ArtSchedule artSchedule)
	{
		//loop through the data
		foreach (ProtoArtScheduleProtoData data in _data)
		{
			string protoId = data.protoId;
			if (string.IsNullOrEmpty(protoId))
				continue;

			HashSet<GameObject> instances = SVEntitiesManager.GetWorldEntitiesByProtoId(protoId);
			foreach (GameObject entityObject in instances)
			{
				SVDataScript dataScript = entityObject.GetComponent<SVDataScript>();
				if(dataScript != null && dataScript.ProtoInstanceName == protoId)
				{
					//check for the artschedule on the object
					ArtSchedule checkScheduleForObject = GetArtScheduleForProtoDataObject(entityObject);
					if(checkScheduleForObject != null && checkScheduleForObject.id.Equals(artSchedule.id))
					{
						// Destroys every matching entity for this entry, not just the first one.
						CleanupProtoData(entityObject);
					}
				}
			}
		}
	}

	public static void CleanupProtoData(GameObject obj)
	{
		//safety
		if (obj == null)
			return;

		// artschedule callback
		IArtScheduleCallbacks callbacks = obj.GetComponent(typeof(IArtScheduleCallbacks)) as IArtScheduleCallbacks;
		if (callbacks != null)
			callbacks.ArtScheduleCleanup();

		Object.Destroy(obj);
	}

	public static ArtSchedule GetArtScheduleForProtoDataObject(GameObject o)
	{
		//safety
		if (o == null)
			return null;

		//check for the controller
		ArtScheduleProtoDataController controller = o.GetComponent<ArtScheduleProtoDataController>();
		// Objects without the controller yield null, which the matching loops treat as belonging
		// to no schedule.
		if (controller != null)
			return controller.artSchedule;

		return null;
	}
}
