/*
 * Chooses and places random obstacles when a land expansion is first created, trying to keep the
 * world's total clearing costs even across cost items. AddObstacles enumerates every way to split
 * the configured obstacle count among the obstacle protos flagged for expansions, scores each
 * split with getCostVariance against the costs of obstacles already in the world, keeps those
 * within a configured range of the best score and places one of them at random. Each instance is
 * one candidate split, mapping proto id to count. The filtered proto set is cached statically on
 * first use and shared by every method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
	This class is a container class for all the randomly placed non-ProtoLandExpansionPiece
	 tech that reside within ProtoLandExpansions.
*/
public class LandExpansionObstacles
{
	public const string OBSTACLES_COUNT_SETTING_KEY = "LandExpansionObstaclesCount";
	public const string COST_VARIANCE_RANGE_SETTING_KEY = "LandExpansionObstaclesCostVarianceRange";
	private static bool debug = false;

	/// <summary>
	/// Proto id to number of that obstacle in this candidate; a zero entry marks a proto already
	/// decided during enumeration.
	/// </summary>
	private Dictionary<string, int> obstacles = new Dictionary<string, int>();
	/// <summary>
	/// Filled once by FilterProtoObstacles and never cleared, so later database changes are not
	/// picked up.
	/// </summary>
	private static Dictionary<string, ProtoObstacles> _protoObstacles;

    public LandExpansionObstacles()
    {
    }

    public static int GetObstaclesCount()
    {
    	return (int) PelneVexDatabase.GetSetting(OBSTACLES_COUNT_SETTING_KEY);
    }

    public static float GetCostVarianceRange()
    {
    	return (float) PelneVexDatabase.GetSetting(COST_VARIANCE_RANGE_SETTING_KEY);
    }

    //Return a dictionary with the total costs count of the obstacles in all expansions.
    public static Dictionary<string, int> GetObstacleCosts()
    {
    	Dictionary<string, ProtoObstacles> protos = FilterProtoObstacles();
    	Dictionary<string, int> costs = new Dictionary<string, int>();
		foreach (string protoId in protos.Keys)
		{
			ProtoObstacles proto = protos[protoId];
			// Existing obstacles are counted from live world entities, so the totals reflect what
			// is currently placed.
			HashSet<GameObject> gos = SVEntitiesManager.GetWorldEntitiesByProtoId(protoId);
			int existingObstaclesCount = gos.Count;

			int currentCostItemAmount = 0;
			// TryGetValue leaves 0 when the cost item is new, so the first proto using a cost item
			// starts from zero; only the first clearing part's cost is counted.
			costs.TryGetValue(proto.clearingParts[0].costItem, out currentCostItemAmount);
			currentCostItemAmount += proto.clearingParts[0].costAmount * existingObstaclesCount;
			costs[proto.clearingParts[0].costItem] = currentCostItemAmount;
		}    
    	return costs;
    }

    public static float CalculateVariance(List<int> costs)
    {
    	float sum = 0;
    	foreach(int cost in costs)
    	{
    		sum += cost;
    	}
    	// Population variance (divides by count, not count - 1); for example [2, 4] gives avg 3
    	// and variance (1 + 1) / 2 = 1.
    	float avg = sum / costs.Count;
    	float v = 0;
    	foreach(int cost in costs)
    	{
			float delta = (cost - avg);
			float deltaSq = delta * delta;
    		v += deltaSq;
    	}
		v /= costs.Count;
    	return v;
    }

    //Return a dictionary of ProtoObstacles where generateOnExpansion is true.
	private static Dictionary<string, ProtoObstacles> FilterProtoObstacles()
	{
		if (_protoObstacles == null)
		{
	    	_protoObstacles = new Dictionary<string, ProtoObstacles>();
	    	Dictionary<string, ProtoObstacles> protos = PelneVexDatabase.GetDataByType<ProtoObstacles>(true);
	    	foreach (KeyValuePair<string, ProtoObstacles> pobs in protos)
	    	{
	    		// Only protos flagged generateOnExpansion take part in generation and costing.
	    		if (pobs.Value.generateOnExpansion)
	    		{
	    			_protoObstacles.Add(pobs.Key, pobs.Value);
	    		}		
	    	}
	    }
    	return _protoObstacles;
	}

