// Stands in for Solid.State's SolidMachine<TTrigger> (the Solid.State state-machine library).
using System;
using System.Collections.Generic;

namespace Solid.State
{
	/// <summary>
	/// A state machine whose states are ISolidState classes and whose transitions are fired by
	/// triggers. States are declared with State&lt;S&gt;().IsInitialState().On(trigger).GoesTo&lt;T&gt;().
	/// Each state class has one instance per machine. A trigger fired while a transition is running
	/// (from a state's Entering or Exiting) runs after that transition ends.
	/// </summary>
	public class SolidMachine<TTrigger>
	{
		private readonly Dictionary<Type, StateConfiguration> _configurations = new Dictionary<Type, StateConfiguration>();
		private readonly Dictionary<Type, ISolidState> _instances = new Dictionary<Type, ISolidState>();
		private readonly Queue<TTrigger> _pendingTriggers = new Queue<TTrigger>();
		private readonly object _context;
		private Type _initialState;
		private Type _storedState;
		private Action<Type, TTrigger> _invalidTriggerHandler;
		private bool _isStarted;
		private bool _isTransitioning;

		/// <summary>
		/// A machine whose states get the machine itself as their context.
		/// </summary>
		public SolidMachine()
		{
			_context = this;
		}

		/// <summary>
		/// A machine whose states get the given object as their context.
		/// </summary>
		public SolidMachine(object context)
		{
			_context = context;
		}

		/// <summary>
		/// Raised after each transition, once the new state has been entered.
		/// </summary>
		public event TransitionedEventHandler Transitioned;

		/// <summary>
		/// The state the machine is in; null before Start and after Stop.
		/// </summary>
		public ISolidState CurrentState { get; private set; }

		/// <summary>
		/// Declares a state (or returns its declaration when it was declared before).
		/// </summary>
		public StateConfiguration State<TState>() where TState : ISolidState
		{
			StateConfiguration configuration;
			if (!_configurations.TryGetValue(typeof(TState), out configuration))
			{
				configuration = new StateConfiguration(this, typeof(TState));
				_configurations.Add(typeof(TState), configuration);
			}
			return configuration;
		}

		/// <summary>
		/// Sets the handler for a trigger that the current state has no transition for. Without
		/// one, such a trigger throws.
		/// </summary>
		public void OnInvalidTrigger(Action<Type, TTrigger> handler)
		{
			_invalidTriggerHandler = handler;
		}

		/// <summary>
		/// Starts the machine: it enters the state restored by SetStateFromStorage if there is one,
		/// else the initial state.
		/// </summary>
		public void Start()
		{
			if (_isStarted)
			{
				return;
			}
			if (_storedState == null && _initialState == null)
			{
				throw new InvalidOperationException("SolidMachine has no initial state.");
			}
			_isStarted = true;
			if (_storedState != null)
			{
				Type stored = _storedState;
				_storedState = null;
				GoTo(stored, default(TTrigger), null, true);
			}
			else
			{
				GoTo(_initialState, default(TTrigger), null, false);
			}
			RunPendingTriggers();
		}

		/// <summary>
		/// Stops the machine: the current state is exited and no state is current.
		/// </summary>
		public void Stop()
		{
			if (!_isStarted)
			{
				return;
			}
			_isStarted = false;
			_pendingTriggers.Clear();
			if (CurrentState != null)
			{
				CurrentState.Exiting(_context);
				CurrentState = null;
			}
		}

		/// <summary>
		/// Moves the machine to the state named by its full type name (as GetType().ToString()
		/// gives it), calling EnteringFromStorage on it. Before Start, the state is kept and
		/// entered when the machine starts.
		/// </summary>
		public void SetStateFromStorage(string stateName)
		{
			Type stateType = FindStateType(stateName);
			if (stateType == null)
			{
				throw new ArgumentException("SolidMachine has no state named " + stateName);
			}
			if (!_isStarted)
			{
				_storedState = stateType;
				return;
			}
			GoTo(stateType, default(TTrigger), null, true);
			RunPendingTriggers();
		}

