using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SVObstructionManager keeps track of the placements occupied within the grid
///  and provides helper functions when selecting placements for buildings
/// </summary>
public sealed class SVObstructionManager : MonoBehaviour {

  // -----------------------------------

  #region Logging
  private const string kLogGroup      = "SVObstructionManager";
  #endregion

  // -----------------------------------

  #region Singleton
  public static SVObstructionManager Instance;
  #endregion

  // -----------------------------------

  #region IExpansionManager

  /// <summary>
  /// The expansion manager to use for determining whether a location is valid
  /// or not.
  /// </summary>
  private IExpansionManager _expansionManager;

  /// <summary>
  /// Registers an IExpansionManager.
  /// </summary>
  /// <param name="manager"></param>
  public void RegisterExpansionManager(IExpansionManager manager) {
    this._expansionManager = manager;
  }

  #endregion

  // -----------------------------------

  #region World Boundary

  public static int      WORLD_MIN_EDGE_X;
  public static int      WORLD_MIN_EDGE_Y;
  public static int      WORLD_MAX_EDGE_X;
  public static int      WORLD_MAX_EDGE_Y;
  
  #endregion

  // -----------------------------------

  #region Calculations

  public static float    tileSize              = 45f;
  public static bool     isGameLoaded;

  #endregion

  // -----------------------------------

  #region TerrainType

  [Flags]
  public enum TerrainType : int
  {
      None                        = 0,          // Fill space...
      Free                        = None,       // Nothing obstructs the tile
      Loading                     = 1 << 0,     // Loading
      Land                        = 1 << 1,     // Land
      ElevatedLand                = 1 << 2,     // Land
      Water                       = 1 << 3,     // Water
      DeepWater                   = 1 << 4,     // Cannot Build on Water
      Shore                       = 1 << 5,     // Can Build on Water
      Expansion                   = 1 << 6,     // Can Build on Expansion
      Building					  = 1 << 7,		// Building
      NonExpandable               = 1 << 8,     // Do not allow buildings on this tile, even if it isn't expanded
      AllWater                    = Water | DeepWater,
      AllLand                     = Land | ElevatedLand | Shore,
      AlwaysObstructed            = Loading | Expansion | NonExpandable,
      All                         = Loading | Land | ElevatedLand | Water | DeepWater | Shore | Expansion | Building | NonExpandable,
  }

  #endregion

  // -----------------------------------

  #region Private Members

  private Dictionary<int, TerrainType>  blockers              = new Dictionary<int, TerrainType>();

  #endregion

  // -----------------------------------

  #region Debug Members

  public bool            showGrid;
  public int             gridMinX                             = -1;
  public int             gridMinY                             = -1;
  public int             gridMaxX                             = -1;
  public int             gridMaxY                             = -1;

  #endregion

  // -----------------------------------

  #region Constructors/Destructors

  /// <summary>
  /// Default Constructor
  /// </summary>
  public SVObstructionManager() {
    // The singleton is assigned in the constructor. The OnDestroy below clears it unconditionally,
    // even if a different instance was registered.
    if (this.GetType() == typeof(SVObstructionManager)) {
      SVObstructionManager.Instance = this;
    }
  }

  /// <summary>
  /// On Awake - Init data.
  /// </summary>
  private void Awake() {
    WORLD_MIN_EDGE_X = 0;
    WORLD_MIN_EDGE_Y = 0;
    WORLD_MAX_EDGE_X = 0;
    WORLD_MAX_EDGE_Y = 0;
  }

  /// <summary>
  /// On Destory - Unset data.
  /// </summary>
  private void OnDestroy() {
    SVObstructionManager.Instance = null;
  }
  #endregion

  // -----------------------------------

  #region Class Methods

  /// <summary>
  /// OnStart, generate the lists of blockers
  /// </summary>
  private void Start()
  {
    this.CreateObstructionMap();
  }

  /// <summary>
  /// Convert an iso-space X-coordinate to a blocker X-coordinate.
  /// </summary>
  /// <param name="x">The X-coordinate to convert.</param>
  /// <returns>The converted X-coordinate.</returns>
  public static int IsoToObstructionX(float x)
  {
    return (int)Math.Floor(x / tileSize);
  }

