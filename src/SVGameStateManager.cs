using System.Collections.Generic;
using UnityEngine;

public sealed class SVGameStateManager : MonoBehaviour 
{
	/// <summary>
	/// Set from the constructor, so it exists before Awake; it is cleared on destroy.
	/// </summary>
	public static SVGameStateManager Instance = null;
	
	public SVGameState defaultGameState;
	private static bool isQuitting = false;
	
	Stack<SVGameState> _gameStates = new Stack< SVGameState >();
	
	private SVTouchManager _touchManager;
	
	public SVGameStateManager()
	{
		if (GetType() == typeof(SVGameStateManager))
		{
			Instance = this;
		}
	}
	
	private void OnDestroy()
	{
		Instance = null;
	}
	
	private void OnApplicationQuit()
	{
		isQuitting = true;
	}
	
	private void Start()
	{
		_touchManager = SVTouchManager.Instance;
	}
	
	//Prefer this so the calling function does not have to worry about failure
	public void PushDefaultGameState()
	{
		// Does nothing when a state is already active, so it is safe to call more than once.
		if( defaultGameState != null && CurrentState() == null )
       	{
	        PushGameState( defaultGameState );
		}
	}

	public T PushGameState<T>() where T : SVGameState
	{
		return PushGameState(gameObject.AddComponent<T>()) as T;
	}
	
	public SVGameState PushGameState( SVGameState gameState )
	{
		// After quit starts, no push or pop happens and null is returned.
		if ( isQuitting )
		{
			return null;
		}
		// When the stack is empty, the default state goes underneath first. It is entered here and
		// exited below, before the pushed state is entered.
		if( CurrentState() == null && defaultGameState != gameState )
		{
			_gameStates.Push( defaultGameState );
			if( defaultGameState != null )
			{
				defaultGameState.OnEnterState();
			}
		}
		SVGameState oldState = CurrentState();
		if( oldState != null )
		{
			oldState.OnExitState();
		}
		
		_gameStates.Push( gameState );
		gameState.OnEnterState();
		_touchManager.CurrentListener = gameState;

		TormeVexNotifications.RaiseNewGameState(oldState);

		return gameState;
	}
	
	public SVGameState PopGameState()
	{
		if (isQuitting)
		{
			return null;
		}

		// Pop throws when the stack is empty.
		SVGameState oldState = _gameStates.Pop();
		oldState.OnExitState();
		
		if (!oldState.isPersistent)
		{
			// Only the component is destroyed; its GameObject stays.
			Destroy(oldState);
		}

		SVGameState newState = CurrentState();
		if( newState != null )
		{
			newState.OnEnterState();
			_touchManager.CurrentListener = newState;
		}

		TormeVexNotifications.RaiseNewGameState(oldState);
		return oldState;
	}

	public SVGameState PopGameState( SVGameState state )
	{
		if( CurrentState() == state )
		{
			return PopGameState();
		}
		
		return null;
	}
	
	//Warning - not the prefered way of doing this, this is designed for the occasional exception
	public SVGameState RemoveStateFromStack( SVGameState state )
	{
		bool found = false;
		if ( CurrentState() == state )
		{
			return PopGameState();
		}
		
		// Reading a Stack lists it top first, so pushing into the temp stack reverses it, and
		// rebuilding reverses it back into the original order.
		Stack<SVGameState> tempGameStates = new Stack<SVGameState>();
		
		foreach( SVGameState checkState in _gameStates )
		{
			if( state != checkState )
			{
				tempGameStates.Push( checkState );
			}
			else
			{
				found = true;
			}
		}
		
		//Only rebuild the stack if we actually found the state we are looking for
		if( found )
		{
			_gameStates = new Stack<SVGameState>();
			
			foreach( SVGameState restoringState in tempGameStates )
			{
				_gameStates.Push( restoringState );
			}
		}
		
		if(found)
		{
			// Only OnExitState is called. The state is not destroyed, and the touch listener does
			// not change.
			state.OnExitState();
		}
		
		return found ? state : null;
	}
	
	public bool IsStateInStack(SVGameState state)
	{
		foreach(SVGameState checkState in _gameStates)
		{
			if( checkState == state)
			{
				return true;
			}
		}
		return false;
	}
	
	public SVGameState CurrentState()
	{
		if( _gameStates.Count > 0 )
		{
			return _gameStates.Peek();
		}
		else
		{
			return null;
		}
	}
	
}
