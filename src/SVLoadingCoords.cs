/*
 * Orders map chunk keys, written as "x,y" strings, in concentric square rings around a configured
 * center chunk, so entity loading starts at the center and spreads outward. VisitLoadingCoords
 * walks enough rings to cover the world edges, clears each chunk's Loading obstruction outside
 * visit mode, and fills the static binsInLoadOrder cache one entry at a time.
 * GetLoadingBin(GameObject) maps an object's obstruction cells to chunk keys and returns the key
 * earliest in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SVLoadingCoords
{
	struct CoordInfo
	{
		public readonly int index;
		public readonly int x, y;
		public CoordInfo(int index, int x, int y)
		{
			this.index = index;
			this.x = x;
			this.y = y;
		}
	}
	
	static List<string> binsInLoadOrder = new List<string>();

	/// <summary>
	/// Chunk width in world tiles, read from the tilesPerExpansion setting on each access.
	/// </summary>
	static int tileSize
	{
		get { return (int)PelneVexDatabase.GetSetting("tilesPerExpansion"); }
	}
	
	/// <summary>
	/// Floor division, so negatives round down: with 16, x = -1 gives -1 and x = 31 gives 1.
	/// </summary>
	static string GetLoadingBin(int x, int y)
	{
		x = Mathf.FloorToInt((float)x / tileSize);
		y = Mathf.FloorToInt((float)y / tileSize);
		
		return string.Format("{0},{1}", x, y);
	}
	
	// Iterate through the bins in concentric rings around the center bin.
	static IEnumerable<CoordInfo> RingGenerator(int maxRing)
	{
		int offsetx = (int) PelneVexDatabase.GetSetting("mapChunkCenterX");
		int offsetz = (int) PelneVexDatabase.GetSetting("mapChunkCenterZ");

		// Ring zero.
		yield return new CoordInfo(0, offsetx, offsetz);
		
		// Other rings.
		int index = 1;
		// Ring r yields 8r cells, 2r per side, starting at (-r,-r) with x increasing; ring 1 is
		// (-1,-1),(0,-1),(1,-1),(1,0),(1,1),(0,1),(-1,1),(-1,0). Indices run on from 0, so ring r
		// starts at index (2r-1)^2.
		for(int ring = 1; ring <= maxRing; ring++)
		{
			int x = -ring;
			int y = -ring;
			
			while(x < ring)
			{
				yield return new CoordInfo(index, x + offsetx, y + offsetz);
				x++;
				index++;
			}
			
			while(y < ring)
			{
				yield return new CoordInfo(index, x + offsetx, y + offsetz);
				y++;
				index++;
			}
			
			while(x > -ring)
			{
				yield return new CoordInfo(index, x + offsetx, y + offsetz);
				x--;
				index++;
			}
			
			while(y > -ring)
			{
				yield return new CoordInfo(index, x + offsetx, y + offsetz);
				y--;
				index++;
			}
		}
	}

	// Iterates over every possible bin key, grouping them based on the order
	// in which entities should be loaded. Using a concentric-ring pattern is
	// not guaranteed to provide the best results, but it should be reasonably
	// good.
	public static IEnumerable<string> VisitLoadingCoords()
	{
		int offsetx = (int) PelneVexDatabase.GetSetting("mapChunkCenterX");
		int offsetz = (int) PelneVexDatabase.GetSetting("mapChunkCenterZ");
		int maxx = Mathf.FloorToInt((float)SVObstructionManager.WORLD_MAX_EDGE_X / tileSize)+offsetx;
		int maxy = Mathf.FloorToInt((float)SVObstructionManager.WORLD_MAX_EDGE_Y / tileSize)+offsetz;
		int minx = Mathf.FloorToInt((float)SVObstructionManager.WORLD_MIN_EDGE_X / tileSize)+offsetx;
		int miny = Mathf.FloorToInt((float)SVObstructionManager.WORLD_MIN_EDGE_Y / tileSize)+offsetz;
		// maxRing is the largest edge distance, in chunks, from any world bound.
		int ringx = Mathf.Max(maxx, -minx);
		int ringy = Mathf.Max(maxy, -miny);
		int maxRing = Mathf.Max(ringx, ringy);
		
		// Each bin yielded is the next in ring order, so each GetLoadingBinIndex call appends
		// exactly one cache entry.
		binsInLoadOrder.Clear();
		foreach(CoordInfo coord in RingGenerator(maxRing))
		{
			if( !SVGameManager.VisitMode )
			{
				RemoveObstructionForLoadingCoord( coord.x, coord.y );
			}
			
			string bin = string.Format("{0},{1}", coord.x, coord.y);
			GetLoadingBinIndex(bin);
			yield return bin;
		}
	}
		
	static void RemoveObstructionForLoadingCoord( int x, int z )
	{
		var om = SVObstructionManager.Instance;
		
		// Remove the chunk's loadable obstruction data.
		om.RemoveObstructedArea(
			x * tileSize,
			z * tileSize,
			tileSize,
			tileSize,
			SVObstructionManager.TerrainType.Loading);
	}

	/// <summary>
	/// Extends the cache lazily by resuming RingGenerator(150) where the cache ends, which relies
	/// on the cache holding bins only in ring order. Because indices are consecutive from 0, the
	/// returned index equals the position in binsInLoadOrder. Bins beyond ring 150 throw.
	/// </summary>
	static int GetLoadingBinIndex(string loadingBin)
	{
		var index = binsInLoadOrder.IndexOf(loadingBin);
		if(index != -1)
		{
			return index;
		}

		var infos = RingGenerator(150).Skip(binsInLoadOrder.Count);
		foreach(CoordInfo info in infos)
		{
			string bin = string.Format("{0},{1}", info.x, info.y);
			
			binsInLoadOrder.Add(bin);
			if(bin == loadingBin)
			{
				return info.index;
			}
		}

		throw new System.Exception("If this line is reached, the algorithm is broken.  Attempted bin: '" + loadingBin + "'");
	}
	
	public static string GetLoadingBin(GameObject go)
	{
		var obstruction = go.GetComponent<SVObstruction>();
		// Objects without an SVObstruction count as 1x1.
		int sizeX = obstruction != null ? obstruction.sizeX : 1;
		int sizeZ = obstruction != null ? obstruction.sizeZ : 1;

		// Use the minimum index of all the obstruction
		// cells an obstruction is using.
		int bestBin = -1;
		SVObstructionManager.VisitObstructionCells(
			go.transform.position,
			sizeX,
			sizeZ, (x, z) =>
		{
			string bin = GetLoadingBin(x, z);
			int index = GetLoadingBinIndex(bin);
			if(bestBin < 0 || bestBin > index)
			{
				bestBin = index;
			}
		});

		// If no cell was visited, bestBin stays -1 and the first cached bin is returned.
		return binsInLoadOrder[Mathf.Max(0, bestBin)];
	}
}
