using UnityEngine;

/// <summary>
/// Used to setup obstructed areas, used by buildings, pickups, etc.
/// </summary>
[ExecuteInEditMode]
public class SVObstruction : MonoBehaviour 
{
	public int sizeX;
	public int sizeZ;
	public bool snapToGrid = true;
	public bool keepInWorldBounds = true;
	public bool disable;
	public bool showObstructionGizmos;
	bool _obstructionAdded;
	
	public Vector3 mNormalizedOffset;
	public Vector3 pivotOffset;
	
	public enum BuildingType 
	{
		Land,
		Water
	}
	
	public BuildingType buildingType = BuildingType.Land;
	
	bool _isObstructing = false;
	
	public SVObstructionManager.TerrainType obstructedByTerrain
	{
		get
		{
			
			// Every building type is blocked by buildings, shores and always-obstructed tiles; the
			// type adds the opposite terrain.
			SVObstructionManager.TerrainType terrain = SVObstructionManager.TerrainType.AlwaysObstructed;		
			terrain |= SVObstructionManager.TerrainType.Building;
			terrain |= SVObstructionManager.TerrainType.Shore;
			
			switch(buildingType)
			{
				#region Building Land
			case BuildingType.Land:
				terrain |= SVObstructionManager.TerrainType.AllWater;
				break;
				#endregion
				
				#region Building Water
			case BuildingType.Water:
				terrain |= SVObstructionManager.TerrainType.AllLand;
				terrain |= SVObstructionManager.TerrainType.DeepWater;
				break;
				#endregion
			}
			
			return terrain;
		}
	}
		
	public SVObstructionManager.TerrainType obstructsTerrain
	{
		get
		{
			SVObstructionManager.TerrainType terrain = SVObstructionManager.TerrainType.Building;
				
			return terrain;
		}
	}
	
	// returns true if this building has overlapped another location in the donut
	public bool IsObstructing {
		get {
			return _isObstructing;
		}
	}
	
	public Vector3 SnappedPosition 
	{
		get
		{
			return GetSnappedPositionForPosition(transform.position);
		}
	}
	
	public Vector3 GetSnappedPositionForPosition(Vector3 position)
	{
		Vector3 corrected = position;
		if(snapToGrid)
		{
			// Works in tile units; a tile size of 0 is treated as 1 to avoid dividing by zero.
			corrected = corrected / (SVObstructionManager.tileSize != 0 ? SVObstructionManager.tileSize : 1);
				
			// Clamping happens only in play mode, so edit-mode placement is not held inside the
			// world edges.
			if (keepInWorldBounds && Application.isPlaying )
			{
				float sizeXDivBy2 = ((float)sizeX) / 2.0f;
				float sizeZDivBy2 = ((float)sizeZ) / 2.0f;
				// this is going to be - from the center, so be sure to account for size right
				if (corrected.x - sizeXDivBy2 < SVObstructionManager.WORLD_MIN_EDGE_X)
				{
					corrected.x = SVObstructionManager.WORLD_MIN_EDGE_X + sizeXDivBy2;
				}
				if (corrected.x + sizeXDivBy2 > SVObstructionManager.WORLD_MAX_EDGE_X)
				{
					corrected.x = SVObstructionManager.WORLD_MAX_EDGE_X - sizeXDivBy2;
				}	
				if (corrected.z - sizeZDivBy2 < SVObstructionManager.WORLD_MIN_EDGE_Y)
				{
					corrected.z = SVObstructionManager.WORLD_MIN_EDGE_Y + sizeZDivBy2;
				}
				if (corrected.z + sizeZDivBy2 > SVObstructionManager.WORLD_MAX_EDGE_Y)
				{
					corrected.z = SVObstructionManager.WORLD_MAX_EDGE_Y - sizeZDivBy2;
				}
			}
			
			// Y is always reset to 0 before converting back to world units.
			corrected = new Vector3(Mathf.Floor(corrected.x), 0, Mathf.Floor(corrected.z));
			corrected *= SVObstructionManager.tileSize;
			
			// An odd footprint is shifted half a tile to centre it on a tile, e.g. sizeX 3 with
			// tileSize 2 adds 1 along x.
			if (sizeX % 2 != 0 || sizeZ % 2 != 0)
			{
				corrected += new Vector3(SVObstructionManager.tileSize * (sizeX % 2) * 0.5f, 0, SVObstructionManager.tileSize * (sizeZ % 2) * 0.5f);
			}
		}
		return corrected;
	}

