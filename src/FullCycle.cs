using System;

/// <summary>
/// Goes through 0..length-1 in an order fixed by the seed, each number once a cycle, from a given
/// position: the same seed and position always give the same next numbers.
/// </summary>
public class FullCycle
{
	private readonly int[] _order;

	private readonly bool _repeat;

	private int _position;

	/// <param name="seed">Fixes the order.</param>
	/// <param name="length">How many numbers a cycle has.</param>
	/// <param name="position">How far into the cycle to start.</param>
	/// <param name="repeat">Whether the cycle starts over once done (else -1 is given).</param>
	public FullCycle(int seed, int length, int position, bool repeat)
	{
		_order = new int[Math.Max(0, length)];
		for (int i = 0; i < _order.Length; i++)
		{
			_order[i] = i;
		}
		Random random = new Random(seed);
		for (int i = _order.Length - 1; i > 0; i--)
		{
			int j = random.Next(i + 1);
			int swap = _order[i];
			_order[i] = _order[j];
			_order[j] = swap;
		}
		_position = position;
		_repeat = repeat;
	}

	/// <summary>
	/// The number at the position, then moves on by step.
	/// </summary>
	public int NextInt(int step)
	{
		if (_order.Length == 0 || (!_repeat && _position >= _order.Length))
		{
			return -1;
		}
		int value = _order[((_position % _order.Length) + _order.Length) % _order.Length];
		_position += step;
		return value;
	}
}