  /// <summary>
  /// Convert an iso-space Z-coordinate to a blocker Z-coordinate.
  /// </summary>
  /// <param name="z">The Z-coordinate to convert.</param>
  /// <returns>The converted Z-coordinate.</returns>
  public static int IsoToObstructionZ(float z)
  {
    return (int)Math.Floor(z / tileSize);
  }

  /// <summary>
  /// Convert a blocker X-coordinate to an iso-space X-coordinate.
  /// </summary>
  /// <param name="x">The X-coordinate to convert.</param>
  /// <returns>The converted X-coordinate.</returns>
  public static float ObstructionToIsoX(float x)
  {
    return x * tileSize;
  }

  /// <summary>
  /// Convert a blocker Z-coordinate to an iso-space Z-coordinate.
  /// </summary>
  /// <param name="z">The Z-coordinate to convert.</param>
  /// <returns>The converted Z-coordinate.</returns>
  public static float ObstructionToIsoZ(float z)
  {
    return z * tileSize;
  }

  /// <summary>
  /// Returns the nearest grid position and iso distance to move a world position
  /// to make it align with the grid.  Only accounts for x and z coordinates.
  /// Y is used straight from the passed in position.  Not technically part of
  /// the grid.
  /// </summary>
  public static Vector3 GetNearestGridPosition(Vector3 position)
  {
    // The y coordinate is also rounded to the grid, not only x and z.
    var inverseTileSize = 1.0f / tileSize;
    // Shouldn't be 0 or below, but just in case set to position;
    if (inverseTileSize > 0.0f)
    {
      // Go from Iso space to Obsturction Space
      Vector3 floatObstructionPos = position * inverseTileSize;

      // Round floatObstutructionCoords
      floatObstructionPos = new Vector3(Mathf.Round(floatObstructionPos.x),
                                        Mathf.Round(floatObstructionPos.y),
                                        Mathf.Round(floatObstructionPos.z));

      // Go back to Iso space
      floatObstructionPos *= tileSize;

      return floatObstructionPos;
    }

    return position;
  }

  /// <summary>
  /// Create the Obstruction Map based on collecting SVObstruction and
  /// SVMapVertex data, which is an array of blockers indicating where
  /// placement is or is not allowed.
  /// </summary>
  private void CreateObstructionMap ()
  {
    isGameLoaded = true;
    // tileSize is replaced here, in Start. Any coordinate conversion done before this uses the
    // default value of 45.
    tileSize = (float)PelneVexDatabase.GetSetting("tileSize");

    // These are sentinels so the first active zone sets the real bounds. If no zone qualifies, the
    // loops below run from 100000 to -100000 and mark no cells.
    int worldMinEdgeX = 100000;
    int worldMaxEdgeX = -100000;
    int worldMinEdgeY = 100000;
    int worldMaxEdgeY = -100000;

    Dictionary<string, ProtoMapZone> mapZones = PelneVexDatabase.GetDataByType<ProtoMapZone>(true);
    foreach (var mapZone in mapZones.Values) {
      if (mapZone.isActive && mapZone.isEverything == false) {
        worldMinEdgeX = Mathf.Min(worldMinEdgeX, mapZone.xTileOrigin);
        // The maximum is origin plus count, one past the zone's last tile. Because the fill loop
        // below uses <=, it also marks that extra row and column.
        worldMaxEdgeX = Mathf.Max(worldMaxEdgeX, mapZone.xTileOrigin + mapZone.tilesX);
        worldMinEdgeY = Mathf.Min(worldMinEdgeY, mapZone.yTileOrigin);
        worldMaxEdgeY = Mathf.Max(worldMaxEdgeY, mapZone.yTileOrigin + mapZone.tilesY);
      }
    }
    WORLD_MIN_EDGE_X = worldMinEdgeX;
    WORLD_MIN_EDGE_Y = worldMinEdgeY;
    WORLD_MAX_EDGE_X = worldMaxEdgeX;
    WORLD_MAX_EDGE_Y = worldMaxEdgeY;

    this.blockers.Clear();

    for (int blockerX = worldMinEdgeX; blockerX <= worldMaxEdgeX; ++blockerX)
    {
      for (int blockerY = worldMinEdgeY; blockerY <= worldMaxEdgeY; ++blockerY)
      {
        int key = MakeKey(blockerX, blockerY);
        // The whole world rectangle is pre-marked Loading, which is part of AlwaysObstructed.
        // Cells stay blocked until a RemoveObstructedArea call with Loading clears them.
        this.blockers[key] = TerrainType.Loading; // Everything is blocked until loaded
      }
    }

    var obstructionMap = PelneVexDatabase.GetDataByType<ProtoMapObstruction>(true);
    // Obstruction entries are merged into the Loading fill through AddObstructionAt. Because of
    // the merge rule there, a cell that already has Loading cannot take a terrain value that also
    // contains Loading.
    foreach (var obstructionEntry in obstructionMap)
    {
      var obstructionData = obstructionEntry.Value;
      if (obstructionData.coordinateKeys != null && obstructionData.terrainData != null)
      {
        // coordinateKeys and terrainData are read as parallel lists by index, so terrainData must
        // be at least as long as coordinateKeys.
        for (int i = 0; i < obstructionData.coordinateKeys.Count; ++i)
        {
          int x;
          int z = 0;

          DecodeKey(obstructionData.coordinateKeys[i], out x, out z);
          this.AddObstructionAt(x, z, obstructionData.terrainData[i]);
        }
      }
    }
  }

