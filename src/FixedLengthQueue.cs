/*
 * Ring buffer holding a fixed number of floats that keeps a running total, so Average needs no
 * pass over the values. Once full, Enqueue writes over the oldest slot and returns the value it
 * replaced, returning 0 while the buffer is still filling. Dequeue removes the oldest value.
 */
using UnityEngine;

public class FixedLengthQueue
{
	private float[] _queue;

	private int _index;
	private int _length;
	private float _total;

	public FixedLengthQueue(int size)
	{
		_queue = new float[size];
		_total = 0;
	}

	public float Average {
		get {
			return _length > 0 ? _total / Length : 0;
		}
	}

	public int TargetLength {
		get {
			return _queue.Length;
		}
	}

	public int Length {
		get {
			return _length;
		}
	}

	public bool IsFull {
		get {
			return Length >= TargetLength;
		}
	}

	public virtual float Enqueue(float value)
	{
		_index = GetIncrementedIndex();
		// Before the queue is full the slot holds no counted value, so prev is zeroed and nothing
		// is subtracted. For example, with size 2, enqueuing 4, 6 and 8 leaves 6 and 8 with total
		// 14, and the third call returns 4.
		float prev = _queue[_index];
		_queue[_index] = value;
		if(!IsFull)
		{
			_length++;
			prev = 0;
		}
		_total -= prev;
		_total += value;
		return prev;
	}

	public virtual float Dequeue()
	{
		// The oldest value sits Length-1 slots behind the last write, wrapping around the array.
		int idx = GetDecrementedIndex(Length - 1);
		float value = _queue[idx];
		_length--;
		_total -= value;
		return value;
	}

	public virtual void Clear()
	{
		// Stored values stay in the array; Length and the total simply stop counting them.
		_length = 0;
		_total = 0;
		_index = 0;
	}

	private int GetIncrementedIndex(int amount=1)
	{
		int i = _index + amount;
		return i % TargetLength;
	}

	private int GetDecrementedIndex(int amount=1)
	{
		int i = _index - amount;
		// Adds TargetLength after the modulo because C# % keeps the sign of a negative operand, so
		// -1 with length 3 becomes 2.
		return ((i % TargetLength) + TargetLength) % TargetLength;
	}

}