		/// <summary>
		/// Fires a trigger: the current state's transition for it runs. A trigger with no
		/// transition from the current state (or fired while the machine is stopped, with no
		/// current state) goes to the invalid trigger handler.
		/// </summary>
		public void Trigger(TTrigger trigger)
		{
			_pendingTriggers.Enqueue(trigger);
			RunPendingTriggers();
		}

		/// <summary>
		/// Runs the triggers fired while a transition was running, in order, unless one still runs.
		/// </summary>
		private void RunPendingTriggers()
		{
			if (_isTransitioning)
			{
				return;
			}
			while (_pendingTriggers.Count > 0)
			{
				TTrigger next = _pendingTriggers.Dequeue();
				Type from = CurrentState != null ? CurrentState.GetType() : null;
				StateConfiguration configuration;
				Type target;
				if (from == null || !_configurations.TryGetValue(from, out configuration) || !configuration.Transitions.TryGetValue(next, out target))
				{
					if (_invalidTriggerHandler == null)
					{
						throw new InvalidOperationException("State " + from + " has no transition for trigger " + next);
					}
					_invalidTriggerHandler(from, next);
					continue;
				}
				GoTo(target, next, next, false);
			}
		}

		private void GoTo(Type target, TTrigger trigger, object triggerValue, bool fromStorage)
		{
			_isTransitioning = true;
			try
			{
				Type source = null;
				if (CurrentState != null)
				{
					source = CurrentState.GetType();
					CurrentState.Exiting(_context);
				}
				CurrentState = GetInstance(target);
				if (fromStorage)
				{
					CurrentState.EnteringFromStorage(_context);
				}
				else
				{
					CurrentState.Entering(_context);
				}
				if (Transitioned != null)
				{
					Transitioned(this, new TransitionedEventArgs(source, target, triggerValue));
				}
			}
			finally
			{
				_isTransitioning = false;
			}
		}

		private ISolidState GetInstance(Type stateType)
		{
			ISolidState instance;
			if (!_instances.TryGetValue(stateType, out instance))
			{
				instance = (ISolidState)Activator.CreateInstance(stateType, true);
				_instances.Add(stateType, instance);
			}
			return instance;
		}

		private Type FindStateType(string stateName)
		{
			foreach (Type stateType in _configurations.Keys)
			{
				if (stateType.ToString() == stateName)
				{
					return stateType;
				}
			}
			return null;
		}

		/// <summary>
		/// The declaration of one state: whether it is the initial state, and its transitions.
		/// </summary>
		public class StateConfiguration
		{
			private readonly SolidMachine<TTrigger> _machine;

			internal StateConfiguration(SolidMachine<TTrigger> machine, Type stateType)
			{
				_machine = machine;
				StateType = stateType;
				Transitions = new Dictionary<TTrigger, Type>();
			}

			internal SolidMachine<TTrigger> Machine
			{
				get { return _machine; }
			}

			internal Type StateType { get; private set; }

			internal Dictionary<TTrigger, Type> Transitions { get; private set; }

			/// <summary>
			/// Makes this state the one the machine enters when it starts.
			/// </summary>
			public StateConfiguration IsInitialState()
			{
				_machine._initialState = StateType;
				return this;
			}

			/// <summary>
			/// Begins the transition this state takes on the trigger.
			/// </summary>
			public TriggerConfiguration On(TTrigger trigger)
			{
				return new TriggerConfiguration(this, trigger);
			}
		}

		/// <summary>
		/// A transition being declared: a state and a trigger, waiting for its target.
		/// </summary>
		public class TriggerConfiguration
		{
			private readonly StateConfiguration _state;
			private readonly TTrigger _trigger;

			internal TriggerConfiguration(StateConfiguration state, TTrigger trigger)
			{
				_state = state;
				_trigger = trigger;
			}

			/// <summary>
			/// Sets the state the trigger leads to, and declares that state.
			/// </summary>
			public StateConfiguration GoesTo<TState>() where TState : ISolidState
			{
				_state.Transitions[_trigger] = typeof(TState);
				_state.Machine.State<TState>();
				return _state;
			}
		}
	}
}