  /// <summary>
  /// Encode 2 coordinates into a key
  /// </summary>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <returns></returns>
  public static int MakeKey(int x, int y)
  {
    // Each coordinate is cast to ushort, so only its low 16 bits survive and x lands in the high
    // half, y in the low half. Example: MakeKey(-1, 2) gives 0xFFFF0002, which is -65534 as an
    // int.
    ushort xKey = (ushort)x;
    ushort yKey = (ushort)y;
    int coordinateKey = (xKey << 16) | yKey;
    return coordinateKey;
  }

  /// <summary>
  /// Decode a key into 2 coordinates
  /// </summary>
  /// <param name="key"></param>
  /// <returns></returns>
  private void DecodeKey(int key, out int x, out int y)
  {
    // The arithmetic shift sign-extends the high half and the Int16 cast sign-extends the low
    // half. Negative coordinates from -32768 to 32767 therefore round-trip, e.g. -65534 decodes
    // back to (-1, 2).
    x = key >> 16;
    y = (Int16)(key & 0x0000FFFF);
  }

  /// <summary>
  /// Add an entry in our obstruction map
  /// </summary>
  /// <param name="x">Obstruction Space Coordinate</param>
  /// <param name="z">Obstruction Space Coordinate</param>
  /// <param name="flags"></param>
  private void AddObstructionAt(int x, int z, TerrainType terrainType)
  {
    int key = MakeKey(x, z);
    this.AddObstructionAt(key, terrainType);
  }

  /// <summary>
  /// Decodes keys and converts to string
  /// </summary>
  /// <param name="key"></param>
  /// <returns></returns>
  private string DecodeKeyToString(int key)
  {
    int x, y;
    DecodeKey(key, out x, out y);
      
    return "( " + x + ", " + y + " )";
  }

  /// <summary>
  /// Add an entry in our obstruction map
  /// </summary>
  /// <param name="key">Encoded version of map coordinates.</param>
  /// <param name="flags">Obstruction flags.</param>
  private void AddObstructionAt(int key, TerrainType terrainType)
  {
    // Multiple entries allowed, but will realias them to be 1 entry with all the bits set
    TerrainType terrain = TerrainType.None;
    // Cells are merged rather than duplicated. A flag already present is left as it is, and any
    // new bits are ORed into the same entry.
    if (!this.blockers.TryGetValue(key, out terrain))
    {
      this.blockers.Add(key, terrainType);
    }
    else if ((terrain & terrainType) == 0)
    {
      terrain |= terrainType;
      this.blockers[key] = terrain;
    }
  }