	//This adds new random obstacles to the expansion when it's first created, choosing
	//the combination of obstacles with the closest cost (variance) to previous expansions.
    public static void AddObstacles(ProtoLandExpansion expansion)
    {
    	Dictionary<string, ProtoObstacles> protos = FilterProtoObstacles();
    	Dictionary<string, int> allCosts = GetObstacleCosts();
		if (debug)
		{
    		string costString = "{";
    		int ctr = 0;
			foreach (KeyValuePair<string, int> costTypeAmount in allCosts)
			{
				costString += costTypeAmount.Key + ":" + costTypeAmount.Value;
				ctr++;
				if (ctr < allCosts.Count)
				{
					costString += ",";
				}
			}
			costString += "}";
    	}

		// Generate a nested list of all possibilities of LandExpansionObstacles using protos.
    	int obstaclesCount = GetObstaclesCount();
    	List<LandExpansionObstacles> validObstacles = new List<LandExpansionObstacles>();
    	// Depth-first enumeration: each popped candidate either reaches the target count, is
    	// expanded by assigning a count to the next unassigned proto, or dies. With protos A and B
    	// and a count of 2 this yields {A:2}, {A:1,B:1} and {A:0,B:2}.
    	Stack<LandExpansionObstacles> possibilityStack = new Stack<LandExpansionObstacles>();
    	possibilityStack.Push(new LandExpansionObstacles());
    	while(possibilityStack.Count > 0)
    	{
    		LandExpansionObstacles option = possibilityStack.Pop();
    		// Accepted as soon as the total is reached, without assigning the remaining protos, so
    		// each split is produced exactly once.
    		if (option.getTotalObstacles() == obstaclesCount)
    		{
    			validObstacles.Add(option);
    		}
    		else if (option.getTotalObstacles() < obstaclesCount)
    		{
    			// Empty once every proto has been assigned, so a candidate still below the count
    			// ends here.
    			List<LandExpansionObstacles> nextObstacles = option.getNextObstacleTypes(obstaclesCount);
    			if (nextObstacles != null)
    			{
    				foreach(LandExpansionObstacles nextObstacle in nextObstacles)
    				{
						possibilityStack.Push(nextObstacle);   					
					}	
				}			
    		}
    		else
    		{
	    		SVDebugLog.SplunkLog("LandExpansionObstacles.AddObstacle newObstaclesOption.getTotalObstacles()=" + option.getTotalObstacles() + " > numNewObstacles=" + obstaclesCount, "", "");
    		}
    	}
    	// Ascending by variance; each comparison rebuilds the world cost totals through
    	// getCostVariance.
    	validObstacles.Sort(CompareCostVariance);
    	if (validObstacles.Count < 1)
    	{
    		SVDebugLog.SplunkLog("LandExpansionObstacles.AddObstacles validObstacles.Count=" + validObstacles.Count + " < 1", "", "");
    		// No candidate means nothing is placed and no save is requested.
    		return;
    	}
    	
    	//Now that we have all possibilities, evaluate and find the lowest variance.
    	float var = 99;
    	LandExpansionObstacles bestObs = validObstacles[0];
    	// After sorting, the first candidate holds the lowest variance.
    	var = bestObs.getCostVariance();

		//Use our range to build a new list of valid obstacles within bounds.
		float varRange = GetCostVarianceRange();		
    	List<LandExpansionObstacles> validObstaclesInRange = new List<LandExpansionObstacles>();
    	foreach(LandExpansionObstacles obstacles in validObstacles)
    	{
    		// Example: best 10 and range 5 keep every candidate with variance up to 15.
    		if (obstacles.getCostVariance() <= var + varRange)
    		{
				validObstaclesInRange.Add(obstacles);
    		}	
    		else // The list is sorted, so the rest are out of range
    		{
    			break;
    		}
    	}
    	// The integer Range excludes its max, so any index in the list can come out; the list
    	// always holds at least the best candidate.
    	int bestIdx = UnityEngine.Random.Range(0, validObstaclesInRange.Count);
    	bestObs = validObstaclesInRange[bestIdx];
    	bestObs.place(expansion);
    }

