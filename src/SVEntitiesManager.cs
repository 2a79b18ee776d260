using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of the farm world: every entity (an object with an SVDataScript) is made or moved under
/// it, so entities can be found by proto id, by market group or by market category. It also keeps
/// the zones of the world and the loading chunks that have been loaded (touched).
/// </summary>
public class SVEntitiesManager : MonoBehaviour
{
	public static SVEntitiesManager Instance { get; private set; }

	/// <summary>
	/// Raised when the entities' animations are set back after a visit.
	/// </summary>
	public static event Action RestoringAnimationsFromVisit;

	readonly List<SVEntityZone> _zones = new List<SVEntityZone>();
	readonly HashSet<string> _touchedChunks = new HashSet<string>();

	void Awake()
	{
		Instance = this;
		SVGameManager.VisitModeChanged += OnVisitModeChanged;
	}

	void OnDestroy()
	{
		SVGameManager.VisitModeChanged -= OnVisitModeChanged;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void OnVisitModeChanged(bool visitMode)
	{
		if (!visitMode && RestoringAnimationsFromVisit != null)
		{
			RestoringAnimationsFromVisit();
		}
	}

	/// <summary>
	/// Makes an entity from the prefab at the position and scale, in the world.
	/// </summary>
	public static GameObject CreateEntity(GameObject prefab, Vector3 position, float scale)
	{
		GameObject entity = (GameObject)Instantiate(prefab, position, Quaternion.identity);
		entity.transform.localScale = prefab.transform.localScale * scale;
		if (Instance != null)
		{
			Instance.MoveEntity(entity);
		}
		return entity;
	}

	/// <summary>
	/// Makes an empty object at the position, in the world.
	/// </summary>
	public static GameObject CreateGameObject(Vector3 position)
	{
		GameObject go = new GameObject();
		go.transform.position = position;
		if (Instance != null)
		{
			Instance.MoveEntity(go);
		}
		return go;
	}

	/// <summary>
	/// Puts the object in the world, where it keeps its position.
	/// </summary>
	public void MoveEntity(GameObject entity)
	{
		if (entity != null && entity.transform.parent != transform)
		{
			Vector3 position = entity.transform.position;
			entity.transform.parent = transform;
			entity.transform.position = position;
		}
	}

	public void AddZone(SVEntityZone zone)
	{
		if (zone != null && !_zones.Contains(zone))
		{
			_zones.Add(zone);
		}
	}

	/// <summary>
	/// Records that the loading chunk has been loaded.
	/// </summary>
	public void Touch(string chunk)
	{
		_touchedChunks.Add(chunk);
	}

	static IEnumerable<SVDataScript> Entities()
	{
		if (Instance == null)
		{
			yield break;
		}
		foreach (SVDataScript entity in Instance.GetComponentsInChildren<SVDataScript>())
		{
			yield return entity;
		}
	}

	public static HashSet<GameObject> GetWorldEntitiesByProtoId(string protoId)
	{
		HashSet<GameObject> found = new HashSet<GameObject>();
		foreach (SVDataScript entity in Entities())
		{
			if (entity.ProtoInstanceName == protoId)
			{
				found.Add(entity.gameObject);
			}
		}
		return found;
	}

	public static HashSet<GameObject> GetWorldEntitiesByGroupName(string groupName)
	{
		HashSet<GameObject> found = new HashSet<GameObject>();
		foreach (SVDataScript entity in Entities())
		{
			IProtoMarketItem item = entity.Data as IProtoMarketItem;
			if (item != null && item.groupName == groupName)
			{
				found.Add(entity.gameObject);
			}
		}
		return found;
	}

	public static int GetWorldEntityCountByMarketCategory(int marketCategory)
	{
		int count = 0;
		foreach (SVDataScript entity in Entities())
		{
			IProtoMarketItem item = entity.Data as IProtoMarketItem;
			if (item != null && item.marketCategory == marketCategory)
			{
				count++;
			}
		}
		return count;
	}
}