  /// <summary>
  /// Remove specified terrain type to the obstruction cell.
  /// </summary>
  /// <param name="key">The obstruction cell to update.</param>
  /// <param name="terrainType">The terrain type(s) to mark as passable.</param>
  private void RemoveObstruction(int key, TerrainType terrainType)
  {
    // Find the cell containing the obstruction data
    TerrainType terrain = TerrainType.None;
    if (this.blockers.TryGetValue(key, out terrain) == false || terrain == TerrainType.None)
    {
      int x, z;
      this.DecodeKey(key, out x, out z);
      return;
    }

    // Update the cell with the removed obstruction.
    terrain &= ~terrainType;
    this.blockers[key] = terrain;
  }

  /// <summary>
  /// Check if the specified tile is obstructed for a terrain type.
  /// </summary>
  /// <param name="key">Encoded tile value</param>
  /// <param name="testTerrainType">The terrain type(s) to check.</param>
  /// <returns>True if the tile is obstructed.</returns>
  private bool IsObstructed(int key, TerrainType testTerrainType)
  {
      bool isObstructed = true;

      TerrainType terrain = TerrainType.None;
      // A missing key counts as obstructed and a None cell as unobstructed. Otherwise a cell is
      // blocked only when it shares at least one bit with the tested types.
      if (this.blockers.TryGetValue(key, out terrain) == false)
      {
        isObstructed = true;
      }
      else if (terrain == TerrainType.None)
      {
        isObstructed = false;
      }
      else
      {
        isObstructed = (testTerrainType & terrain) != 0;
      }

      return isObstructed;
  }

  /// <summary>
  /// Check if the specified tile is obstructed for a terrain type.
  /// </summary>
  /// <param name="key">Encoded tile value</param>
  /// <param name="testTerrainType">The terrain type(s) to check.</param>
  /// <param name="terrain">The terrian obstruction(s).</param>
  /// <returns>True if the tile is obstructed.</returns>
  private bool IsObstructed(int key, TerrainType testTerrainType, out TerrainType terrain)
  {
    bool isObstructed = true;

    if (this.blockers.TryGetValue(key, out terrain) == false)
    {
      isObstructed = true;
    }
    else if (terrain == TerrainType.None)
    {
      isObstructed = false;
    }
    else
    {
      isObstructed = (testTerrainType & terrain) != 0;
    }

    return isObstructed;
  }

  /// <summary>
  /// Check if the specified tile is obstructed for a terrain type.
  /// </summary>
  /// <param name="x">The obstruction cell x-coordinate to test.</param>
  /// <param name="z">The obstruction cell z-coordinate to test.</param>
  /// <param name="testTerrainType">The terrain type(s) to check.</param>
  /// <returns>True if the tile is obstructed.</returns>
  private bool IsObstructed(int x, int z, TerrainType testTerrainType)
  {
    int key = MakeKey(x, z);
    return this.IsObstructed(key, testTerrainType);
  }


  /// <summary>
  /// Calculation for the left/top edge of a building based on its center position
  /// </summary>
  /// <param name="position"></param>
  /// <param name="sizeX"></param>
  /// <param name="sizeZ"></param>
  /// <returns></returns>
  private static Vector2 GetMinExtentForIso(Vector3 position, int sizeX, int sizeZ)
  {
    // The size is divided by 2.0f so odd sizes give half-tile offsets. A 3-wide building at x=0
    // has its left edge at -67.5.
    float leftX = position.x - sizeX / 2.0f * tileSize;
    float topZ = position.z - sizeZ / 2.0f * tileSize;
    Vector2 leftTop = new Vector2(leftX, topZ);
    return leftTop;
  }

  /// <summary>
  /// Calculate the iso origin point to place a object in the iso world
  /// </summary>
  /// <param name="isoPosition">The top-left corner of the object</param>
  /// <param name="sizeX"></param>
  /// <param name="sizeZ"></param>
  /// <returns>object origin position in world space</returns>
  private Vector3 CenterIsoInFootprint(Vector3 isoPosition, int sizeX, int sizeZ)
  {
    isoPosition.x += sizeX / 2.0f * tileSize;
    isoPosition.z += sizeZ / 2.0f * tileSize;
    return isoPosition;
  }