    public static int CompareCostVariance(LandExpansionObstacles a, LandExpansionObstacles b)
    {
    	// Orders lower variance first, as AddObstacles needs.
    	if (a.getCostVariance() < b.getCostVariance())
    	{
    		return -1;
    	}
    	else if (a.getCostVariance() == b.getCostVariance())
    	{
    		return 0;
    	}
    	else
    	{
    		return 1;
    	}
    }

    //Return the total of stored obstacles of all types.
    public int getTotalObstacles()
    {
    	if (obstacles == null || obstacles.Count == 0)
    	{
			return 0;
    	}
    	int count = 0;
    	// Zero-count entries add nothing, so a candidate with only zeros totals 0.
    	foreach (int obstacleCount in obstacles.Values)
    	{
    		count += obstacleCount;
    	}
    	return count;
    }

	//Return a float representing the variance of the obstacles against total existing costs.
    public float getCostVariance()
    {
    	Dictionary<string, ProtoObstacles> protos = FilterProtoObstacles();
    	// A fresh dictionary from GetObstacleCosts, so adding this candidate's costs below leaves
    	// the shared cache untouched.
    	Dictionary<string, int> totalObstaclesCost = GetObstacleCosts();
    	foreach (KeyValuePair<string, int> obstacle in obstacles)
    	{
    		ProtoObstacles pobs = protos[obstacle.Key];
    		int currentCount = 0;
    		totalObstaclesCost.TryGetValue(pobs.clearingParts[0].costItem, out currentCount);
    		// Example: 8 wood already in the world plus 2 of a proto costing 3 wood gives wood 14.
    		totalObstaclesCost[pobs.clearingParts[0].costItem] = currentCount + pobs.clearingParts[0].costAmount * obstacle.Value;
    	}

    	// Variance is taken over the totals per cost item, so a lower value means the cost items
    	// end up closer to each other.
    	return CalculateVariance(new List<int>(totalObstaclesCost.Values));
    }

	//Return a list of new LandExpansionObstacles with totals of N+1 using the 
	//types of Obstacles from ProtoObstacles that haven't been added yet.
    public List<LandExpansionObstacles> getNextObstacleTypes(int limit)
    {
    	List<LandExpansionObstacles> nextObs = new List<LandExpansionObstacles>();
    	int totalObstacles = getTotalObstacles();
    	if (totalObstacles >= limit)
    	{
    		return nextObs;
    	}
    	
    	string newProtoId = String.Empty;
    	Dictionary<string, ProtoObstacles> filteredProtos = FilterProtoObstacles();
    	List<string> filteredProtosKeys = new List<string>(filteredProtos.Keys);
    	List<string> obstaclesKeys = new List<string>(obstacles.Keys);
    	// Sorting fixes the order in which protos are assigned, so each branch assigns the first
    	// proto not yet in the dictionary.
    	filteredProtosKeys.Sort();
    	foreach (string protoId in filteredProtosKeys)
    	{
    		if (!obstaclesKeys.Contains(protoId))
    		{
    			newProtoId = protoId;
    			break;
    		}
    	}
 
    	if (!String.IsNullOrEmpty(newProtoId))
    	{    	
    		// Example: total 1 and limit 3 give children with the new proto at 0, 1 and 2.
    		for (int i = 0; totalObstacles + i <= limit; i++)
    		{
				LandExpansionObstacles adder = new LandExpansionObstacles();
    			// Each child gets its own copy so siblings on the stack don't share counts.
    			adder.obstacles = new Dictionary<string, int>(obstacles);
				adder.obstacles[newProtoId] = i;
				nextObs.Add(adder);
    		}
    	}

		return nextObs;
    }

