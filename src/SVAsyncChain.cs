using System;
using System.Collections.Generic;

/// <summary>
/// Steps that run one after the other, each started by Next; a step calls Next (usually from its
/// own callback) when it is done. Next with no step left does nothing.
/// </summary>
public class SVAsyncChain
{
	readonly Queue<Action> _steps = new Queue<Action>();

	public void Enqueue(Action step)
	{
		_steps.Enqueue(step);
	}

	public void Next()
	{
		if (_steps.Count > 0)
		{
			_steps.Dequeue()();
		}
	}
}