  /// <summary>
  /// Calculate the starting x and z obstruction coordinates for this entity position.
  ///  Top, left corner.
  /// </summary>
  /// <param name="_selectedEntityIsoPos"></param>
  /// <param name="sizeX"></param>
  /// <param name="sizeZ"></param>
  /// <param name="startX"></param>
  /// <param name="startZ"></param>
  public static void GetStartObstruction(Vector3 _selectedEntityIsoPos, int sizeX, int sizeZ, out int startX, out int startZ)
  {
    Vector2 leftTop = GetMinExtentForIso(_selectedEntityIsoPos, sizeX, sizeZ);
    // The half-tile nudge before flooring snaps the left edge to the nearest tile boundary. With
    // tileSize 45, a 2x2 building centred at x=90 has its left edge at 45, and floor(67.5/45)=1
    // gives start tile 1.
    startX = IsoToObstructionX(leftTop.x + 0.5f * tileSize);
    startZ = IsoToObstructionZ(leftTop.y + 0.5f * tileSize);
  }

  private IEnumerable<int> CoveredObstructionCells(Vector3 _selectedEntityIsoPos, int sizeX, int sizeZ)
  {
    int startX;
    int startZ;
    GetStartObstruction(_selectedEntityIsoPos, sizeX, sizeZ, out startX, out startZ);
    return this.CoveredObstructionCells(startX, startZ, sizeX, sizeZ);
  }

  private IEnumerable<int> CoveredObstructionCells(int startX, int startZ, int sizeX, int sizeZ)
  {
    // Cells run from start up to, but not including, start plus size, giving exactly sizeX*sizeZ
    // keys. This is a lazy iterator, so it re-reads the map on every pass.
    for (int x = startX; x < startX + sizeX; ++x)
    {
      for (int z = startZ; z < startZ + sizeZ; ++z)
      {
        yield return MakeKey(x, z);
      }
    }
  }

  public delegate void ObstructionVisitor(int x, int z);

  public static void VisitObstructionCells(Vector3 _selectedEntityIsoPos, int sizeX, int sizeZ, ObstructionVisitor visitor)
  {
    int startX;
    int startZ;
    GetStartObstruction(_selectedEntityIsoPos, sizeX, sizeZ, out startX, out startZ);

    for (int x = startX; x < startX + sizeX; ++x)
    {
      for (int z = startZ; z < startZ + sizeZ; ++z)
      {
        visitor(x, z);
      }
    }
  }

  /// <summary>
  /// Check if the specified area in isometric space is blocked by any obstructions.
  /// Falls within the boundaries and does not collide with any other obstructions.
  /// </summary>
  /// <param name="selectedEntityIsoPos">The isometric coordinates of the center point of the building</param>
  /// <param name="sizeX">The number of tiles in the x-axis</param>
  /// <param name="sizeZ">The number of tiles in the z-axis</param>
  /// <param name="terrainType">The terrain types are obstructed to check.</param>
  /// <returns>True if the area is obstructed.</returns>
  public bool IsAreaObstructed(Vector3 selectedEntityIsoPos, int sizeX, int sizeZ, TerrainType terrainType)
  {
    Vector2 leftTop = GetMinExtentForIso(selectedEntityIsoPos, sizeX, sizeZ);
    int startX = IsoToObstructionX(leftTop.x + 0.5f * tileSize);
    int startZ = IsoToObstructionZ(leftTop.y + 0.5f * tileSize);
    return this.IsAreaObstructed(startX, startZ, sizeX, sizeZ, terrainType);
  }

  private bool IsAreaObstructed(int startX, int startZ, int sizeX, int sizeZ, TerrainType terrainType)
  {
    foreach (int key in this.CoveredObstructionCells(startX, startZ, sizeX, sizeZ))
    {
        if (this.IsObstructed(key, terrainType))
        {
          return true;
        }
    }

    return false;
  }