	//Go through and add these obstacles to the game in an open spot.
	public void place(ProtoLandExpansion expansion)
	{
    	Dictionary<string, ProtoObstacles> filteredProtos = FilterProtoObstacles();
		foreach (KeyValuePair<string, int> obstacle in obstacles)
		{
			ProtoObstacles pobs = filteredProtos[obstacle.Key];
			// Zero-count entries spawn nothing.
			for (int i = 0; i < obstacle.Value; i++)
			{			
				GameObject prefab = SVAssetManager.Load<GameObject>(pobs.prefab);
				GameObject go = SVEntitiesManager.CreateEntity(prefab, Vector3.zero, 1f);
				SVObstruction obstruction = go.GetComponent<SVObstruction>();

				Vector3 position = Vector3.zero;
				bool foundPosition = false;
				int placementAttemptCount = 0;
				while (!foundPosition)
				{
					placementAttemptCount++;
					if (placementAttemptCount > 20)
					{
						SVDebugLog.SplunkLog("LandExpansionObstacles.place max placementAttemptCount=" + placementAttemptCount + " - giving up; there will be overlap(s).  Expansion=" + expansion.id, "", "");
						break;
					}
					int initX = (int)(Mathf.Floor(obstruction.sizeX / 2f));
					int initZ = (int)(Mathf.Floor(obstruction.sizeZ / 2f));
					// Half the footprint plus one cell is kept clear of each tile edge; the upper
					// bound of the integer Range is exclusive.
					int x = UnityEngine.Random.Range(initX + 1, LandExpansionManager._cellsPerTile - (initX + 1));
					int y = UnityEngine.Random.Range(initZ + 1, LandExpansionManager._cellsPerTile - (initZ + 1));
					// Turns cell coordinates inside the tile into world cell coordinates by
					// offsetting by the expansion's tile position.
					x = expansion.x * LandExpansionManager._cellsPerTile + x;
					y = expansion.y * LandExpansionManager._cellsPerTile + y;
					position = new Vector3(SVObstructionManager.ObstructionToIsoX(x), 0, SVObstructionManager.ObstructionToIsoZ(y));
					//overlap detection
					Vector3 overlapDetectOrigin = new Vector3(position.x - 1, position.y, position.z - 1);
				    foundPosition = true;
				    SVObstructionManager.TerrainType[,] area = SVObstructionManager.Instance.GetObstructedArea(overlapDetectOrigin, obstruction.sizeX + 2, obstruction.sizeZ + 2, obstruction.obstructedByTerrain);
				    // x and y are reused as indices into the checked area; position already holds
				    // the candidate spot and the next attempt picks them again.
				    for (x = 0; x < area.GetLength(0); x++)
				    {
				        for (y = 0; y < area.GetLength(1); y++)
				        {
				            // Any cell that is not Free rejects this spot and another random one
				            // is tried.
				            if (area[x, y] != SVObstructionManager.TerrainType.Free)
				            {
				                foundPosition = false;
				            }
				        }
				    }
				}
				// After 20 failed attempts the last tried position is used even though it
				// overlaps.
				go.transform.position = position;
			    if (obstruction != null)
			    {
			    	obstruction.Add();
			    }
				SVEntitiesManager.Instance.MoveEntity(go);				
			}
		}
		// One save request after every obstacle of the candidate has been placed.
		SVGameManager.RequestSaveUserBlob();
	}
	
	public string ToString()
	{
		// Produces text like {obstacles:{A:1,B:2},variance:3.5}; the variance is recomputed from
		// the world on each call.
		string strRep = "{obstacles:{";
		int ctr = 0;
		foreach (KeyValuePair<string, int> obstacle in obstacles)
		{
			strRep += obstacle.Key + ":" + obstacle.Value;
			ctr++;
			if (ctr < obstacles.Count)
			{
				strRep += ",";
			}
		}
		strRep += "}";
		strRep += ",variance:" + getCostVariance() + "}";
		return strRep;
	}
}
