/*
 * Adds a sorted doubly linked list alongside the base ring buffer, so Min, Max and Median can be
 * read without sorting. Each value that Enqueue stores is inserted in order, and any value the
 * base class overwrites or dequeues is unlinked by its value. The ascending flag decides whether
 * the head holds the smallest or the largest value.
 */
using UnityEngine;

public class SortedFixedLengthQueue : FixedLengthQueue
{
	private SortedNode _head;
	private SortedNode _tail;

	private bool _isAscending;
	private bool _recycleOldestOnFull;

	/// <summary>
	/// With recycleOldestOnFull a full queue drops its oldest value for each new one; without it a
	/// full queue keeps what it holds and turns new values away.
	/// </summary>
	public SortedFixedLengthQueue(int size, bool ascending = true, bool recycleOldestOnFull = true) : base(size)
	{
		_isAscending = ascending;
		_recycleOldestOnFull = recycleOldestOnFull;
	}

	public float Min
	{
		get {
			// In descending order the head holds the largest value, so Min reads the tail.
			return Length > 0 ? (_isAscending ? _head.Value : _tail.Value) : 0;
		}
	}

	public float Max
	{
		get {
			return Length > 0 ? (_isAscending ? _tail.Value : _head.Value) : 0;
		}
	}

	public float Median
	{
		get {
			float mid = 0;
			if(Length > 0)
			{
				if(Length == 1) {
					mid = _head.Value;
				} else if(Length % 2 == 0) {
					SortedNode node = GetNode(Length / 2);
					mid = (node.Value + node.Previous.Value) / 2;
				} else {
					mid = GetNode(Length / 2).Value;
				}
			}
			return mid;
		}
	}

	public override float Enqueue(float value)
	{
		// Fullness must be checked before base.Enqueue, which would report full after adding.
		bool removeHead = Length >= TargetLength;
		// A full queue in this mode returns 0 and stores nothing, in neither the buffer nor the
		// list.
		if(removeHead && !_recycleOldestOnFull)
			return 0;
		float prev = base.Enqueue(value);
		if(removeHead)
			RemoveNode(prev);
		InsertNode(value);
		return prev;
	}

	public override float Dequeue()
	{
		float value = base.Dequeue();
		RemoveNode(value);
		return value;
	}

	public override void Clear()
	{
		base.Clear();

		SortedNode node = _head;
		while(node != null)
		{
			SortedNode n = node;
			node = node.Next;
			n.DestroyLinks();
		}
		_head = null;
		_tail = null;
	}

	private SortedNode GetNode(float value)
	{
		SortedNode node = _head;
		// Exact float comparison finds the node because it holds the same value that was stored.
		while(node != null && node.Value != value)
		{
			node = node.Next;
		}
		return node;
	}

	private SortedNode GetNode(int index)
	{
		SortedNode node = _head;
		for(int i = 0; i < index; i++)
		{
			if(node == null)
				break;
			node = node.Next;
		}
		return node;
	}

	private SortedNode InsertNode(float value)
	{
		SortedNode node = new SortedNode(value);
		if(Length > 0)
		{
			// insert in sorted order
			SortedNode before = null;
			SortedNode after = _head;
			// Walks past every node smaller than the new value (larger, when descending), so the
			// new node lands before the first equal or larger one.
			while(after != null && !node.IsBeforeValue(after.Value, _isAscending))
			{
				before = after;
				after = after.Next;
			}
			SortedNode.AttachNode(before, node);
			SortedNode.AttachNode(node, after);
		}

		// With no neighbour on a side, the new node becomes the head or tail; the first value
		// becomes both.
		if(node.Previous == null)
			_head = node;
		if(node.Next == null)
			_tail = node;

		return node;
	}

	private bool RemoveNode(float value)
	{
		SortedNode node = GetNode(value);
		if(node != null)
		{
			// Links the neighbours to each other before head and tail are updated, since those
			// updates read the node's old links.
			SortedNode.AttachNode(node.Previous, node.Next);
			if(node.Next == null)
				_tail = node.Previous;
			if(node.Previous == null)
				_head = node.Next;
			node.DestroyLinks();
			return true;
		}
		return false;
	}

	private class SortedNode
	{
		public readonly float Value;
		public SortedNode Next;
		public SortedNode Previous;

		public SortedNode(float value)
		{
			Value = value;
		}

		public void DestroyLinks()
		{
			Next = null;
			Previous = null;
		}

		public bool IsBeforeValue(float value, bool ascending = true)
		{
			return ascending ? Value <= value : Value >= value;
		}

		public static void AttachNode(SortedNode before, SortedNode after)
		{
			if(before != null)
				before.Next = after;
			if(after != null)
				after.Previous = before;
		}
	}
}