  /// <summary>
  /// Check if the specified area in isometric space is blocked by any obstructions.
  /// Falls within the boundaries and does not collide with any other obstructions.
  /// </summary>
  /// <param name="position">The isometric coordinates of the center point of the building</param>
  /// <param name="sizeX">The number of tiles in the x-axis</param>
  /// <param name="sizeZ">The number of tiles in the z-axis</param>
  /// <param name="terrainType">The terrain types are obstructed to check.</param>
  /// <param name="obstructionType">The terrain type of the obstruction.</param>
  /// <returns>True if the area is obstructed.</returns>
  public bool IsAreaObstructed(Vector3 selectedEntityIsoPos, int sizeX, int sizeZ, TerrainType terrainType, out TerrainType obstructionType)
  {
    Vector2 leftTop = GetMinExtentForIso(selectedEntityIsoPos, sizeX, sizeZ);
    int startX = IsoToObstructionX(leftTop.x + 0.5f * tileSize);
    int startZ = IsoToObstructionZ(leftTop.y + 0.5f * tileSize);
    return this.IsAreaObstructed(startX, startZ, sizeX, sizeZ, terrainType, out obstructionType);
  }

  private bool IsAreaObstructed(int startX, int startZ, int sizeX, int sizeZ, TerrainType terrainType, out TerrainType obstructionType)
  {
    foreach (int key in this.CoveredObstructionCells(startX, startZ, sizeX, sizeZ))
    {
        if (this.IsObstructed(key, terrainType, out obstructionType))
        {
          return true;
        }
    }

    obstructionType = TerrainType.None;
    return false;
  }

  /// <summary>
  /// Retrieve the area of obstructions with their obstruction types.
  /// </summary>
  /// <param name="selectedEntityIsoPos"></param>
  /// <param name="sizeX"></param>
  /// <param name="sizeZ"></param>
  /// <param name="testTerrain"></param>
  /// <returns>A two-dimensial array with where the element value represents what obstructions
  /// exist at the coordinate in relevant space.</returns>
  public TerrainType[,] GetObstructedArea(Vector3 selectedEntityIsoPos, int sizeX, int sizeZ, TerrainType testTerrain = TerrainType.All)
  {
    Vector2 leftTop = GetMinExtentForIso(selectedEntityIsoPos, sizeX, sizeZ);
    int startX = IsoToObstructionX(leftTop.x + 0.5f * tileSize);
    int startZ = IsoToObstructionZ(leftTop.y + 0.5f * tileSize);

    // allocated based on sizeX and sizeZ because it is based off of iso position
    TerrainType[,] areaArray = new TerrainType[sizeX, sizeZ];

    foreach (int key in this.CoveredObstructionCells(startX, startZ, sizeX, sizeZ))
    {
      TerrainType terrainType = TerrainType.None;
      if (this.IsObstructed(key, testTerrain, out terrainType))
      {
        int x, z;
        this.DecodeKey(key, out x, out z);

        // since testTerrain can be stretched beyond the size given, check bounds
        int xPos = x - startX;
        int zPos = z - startZ;
        if (xPos >= 0 && zPos >= 0 && xPos < sizeX && zPos < sizeZ)
        {
          areaArray[x - startX, z - startZ] = terrainType;
        }
      }
    }

    return areaArray;
  }
  
  /// <summary>
  /// Add a terrain type into the obstruction map
  /// </summary>
  /// <param name="selectedEntityIsoPos"></param>
  /// <param name="sizeX"></param>
  /// <param name="sizeZ"></param>
  /// <param name="terrainType"></param>
  public void AddObstructedArea(Vector3 selectedEntityIsoPos, int sizeX, int sizeZ, TerrainType terrainType)
  {
    foreach (int key in this.CoveredObstructionCells(selectedEntityIsoPos, sizeX, sizeZ))
    {
        this.AddObstructionAt(key, terrainType);
    }

    this.ForceDebugGridToUpdate();
  }
  
