/*
 * Loads map entities from zlib-compressed JSON chunks, at game start and again on demand.
 * Initialize adds the "static" entities, waits for the GameDidLoad notification, decompresses
 * every visible chunk not already added, and passes everything to LoadAddedEntities. That
 * coroutine adds chunks in the ring order from SVLoadingCoords, yielding whenever about 33 ms have
 * passed so the work spreads over frames, then drains the game manager's unloaded entities. The
 * compressed dictionary stays in a static field so LoadEntitiesOnChunks can decompress more chunks
 * by key later. Start and complete events bracket the load, and AllEntitiesLoaded turns true just
 * before the complete events.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ionic.Zlib;
using Legacy.Wellezo.Dravalin;
using System.Linq;



public class SVEntityChunkManager : MonoBehaviour
{
	
	/// <summary>
	/// Handlers can hide a chunk by setting the ref flag to false; see RaiseIsMapChunkVisible.
	/// </summary>
	public static event IsMapChunkVisibleHandler IsMapChunkVisible;

	public static event Action LoadAddedEntitiesStart;

	private static void RaiseLoadAddedEntitiesStart()
	{
		if (LoadAddedEntitiesStart != null) {
			LoadAddedEntitiesStart();
		}
	}
	
	public static event Action LoadAddedEntitiesComplete;

	public static event Action LoadAddedEntitiesCompleteLate;

	/// <summary>
	/// LoadAddedEntitiesComplete subscribers always run before LoadAddedEntitiesCompleteLate
	/// subscribers.
	/// </summary>
	public static void RaiseLoadAddedEntitiesComplete()
	{
		if (LoadAddedEntitiesComplete != null) {
			LoadAddedEntitiesComplete();
		}
		if (LoadAddedEntitiesCompleteLate != null) {
			LoadAddedEntitiesCompleteLate();
		}
	}

	public static LoadingScreenProgressFunc LoadingScreenProgressFunc;
	
	public static bool AllEntitiesLoaded { get; private set; }
	
	static Dictionary<string, byte[]> compressedEntityChunks;
	static SVGameManager gameManager;
	static bool gameDidLoad;
	
	/// <summary>
	/// total must be non-zero; callers pass count + 1 or 1. The value is sent both as a fraction
	/// and a percent, so 3 of 4 gives 0.75 and 75.
	/// </summary>
	static void ReportProgress( int progress, int total )
	{
		float p = (float)progress / (float)total;

		if(LoadingScreenProgressFunc != null)
		{
			LoadingScreenProgressFunc( "EntityProgress", p, "percent", p * 100f );
		}
	}

	/// <summary>
	/// Chunks count as visible when nobody listens; all handlers share one ref variable, so the
	/// result is whatever value the last handler leaves.
	/// </summary>
	static bool RaiseIsMapChunkVisible( string chunkId )
	{
		bool isVisible = true;
		if (IsMapChunkVisible != null) {
			IsMapChunkVisible(chunkId, ref isVisible);
		}
		return isVisible;
	}

	/// <summary>
	/// Clears the statics so a later Initialize waits for GameDidLoad again instead of seeing the
	/// old flag.
	/// </summary>
	void OnDestroy()
	{
		gameDidLoad = false;
		AllEntitiesLoaded = false;
	}

	public static IEnumerator Initialize(
		Dictionary<string, byte[]> dict,
		Dictionary<string, List<object>> alreadyAdded
		)
	{
		RaiseLoadAddedEntitiesStart();
		
		AllEntitiesLoaded = false;
		gameManager = SVGameManager.Instance;
		// Sets the static flag that the wait loop below polls once per frame.
		TormeVexNotifications.GameDidLoad += () => gameDidLoad = true;

		// A copy, so chunk lists added below never change the caller's alreadyAdded, which is
		// still checked per chunk.
		var entitiesToAdd = new Dictionary<string, List<object>>(alreadyAdded);

		List<object> staticEntities;
		if (entitiesToAdd.TryGetValue("static", out staticEntities))
		{
			// Static entities are added in full right away, enumerating AddEntities without
			// yielding.
			foreach (var unused in gameManager.AddEntities("static", staticEntities))
			{ }
		}
		
		while (!gameDidLoad)
			yield return null;

		//avoid possibility of compressedEntityChunks being null if there are no static (i.e. loaded previously) entities
		if (dict == null)
		{
			dict = new Dictionary<string, byte[]>();
		}

		compressedEntityChunks = dict;
		foreach (var chunkKvp in compressedEntityChunks)
		{
			//if these entities were already added, then deal with them accordingly (i.e. add to new inventory and ensure they aren't also added as map based entities)
			if (alreadyAdded.ContainsKey(chunkKvp.Key))
			{
				// Added entity chunks should never have any pin "entities" as of Blob 7+(they should convert entities previously identified by PIN to another entity type).
				var player = SVPlayer.Instance;
				// Without a player or its flags inventory the chunk is skipped entirely.
				if (player == null)
				{
					continue;
				}

				var inventory = player.GetInventory( "flags" );
				if ( inventory == null )
				{
					continue;
				}

				var blobVersion = inventory.GetCount( "BlobUpgradeVersion" );
				
				// Decompression runs as a sub-coroutine whose steps are forwarded, and any
				// exception it caught is rethrown once it ends.
				var zipCoroutine = new SVZipCoroutine(chunkKvp.Value, CompressionMode.Decompress, 5);
				foreach (var step in zipCoroutine.Convert())
				{
					yield return step;
				}
				
				if(zipCoroutine.Exception != null)
				{
					throw zipCoroutine.Exception;
				}
				
				var contents = Encoding.UTF8.GetString(zipCoroutine.Output, 0, zipCoroutine.Output.Length);
				var newEntities = ZMiniJSON.Json.Deserialize(contents) as List<object>;

				foreach (var entity in newEntities)
				{
					if (entity is Dictionary<string,object>)
					{
						var item = entity as Dictionary<string,object>;
						if (item.ContainsKey( "pin" )) //if it has a pin, then add the builtables to the new inventory within gamemanager
						{
							var newPin = item.GetOrDefault( "pin", null as string );
							if (!string.IsNullOrEmpty( newPin ))
							{
								var pinData = PelneVexDatabase.GetDataByTypeAndId<ProtoData>( newPin );
								// Pins with no database entry are skipped.
								if (pinData == null)
								{
									continue;
								}

								var prefabPath = (pinData as IProtoPrefab).prefab;
								var prefab = SVAssetManager.Load<GameObject>(prefabPath);
								var pos = new Vector3(
									item.GetOrDefault( "x", 0f ),
									item.GetOrDefault( "y", 0f ),
									item.GetOrDefault( "z", 0f )
									);

								if (prefab != null)
								{
									var script = prefab.GetComponent<SVDataScript>();
									// Only prefabs whose SVDataScript has a Version above zero are
									// recorded, as a prefab path and position pair.
									if (script != null && script.Version > 0)
									{
										gameManager.AddNewBlobVersionEntity(
											script.Version,
											new KeyValuePair<string, Vector3>(prefabPath, pos)
											);
									}
								}
							}
						}
					}
				}

				// Already-added chunks never go into entitiesToAdd here; their entities arrive
				// through the copy of alreadyAdded.
				continue;
			}

			// Hidden chunks stay compressed in compressedEntityChunks, where LoadEntitiesOnChunks
			// can reach them later.
			if (!RaiseIsMapChunkVisible(chunkKvp.Key))
				continue;
			
			var zoneZipCoroutine = new SVZipCoroutine(chunkKvp.Value, CompressionMode.Decompress, 5);
			foreach (var step in zoneZipCoroutine.Convert())
				yield return step;
			if (zoneZipCoroutine.Exception != null)
				throw zoneZipCoroutine.Exception;
			
			var zoneContents = Encoding.UTF8.GetString(
				zoneZipCoroutine.Output, 0, zoneZipCoroutine.Output.Length
				);
			var zoneEntities = ZMiniJSON.Json.Deserialize( zoneContents ) as List<object>;
			// JSON that is not a list is dropped.
			if (zoneEntities == null)
				continue;

			// Cannot collide: every key copied from alreadyAdded took the branch above.
			entitiesToAdd.Add(chunkKvp.Key, zoneEntities);
		}
		
		foreach (var step in LoadAddedEntities(entitiesToAdd))
			yield return step;
	}

	/// <summary>
	/// Needs Initialize to have set compressedEntityChunks first. Blob saves stay paused until the
	/// enumeration ends or is disposed; chunks with no data or an empty list are only touched.
	/// </summary>
	public static IEnumerator LoadEntitiesOnChunks(IEnumerable<string> chunks)
	{
		using(SVGameManager.GetBlobSavePauseHandle())
		{
			foreach(var chunk in chunks)
			{
				byte[] compressedData;
				if(!compressedEntityChunks.TryGetValue(chunk, out compressedData))
				{
					SVEntitiesManager.Instance.Touch(chunk);
					continue;
				}

				var zipCoroutine = new SVZipCoroutine(compressedData, CompressionMode.Decompress, 5);
				foreach(var step in zipCoroutine.Convert())
				{
					yield return step;
				}
				
				if(zipCoroutine.Exception != null)
				{
					throw zipCoroutine.Exception;
				}
				
				var contents = Encoding.UTF8.GetString(zipCoroutine.Output, 0, zipCoroutine.Output.Length);
				// This hard cast throws if the chunk's JSON is not a list.
				var newEntities = (List<object>)ZMiniJSON.Json.Deserialize( contents );
				if(newEntities.Count <=0)
				{
					SVEntitiesManager.Instance.Touch(chunk);
					continue;
				}

				foreach(var step in gameManager.AddEntities(chunk, newEntities))
				{
					yield return step;
				}
			}
		}
	}

	/// <summary>
	/// total is one more than the chunk count, so progress reaches 100% only at the end; with 4
	/// chunks, 4/5 (80%) is reported after them and 1/1 after the unloaded entities. Only keys
	/// yielded by VisitLoadingCoords are loaded, so the "static" list added in Initialize is not
	/// added a second time.
	/// </summary>
	static IEnumerable<object> LoadAddedEntities( Dictionary<string, List<object>> entitiesToAdd )
	{
		var duration = new TimeSpan( 0, 0, 0, 0, 33 );
		var endFrame = SVDateTime.Now + duration;

		var now = SVDateTime.Now;
		var progress = 0;
		var total = entitiesToAdd.Count + 1;
		
		foreach(string key in SVLoadingCoords.VisitLoadingCoords())
		{
			if(now > endFrame)
			{
				endFrame = now + duration;
				yield return null;
			}

			List<object> list;
			if(entitiesToAdd.TryGetValue(key, out list))
			{
				progress++;
				// Every chunk with an entry is touched, even an empty one.
				SVEntitiesManager.Instance.Touch(key);
				
				if( list.Count <= 0 )
				{
					ReportProgress( progress, total );
				    continue;
				}

				foreach(var unused in gameManager.AddEntities( key, list ))
				{
					now = SVDateTime.Now;
					if(now > endFrame)
					{
						endFrame = now + duration;
						yield return null;
					}
				}

				ReportProgress( progress, total );
			}
		}
		
		ReportProgress( total - 1, total );
		
		if(!SVGameManager.VisitMode && gameManager.UnloadedEntities != null)
		{
			// Iterate on a copy of UnloadedEntities so that it can be flushed when
			// entities are finished loading.
			var unloadedEntities = new Dictionary<string, object>(gameManager.UnloadedEntities);
			foreach(var kvp in unloadedEntities)
			{
				var unloadedEntitiesList = kvp.Value as List<object>;
				if(unloadedEntitiesList != null)
				{
					string key = kvp.Key;
					// Each key leaves UnloadedEntities before its entities are added.
					gameManager.UnloadedEntities.Remove(key);
					foreach(var unused in gameManager.AddEntities(key, unloadedEntitiesList))
					{
						now = SVDateTime.Now;
						if(now > endFrame)
						{
							endFrame = now + duration;
							yield return null;
						}
					}
				}
			}
		}
		
		ReportProgress( 1, 1 );
		
		SVTimers.SetMilestone("Done Loading Entities");
		// Set before the events are raised, so handlers already see it true.
		AllEntitiesLoaded = true;
		

		RaiseLoadAddedEntitiesComplete();
	}
}
