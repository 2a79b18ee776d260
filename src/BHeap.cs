using System.Collections.Generic;

/// <summary>
/// A binary min-heap of items by a long priority: Pop gives the item of the lowest priority
/// (the earliest time, for the leaderboards' update schedule).
/// </summary>
public class BHeap<T>
{
	private readonly List<long> _priorities;
	private readonly List<T> _items;

	public BHeap(int capacity)
	{
		_priorities = new List<long>(capacity);
		_items = new List<T>(capacity);
	}

	public int Count
	{
		get { return _items.Count; }
	}

	public void Push(long priority, T item)
	{
		_priorities.Add(priority);
		_items.Add(item);
		int index = _items.Count - 1;
		while (index > 0)
		{
			int parent = (index - 1) / 2;
			if (_priorities[parent] <= _priorities[index])
			{
				break;
			}
			Swap(index, parent);
			index = parent;
		}
	}

	/// <summary>
	/// The lowest priority in the heap; the heap must not be empty.
	/// </summary>
	public long TopPriority()
	{
		return _priorities[0];
	}

	/// <summary>
	/// Removes and returns the item of the lowest priority; the heap must not be empty.
	/// </summary>
	public T Pop()
	{
		T top = _items[0];
		int last = _items.Count - 1;
		Swap(0, last);
		_items.RemoveAt(last);
		_priorities.RemoveAt(last);
		int index = 0;
		while (true)
		{
			int left = index * 2 + 1;
			int right = left + 1;
			int smallest = index;
			if (left < _items.Count && _priorities[left] < _priorities[smallest])
			{
				smallest = left;
			}
			if (right < _items.Count && _priorities[right] < _priorities[smallest])
			{
				smallest = right;
			}
			if (smallest == index)
			{
				break;
			}
			Swap(index, smallest);
			index = smallest;
		}
		return top;
	}

	private void Swap(int a, int b)
	{
		long priority = _priorities[a];
		_priorities[a] = _priorities[b];
		_priorities[b] = priority;
		T item = _items[a];
		_items[a] = _items[b];
		_items[b] = item;
	}
}