  /// <summary>
  /// Remove an obstruction from the map by specifying a type
  /// </summary>
  /// <param name="selectedEntityIsoPos"></param>
  /// <param name="sizeX"></param>
  /// <param name="sizeZ"></param>
  /// <param name="terrainRemoveFlags"></param>
  public void RemoveObstructedArea(Vector3 selectedEntityIsoPos, int sizeX, int sizeZ, TerrainType terrainType)
  {
    // On quit, this function was getting called, so I pulled out large chunk of code
    //  if that was the cause of a crash
    if (this.blockers == null)
    {
      return;
    }

    foreach (int key in this.CoveredObstructionCells(selectedEntityIsoPos, sizeX, sizeZ))
    {
        this.RemoveObstruction(key, terrainType);
    }

    this.ForceDebugGridToUpdate();
  }

  public void RemoveObstructedArea(int startX, int startZ, int sizeX, int sizeZ, TerrainType terrainType)
  {
    if (this.blockers == null)
    {
      return;
    }

    // The far edge is clamped first, from the unclamped start plus size. The start is then clamped
    // and the size recomputed, so the area is trimmed to the world bounds instead of shifted.
    int worldMaxX = Mathf.Clamp(startX + sizeX, SVObstructionManager.WORLD_MIN_EDGE_X, SVObstructionManager.WORLD_MAX_EDGE_X);
    int worldMaxZ = Mathf.Clamp(startZ + sizeZ, SVObstructionManager.WORLD_MIN_EDGE_Y, SVObstructionManager.WORLD_MAX_EDGE_Y);
    startX = Mathf.Clamp(startX, SVObstructionManager.WORLD_MIN_EDGE_X, SVObstructionManager.WORLD_MAX_EDGE_X);
    startZ = Mathf.Clamp(startZ, SVObstructionManager.WORLD_MIN_EDGE_Y, SVObstructionManager.WORLD_MAX_EDGE_Y);
    sizeX = worldMaxX - startX;
    sizeZ = worldMaxZ - startZ;

    // An area that lies entirely outside the world, or has zero size, ends up with a non-positive
    // size and removes nothing.
    if (sizeX <= 0 || sizeZ <= 0)
    {
      // outside the bounds
      return;
    }

    foreach (int key in this.CoveredObstructionCells(startX, startZ, sizeX, sizeZ))
    {
        this.RemoveObstruction(key, terrainType);
    }

    this.ForceDebugGridToUpdate();
  }

  /// <summary>
  /// Determines if an isometric coordinate is within the player's expanded area.
  /// </summary>
  /// <param name="position">The position to check.</param>
  /// <returns>False if the position is outside of the expanded area,
  ///          True if the position is within the expanded area.</returns>
  public bool IsInPlayableArea(Vector3 position)
  {
    int x = IsoToObstructionX(position.x);
    int z = IsoToObstructionZ(position.z);

    return this.IsInPlayableArea(x, z);
  }

  public bool IsInPlayableArea(int x, int z)
  {
    // With no expansion manager registered, every tile counts as playable.
    if (this._expansionManager == null)
    {
      return true;
    }

    return this._expansionManager.IsExpansion(x, z);
  }

  /// <summary>
  /// This method attempts to scan for a nearby position where the specified
  /// building location is unblocked.
  /// </summary>
  /// <param name="startPosition">World position to search from</param>
  /// <param name="obstruction">Obstruction data describing the object in question so that the correct 
  ///  set of blockers can be searched</param>
  /// <param name="openPosition">If no valid spot is found, we set the resulting position to the start position</param>
  /// <param name="maxDistanceToCheck">The maximum distance to search from to find an open spot</param>
  /// <returns>True if we found an open spot, False if a spot was not found and openPositon is the start position.</returns>
  public bool FindOpenPlacementLocation(Vector3 position, SVObstruction obstruction, out Vector3 openPosition, int maxDistanceToCheck, TerrainType terrainType)
  {
    openPosition = position;

    Vector2 leftTop = GetMinExtentForIso(position, obstruction.sizeX, obstruction.sizeZ);
    int startX = IsoToObstructionX(leftTop.x + 0.5f * tileSize);
    int startZ = IsoToObstructionZ(leftTop.y + 0.5f * tileSize);

    // Determine if the area is within the boundaries, if not, then clamp it.
    startX = Mathf.Max(startX, WORLD_MIN_EDGE_X);
    startX = Mathf.Min(startX, WORLD_MAX_EDGE_X);
    startZ = Mathf.Max(startZ, WORLD_MIN_EDGE_Y);
    startZ = Mathf.Min(startZ, WORLD_MAX_EDGE_Y);

    // The search covers only a maxDistanceToCheck square toward +x and +z from the clamped start,
    // never toward negative coordinates. Zero or a negative value finds nothing.
    for (int x = startX; x < startX + maxDistanceToCheck; ++x)
    {
        for (int z = startZ; z < startZ + maxDistanceToCheck; ++z)
        {
            if (!this.IsAreaObstructed(x, z, obstruction.sizeX, obstruction.sizeZ, terrainType))
            {
                // We found a spot
                openPosition.x = ObstructionToIsoX(x);
                openPosition.z = ObstructionToIsoZ(z);
                openPosition = CenterIsoInFootprint(openPosition, obstruction.sizeX, obstruction.sizeZ);
                return true;
            }
        } // height
    } // width
    
    return false;
  }
  
