// Stands in for Solid.State's TransitionedEventArgs (the Solid.State state-machine library).
using System;

namespace Solid.State
{
	/// <summary>
	/// The details of one transition of a SolidMachine: the state left, the state entered and the
	/// trigger that caused it.
	/// </summary>
	public class TransitionedEventArgs : EventArgs
	{
		public TransitionedEventArgs(Type sourceState, Type targetState, object trigger)
		{
			SourceState = sourceState;
			TargetState = targetState;
			Trigger = trigger;
		}

		/// <summary>
		/// The type of the state that was left; null when the machine starts.
		/// </summary>
		public Type SourceState { get; private set; }

		/// <summary>
		/// The type of the state that was entered.
		/// </summary>
		public Type TargetState { get; private set; }

		/// <summary>
		/// The trigger that caused the transition; null when the machine starts or a stored state is restored.
		/// </summary>
		public object Trigger { get; private set; }
	}
}