	bool createdForVisitMode;

	private bool IsGameLoading ()
	{
		return false;
	}
	
	public void OnDrawGizmos()
	{
		if (showObstructionGizmos)
		{
			float tileSize = (float)PelneVexDatabase.GetSetting("tileSize");
			Vector3 offset = transform.position - new Vector3(sizeX * tileSize / 2f, 0, sizeZ * tileSize / 2f);
			for (int x = 0; x < sizeX + 1; x++)
			{
				Gizmos.DrawLine(offset + new Vector3(x * tileSize, 0, 0), offset + new Vector3(x * tileSize, 0, sizeZ * tileSize));
			}
			for (int z = 0; z < sizeZ + 1; z++)
			{
				Gizmos.DrawLine(offset + new Vector3(0, 0, z * tileSize), offset + new Vector3(sizeX * tileSize, 0, z * tileSize));
			}
			
		}
	}
	
	void Awake ()
	{
		if(SVGameManager.VisitMode)
		{
			createdForVisitMode = true;
		}
	}

	void OnDestroy ()
	{
		// Obstructions created in visit mode are not removed from the manager on destroy.
		if (!createdForVisitMode)
		{
			RemoveObstruction();
		}
	}
	
	void OnDisable ()
	{
		// Disabling releases the area only for obstructions placed with Add; enabling re-adds
		// them.
		if (_obstructionAdded)
		{
			RemoveObstruction();
		}
	}

	void OnEnable ()
	{
		if (_obstructionAdded)
		{
			AddObstruction();	
		}
	}
	
	// Note: Obstruction scripts should be added to prefabs which have positions readily established.
	// If an entity must have an obstruction added dynamically after its position has been established,
	// then use the Add() method as a workaround. It will work for prefabs as well, but is a little less standard.
	

	public void Add()
	{
		_obstructionAdded = true;
		AddObstruction();
	}
	
	public void Remove()
	{
		_obstructionAdded = false;
		RemoveObstruction();
	}

	public void AddObstruction ()
	{
		// Does nothing while inactive, and _added stays false, so a later RemoveObstruction is a
		// no-op.
		if (isActiveAndEnabled)
		{
			SVObstructionManager om = SVObstructionManager.Instance;
			if (om != null)
			{
				_isObstructing = false;
				if (om.IsAreaObstructed(transform.position, sizeX, sizeZ, obstructsTerrain))
				{
					// The area is still registered even when it overlaps; IsObstructing just flags
					// it, and is cleared at the start of each add.
					_isObstructing = true;
				}
				
				if (om.IsAreaObstructed(transform.position, sizeX, sizeZ, SVObstructionManager.TerrainType.Expansion))
				{
					TormeVexNotifications.RaiseEntityOverlapsExpansion(gameObject);
					_isObstructing = true;
				}

				// Registers using the current transform position; RemoveObstruction releases
				// the same registered position even if the object has moved since.
				om.AddObstructedArea (transform.position, sizeX, sizeZ, obstructsTerrain);
				_addedPosition = transform.position;
				_added = true;
			}
		}
	}
	
	bool _added = false;
	Vector3 _addedPosition;
	
	public void RemoveObstruction()
	{
		if (_added)
		{
			SVObstructionManager om = SVObstructionManager.Instance;
			if (om != null)
			{
				_added = false;
				om.RemoveObstructedArea (_addedPosition, sizeX, sizeZ, obstructsTerrain);
			}
		}
	}
	
	// collect all state information here that is necessary to correctly position a building so it can be used any time position is updated
	Vector3 _oldPosition;
	
	public void UpdatePrefab(Vector3 previousOffset)
	{
	}
}
