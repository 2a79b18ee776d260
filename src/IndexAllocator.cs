/// <summary>
/// Hands out integer slots from 0 to numIndices - 1 and records each one in a bool array. It also
/// tracks how many slots are claimed and the lowest slot that may be free, so scans can skip the
/// filled prefix. ClaimIndicies returns the lowest free slots in ascending order, or null with a
/// log message when too few are free. UnclaimIndicies frees slots and lowers the scan start.
/// </summary>
public class IndexAllocator
{
	int _numIndicies;
	int _currentCount;
	int _smallestFreeIndex;
	bool[] _claimedIndexList;

	public IndexAllocator(int numIndices)
	{
		_claimedIndexList = new bool[numIndices];
		_numIndicies = numIndices;
	}

	public int NumFreeIndicies
	{
		get { return _numIndicies - _currentCount; }
	}

	public int[] ClaimIndicies(int numToClaim)
	{
		if(numToClaim > NumFreeIndicies)
		{
			SVDebugLog.SplunkLog(string.Format("Not enough room to claim {0} more indicies. {1} are claimed and the max is {2}.",
				numToClaim, _currentCount, _numIndicies), string.Empty, string.Empty);
			return null;
		}

		int[] claimedIndicies = new int[numToClaim];

		// Example: with 5 slots and 0 and 2 already claimed, claiming 2 starts at 1 and returns
		// [1, 3], and the follow-up scan then sets the next start to 4.
		for(int i = 0, j = _smallestFreeIndex; i < numToClaim && j < _numIndicies; j++)
		{
			if(!_claimedIndexList[j])
			{
				claimedIndicies[i] = j;
				_claimedIndexList[j] = true;
				i++;
				_currentCount++;
			}
		}

		// it would be really awesome if the index list wasn't full.
		if(_currentCount < _numIndicies)
		{
			// now that we have claimed the new indicies, we need to find the smallest free one
			for(int i = numToClaim > 0 ? claimedIndicies[numToClaim - 1] : _smallestFreeIndex; i < _numIndicies; i++)
			{
				if(!_claimedIndexList[i])
				{
					_smallestFreeIndex = i;
					break;
				}
			}
		}
		else
		{
			_smallestFreeIndex = _numIndicies;
		}

		return claimedIndicies;
	}

	public void UnclaimIndicies(int[] indicies)
	{
		if(indicies != null)
		{
			for(int i = 0; i < indicies.Length; i++)
			{
				try
				{
					int index = indicies[i];
					_claimedIndexList[index] = false;
					if(index < _smallestFreeIndex)
					{
						 _smallestFreeIndex = index;
					}
					_currentCount--;
				}
				catch(System.IndexOutOfRangeException)
				{
				}
			}
		}
	}

}