  /// <summary>
  /// Get the minimum coordinates in isometric space.
  /// </summary>
  /// <returns>A vector containing the minimum area defined in isometric space.</returns>
  public static Vector3 GetWorldMinimumCoordsIso()
  {
    Vector3 worldMins = new Vector3(ObstructionToIsoX(WORLD_MIN_EDGE_X), ObstructionToIsoZ(WORLD_MIN_EDGE_Y), 0.0f);
    return worldMins;
  }

  /// <summary>
  /// Get the maximum coordinates in isometric space.
  /// </summary>
  /// <returns>A vector containing the maximum area defined in isometric space.</returns>
  public static Vector3 GetWorldMaximumCoordsIso()
  {
    Vector3 worldMaxes = new Vector3(ObstructionToIsoX(WORLD_MAX_EDGE_X), ObstructionToIsoZ(WORLD_MAX_EDGE_Y), 0.0f);
    return worldMaxes;
  }
  #endregion

  // -----------------------------------

  #region Static functions

  /// <summary>
  /// Convert delimiter strings into an TerrainType.
  /// </summary>
  /// <param name="flagsString"></param>
  /// <returns></returns>
  public static TerrainType ConvertFromString(string flagsString)
  {
    TerrainType terrain = TerrainType.None;

    if (!string.IsNullOrEmpty(flagsString))
    {
        // Names are separated by '|'. Unknown names are skipped, and the parse is case-sensitive
        // with no trimming, so " Water" is dropped.
        string[] flagStrings = flagsString.Split(new char[]{'|'});
        for (int i = 0, count = flagStrings.Length; i < count; ++i)
        {
            try
            {
                TerrainType t = (TerrainType)Enum.Parse(typeof(TerrainType), flagStrings[i]);
                terrain |= t;
            }
            catch (ArgumentException) { }
        }
    }

    return terrain;
  }

  /// <summary>
  /// Convert ObstructionFlags into a string. Use this method for storing ObstructionFlags.
  /// </summary>
  /// <param name="data"></param>
  /// <returns></returns>
  public static string ConvertToString(TerrainType data)
  {
    string result = string.Empty;
    var values = Enum.GetValues(typeof(TerrainType));

    // None is a special case
    if (data == TerrainType.None)
    {
      result = TerrainType.None.ToString();
    }
    else
    {
      // This flag is true once a name has been written, and it decides when a separator
      // is written.
      bool nameWritten = false;   
      // This starts at index 1 to skip None, whose zero value would match every input. Combined
      // values such as AllWater are also listed whenever all their bits are set.
      for (int i = 1, count = values.Length; i < count; ++i)
      {
        var flag = (TerrainType)values.GetValue(i);
        if ((data & flag) == flag)
        {
            if (nameWritten)
            {
                result += "|";
            }
            result += flag.ToString();
            nameWritten = true;
        }
      }
    }
    
    return result;
  }
  #endregion

  // -----------------------------------

  #region Collision Testing Methods

  private void ForceDebugGridToUpdate()
  {
  }
  
#endregion

}
