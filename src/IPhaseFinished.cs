/*
 * Exposes a settable Finished action for a phase's completion.
 */
using System;

public interface IPhaseFinished {
	Action Finished {
		get;
		set;
	}
}
