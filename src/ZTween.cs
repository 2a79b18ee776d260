/*
 * Runs time-based interpolations (tweens) of Unity transform position, scale, rotation,
 * path-following and UI alpha, all advanced by one MonoBehaviour's Update. The static entry points
 * take a pooled Tween from _freeTweens and give it an init/update delegate pair chosen by
 * TweenType index and an ease delegate chosen by Ease index. ActivateTween then pushes it onto
 * _activeTweens, and each frame Update turns Time.time into a 0..1 ratio, applies the update
 * delegate and, when the tween ends, fires its end callback and frees the node. Sequences and
 * groups are collection nodes that chain tweens: a sequence runs its children one after another, a
 * group runs them all at once and counts them down, and both report completion to a parent
 * collection. Awake fills the pool and records the instance that WaitFor relies on. Exceptions
 * from delegates or callbacks are caught, the tween is ended, and the error goes through a
 * replaceable logger, with the creator's stack trace when debug capture is on.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Reflection;
using UnityEngine;


/// <summary>- Small tween engine
/// + A global and free tweening system.</summary>
/// <remarks>
/// - Based on asset @https://www.assetstore.unity3d.com/en/#!/content/267#.VOwN7C4uPIU 
/// + Cleaned up and converted to use Pooling.
/// 
/// Examples:
/// ZTween.MoveTo(gameObjectInstance, new Vector3(0f, 0f, 0f), 1.0f, ZTween.Ease.EaseOutExpo); // Moves object to an absolute position 0
/// ZTween.MoveToX(gameObjectInstance, new Vector3(-10.0f, 0f, 0f), 1.0f, ZTween.Ease.EaseOutExpo); // Moves object x to an absolute position -10 in X-axis.
/// ZTween.MoveToY(gameObjectInstance, new Vector3(0f, -10.0f, 0f), 1.0f, ZTween.Ease.EaseOutExpo); // Moves object y to an absolute position -10 in Y-axis.
/// ZTween.MoveToZ(gameObjectInstance, new Vector3(0f, 0f, -10.0f), 1.0f, ZTween.Ease.EaseOutExpo); // Moves object z to an absolute position -10 in Z-axis.
/// ZTween.LocalMoveTo(gameObjectInstance, new Vector3(0f, 0f, 0f), 1.0f, ZTween.Ease.EaseInBack, delay: 1.0f, onEnd: param => UnityEngine.Debug.Log("It's over")); // Moves object to an absolute local position 0
/// ZTween.ScaleTo(gameObjectInstance, new Vector3(2.0f, 2.0f, 2.0f), 1.0f, ZTween.Ease.EaseInSine); // Scales object to 2 units in all directions.
/// ZTween.RotateTo(gameObjectInstance, new Vector3(0f, 90f, 0f), 1.0f, ZTween.Ease.Linear); // Rotates object to 90 degrees in Y-axis, taking the closest way from the current rotation
/// ZTween.FadeTo(gameObjectInstance, 0f, 2.5f, ZTween.Ease.EaseInQuad); // Fades an object's alpha to 0
/// </remarks>
public partial class ZTween : MonoBehaviour
{
    private const int DEFAULT_POOL_SIZE = 1000;

	// ---------------------------------------------------------------
	// ENUMS
	public const Ease DEFAULT_EASE = Ease.EaseOutExpo;

	public enum TweenAction {
		INIT, UPDATE
	}
	
	// this enum is used as an index. update when adding new types to it
	private enum TweenType {
		/// <summary>
		/// The position of each value is its index into _TweenInits and _TweenUpdates, so the three
		/// must stay aligned; e.g. PathX is 6 and selects PathInit and PathXUpdate, and PositionZ
		/// is 10 and selects PositionInit and PositionZUpdate.
		/// </summary>
		None, Position, LocalPosition, Scale, Path, 
		PathLocal, PathX, PathZ, PositionX, PositionY, 
		PositionZ, Rotate, FadeTo
	}
	
	/// <summary>
	/// Each value's position indexes _EaseFunctions in AddTweenInternal, so the two orders must
	/// match; e.g. EaseOutExpo is 13 and selects EaseFunctionsSet.EaseOutExpo, and EaseBezierCubic
	/// is 14, the last entry.
	/// </summary>
	public enum Ease {
		Linear, EaseOutQuad, EaseInQuad, EaseInOutQuad, EaseInCubic, 
		EaseOutCubic, EaseInOutCubic, EaseOutSine, EaseInSine, EaseInBack, 
		EaseOutBack, EaseSingleBounce, EaseInExpo, EaseOutExpo, EaseBezierCubic
	}

	public enum LogLevel {
		Info, Error, Warning
	}
	
	// ---------------------------------------------------------------
	// DELEGATES & FUNC
	
	public delegate object TweenInit(GameObject go, object to);
	/// <summary>
	/// from is whatever the matching TweenInit returned at activation, to is the caller's target,
	/// and Update only calls this with ratio above 0 and at most 1; on the final frame ratio is
	/// exactly 1.
	/// </summary>
	public delegate void TweenUpdate(GameObject go, object from, object to, EaseFunction ease, float ratio);
	/// <summary>
	/// Maps ratio to a value between start and end; the back and bounce curves can leave that
	/// range, so consumers that need bounds clamp the result.
	/// </summary>
	public delegate float EaseFunction(float start, float end, float ratio);
    public delegate void OnTweenEnd(object param);
    public delegate void OnTweenStart(object param);
    public delegate void OnTweenInterrupt(object param);   
	
	// ---------------------------------------------------------------
	// ATTRIBUTES
	
	
	/** @brief Pool growth rate. */
	private static int _tweenPoolGrowthRate = 100;
	

	// Static instance variables
	/// <summary>Singleton instance variable.</summary>
	private static ZTween _instance = null;
	
	/// <summary>
	/// A node is in at most one of these lists at a time, because SimpleList records membership in
	/// the node's _listID and push rejects nodes already in a list.
	/// </summary>
	private static SimpleList _freeTweens = new SimpleList();
	private static SimpleList _activeTweens = new SimpleList();
	
	/// <summary>
	/// Set by CheckDebug whenever a tween or collection is created; HandleException only appends
	/// the creator's stack trace while this is true.
	/// </summary>
	private static bool _debug = false;

	// define default logger
	private static Action<LogLevel,object> _logger = (logLevel,log) => {
		// Exception objects always go to LogException, whatever the level, which is how error()
		// with a cause keeps the inner stack trace.
		if( log is Exception ) {
			UnityEngine.Debug.LogException(log as Exception);
		}
		else {
			switch (logLevel) {
			case LogLevel.Info:
				UnityEngine.Debug.Log( log);
				break;
			case LogLevel.Error:
				UnityEngine.Debug.LogError( log);
				break;
			case LogLevel.Warning:
				UnityEngine.Debug.LogWarning( log);
				break;
			default:
				break;
			}
		}
	};
	
	// ---------------------------------------------------------------
	// LOGGER
    private static bool CheckDebug() {
        // The setting is cast to int and any positive value turns on stack capture; since this
        // runs for every new tween and collection, a changed setting applies from the next
        // creation on.
        int delayedSourceInterval = (int) PelneVexDatabase.GetSetting("StackTraceLogType");
        _debug = delayedSourceInterval > 0 ? true : false;
        return _debug; 
    }


    private static void log( string msg ) {
		_logger( LogLevel.Info, msg);
	}
	
	private static void warn( string msg ) {
		_logger( LogLevel.Warning, msg);
	}
	
	private static void error( string msg, Exception exception = null ) {
		// With a cause, the message and the original exception are wrapped in a new Exception so
		// the logger takes its LogException path; without one the plain string is logged at Error
		// level.
		_logger( LogLevel.Error, exception != null? new Exception(msg, exception): (object) msg);
	}


	// ---------------------------------------------------------------
	// Functions, Delegates, and Default instances of them (for Node functionality)
	// EASE
	private static EaseFunction[] _EaseFunctions = {
		EaseFunctionsSet.EaseLinear,
		EaseFunctionsSet.EaseOutQuad, EaseFunctionsSet.EaseInQuad, EaseFunctionsSet.EaseInOutQuad,
		EaseFunctionsSet.EaseInCubic, EaseFunctionsSet.EaseOutCubic, EaseFunctionsSet.EaseInOutCubic,
		EaseFunctionsSet.EaseOutSine, EaseFunctionsSet.EaseInSine,
		EaseFunctionsSet.EaseInBack, EaseFunctionsSet.EaseOutBack, EaseFunctionsSet.EaseSingleBounce,
		EaseFunctionsSet.EaseInExpo, EaseFunctionsSet.EaseOutExpo, EaseFunctionsSet.EaseBezierCubic
	};
	
	// TWEEN INIT
	private static TweenInit[] _TweenInits = {
		TweenFunctionsSet.NoneInit, TweenFunctionsSet.PositionInit, TweenFunctionsSet.LocalPositionInit, TweenFunctionsSet.ScaleInit, TweenFunctionsSet.PathInit, TweenFunctionsSet.PathInit, TweenFunctionsSet.PathInit, TweenFunctionsSet.PathInit, TweenFunctionsSet.PositionInit, TweenFunctionsSet.PositionInit, TweenFunctionsSet.PositionInit, TweenFunctionsSet.RotationInit, TweenFunctionsSet.FadeInit
	};
	
	// TWEEN UPDATE
	private static TweenUpdate[] _TweenUpdates = {
		TweenFunctionsSet.NoneUpdate, TweenFunctionsSet.PositionUpdate, TweenFunctionsSet.LocalPositionUpdate, TweenFunctionsSet.ScaleUpdate, TweenFunctionsSet.PathUpdate, TweenFunctionsSet.PathLocalUpdate,
		TweenFunctionsSet.PathXUpdate, TweenFunctionsSet.PathZUpdate, TweenFunctionsSet.PositionXUpdate, TweenFunctionsSet.PositionYUpdate, TweenFunctionsSet.PositionZUpdate, TweenFunctionsSet.RotationUpdate, TweenFunctionsSet.FadeUpdate
	};
	
	
	// ---------------------------------------------------------------
	// NODES
	// (sorry about the reference to a "sibling" member.)
	// But this allows writing intelligible code and describes my intent
	// in an easily understandable way.
	private class SimpleNode {
		/// <summary>
		/// Links used only by SimpleList; _listID is -1 while the node is in no list.
		/// </summary>
		public SimpleNode _next = null;
		public SimpleNode _last = null;
		
		// transient info strictly regarding player tweens
		public int _listID = -1;
	}
	
	private class CollectionNode : SimpleNode {
		/// <summary>
		/// Sibling link inside a parent collection, separate from the SimpleList links, so one
		/// tween can sit in its collection's chain and in _activeTweens at the same time.
		/// </summary>
		public CollectionNode _collectionNext = null;
		public NodeCollectionBase _collection = null;
		
		// transient info for debugging
		public StackTrace _stack = null;
		
		/// <summary>
		/// Completion callback, fired once through FireOnEnd.
		/// </summary>
		public OnTweenEnd _onEnd;
		public object _onEndParam;
		
		public virtual void Clean()
		{
			_collection = null;
			_collectionNext = null;
		}
		
		/// <summary>
		/// The callback is cleared before it is invoked so it can run at most once even if it
		/// causes more tween processing; returns false when it throws, after HandleException has
		/// already ended the node, and Update then skips the normal finish step.
		/// </summary>
		public bool FireOnEnd()
		{
			try {
				if ( _onEnd != null) {
					OnTweenEnd callback = _onEnd;
					_onEnd = null;
					callback(_onEndParam);
				}
			}
			catch (System.Exception e)
			{
				HandleException(e, this);
				return false;
			}
			return true;
		}
	}
	
	/// <summary>
	/// _start and _end are absolute Time.time values; _delay is kept so ActivateTween can recompute
	/// both when a tween inside a collection is activated later than it was created.
	/// </summary>
	private class Tween : CollectionNode
	{
		public GameObject _go;
		public object _from = null;
		public object _to = null;
		public EaseFunction _ease = null;
		
		public float _start = 0f;
		public float _end = 0f;
		public float _delay = 0f;
		
		public TweenInit _funcInit = null;
		public TweenUpdate _funcUpdate = null;
		/// <summary>
		/// Deferred removal flag: Update frees the node when it next reaches it instead of
		/// unlinking it from wherever the loop currently is.
		/// </summary>
		public bool _remove = false;
		
		/// <summary>
		/// Clears the flags and links a reused pool node could carry over; the timing, target and
		/// delegates are overwritten by AddTweenInternal.
		/// </summary>
		public override void Clean()
		{
			base.Clean();
			_remove = false;
			_onEnd = null;
		}
		
		/// <summary>
		/// Also drops the parent and the end callback, so a node waiting to be freed can no longer
		/// report to its former collection or fire a callback.
		/// </summary>
		public void MarkToRemove()
		{
			_remove = true;
			_collection = null;
			_onEnd = null;
		}
	}


	// >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>
	// NODE COLLECTION

	private abstract class NodeCollectionBase : CollectionNode, SequenceGroupInterface
	{
		/// <summary>
		/// In a sequence _firstNode advances as children finish, so it always names the child
		/// currently running.
		/// </summary>
		protected CollectionNode _firstNode = null;
		protected CollectionNode _lastNode = null;
		
		/// <summary>
		/// When true, children start as they are added; Start() sets it, so nodes added after a
		/// manual start also begin at once.
		/// </summary>
		protected bool _autoStart = true;
		protected bool _started = false;
		
		protected OnTweenInterrupt _onInterrupt;
		protected OnTweenStart _onStart;
		
		protected object _onInterruptParam;
		protected object _onStartParam;
		
		
		public NodeCollectionBase( bool AutoStart) {
			_autoStart = AutoStart;
		}
		
		public abstract bool Start();
		public abstract void ProcessFinishedCollectionNode(CollectionNode node);
		protected abstract void FinishNodeAddition(CollectionNode node);
		
		/// <summary>
		/// FireOnEnd clears _onEnd after firing, so a collection that runs again needs its end
		/// callback set again.
		/// </summary>
		public void SetOnEnd( OnTweenEnd OnEndEvent, object OnEndParam = null)
		{
			_onEnd = OnEndEvent;
			_onEndParam = OnEndParam;
		}
		
		/// <summary>
		/// Cleared once fired in ActivateCollectionNode, so it marks only the first successful
		/// child activation.
		/// </summary>
		public void SetOnStart( OnTweenStart OnStartEvent, object param = null)
		{
			_onStart = OnStartEvent;
			_onStartParam = param;
		}
		
		public void SetOnInterrupt(OnTweenInterrupt OnInterruptEvent, object param = null)
		{
			_onInterrupt = OnInterruptEvent;
			_onInterruptParam = param;
		}
		
		/// <summary>
		/// Fires the interrupt callback once, then hands the interrupt to the parent; only the root
		/// collection calls Reset, so a failing tween stops the whole tree it belongs to.
		/// </summary>
		public void ProcessOnInterrupt(CollectionNode node)
		{
			try {
				if ( _onInterrupt != null) {
					OnTweenInterrupt callback = _onInterrupt;
					_onInterrupt = null;
					callback(_onInterruptParam);
				}
			}
			catch (System.Exception e)
			{
				HandleException(e, this);
			}
			_onInterruptParam = null;

			if ( _collection != null )
				this._collection.ProcessOnInterrupt(this);
			else
				Reset();
		}

		/// <summary>
		/// Builds the tween without activating it, installs custom delegates only when both are
		/// given, then links it in; the subclass's FinishNodeAddition decides whether it starts
		/// now.
		/// </summary>
		private void SeqAddTweenInternal( GameObject trans, TweenType type, object to, float time, Ease ease, 
			float delay, OnTweenEnd onEnd, object onEndParam, TweenInit initFunc = null, TweenUpdate updateFunc = null)
		{
			Tween tween = AddTweenInternal ( trans, type, to, time, ease, delay, onEnd, onEndParam, false);
			if ( initFunc != null && updateFunc != null) {
				tween._funcInit = initFunc;
				tween._funcUpdate = updateFunc;
			}
			AddAndActivateCollectionNode(tween);
		}
		
		/// <summary>
		/// Appends to the tail of the _collectionNext chain; whether the node starts right away is
		/// up to FinishNodeAddition.
		/// </summary>
		protected void AddAndActivateCollectionNode(CollectionNode node)
		{
			node._collection = this;
			if ( _lastNode != null) {
				_lastNode._collectionNext = node;
				_lastNode = node;
			}
			else {
				_firstNode = _lastNode = node;
			}
			FinishNodeAddition(node);
		}
		
		/// <summary>
		/// Child collections are created with autoStart false; they start when the parent activates
		/// them through ActivateCollectionNode, which calls their Start().
		/// </summary>
		public Sequence AddSequence()
		{
			SequenceImp seq = new SequenceImp(false);
			AddAndActivateCollectionNode(seq);
			return seq;
		}
		
		public Group AddGroup()
		{
			GroupImp group = new GroupImp(false);
			AddAndActivateCollectionNode(group);
			return group;
		}
		
		// Tween method structure:
		public void MoveTo(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.Position, to, time, ease, delay, onEnd, onEndParam);
		}

	public void MoveToX(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.PositionX, to, time, ease, delay, onEnd, onEndParam);
		}

		public void MoveToY(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.PositionY, to, time, ease, delay, onEnd, onEndParam);
		}

		public void MoveToZ(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.PositionZ, to, time, ease, delay, onEnd, onEndParam);
		}
		
		public void PathTo(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.Path, path, time, ease, delay, onEnd, onEndParam);
		}

		public void PathToX(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.PathX, path, time, ease, delay, onEnd, onEndParam);
		}

		public void PathToZ(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.PathZ, path, time, ease, delay, onEnd, onEndParam);
		}

		public void LocalMoveTo(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.LocalPosition, to, time, ease, delay, onEnd, onEndParam);
		}

		public void LocalPathTo(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.PathLocal, path, time, ease, delay, onEnd, onEndParam);
		}

		public void ScaleTo(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.Scale, to, time, ease, delay, onEnd, onEndParam);
		}

		public void RotateTo(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.Rotate, to, time, ease, delay, onEnd, onEndParam);
		}

		public void FadeTo(GameObject go, float to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.FadeTo, to, time, ease, delay, onEnd, onEndParam);
		}

		public void Custom(GameObject go, object to, float time, TweenInit initFunction,
					TweenUpdate updateFunction, Ease ease, float delay = 0f,
					OnTweenEnd onEnd = null, object onEndParam = null)
		{
			SeqAddTweenInternal(go, TweenType.None, to, time, ease, delay, onEnd, onEndParam, initFunction, updateFunction);
		}

		public void WaitFor( float time, OnTweenEnd onEnd = null, object onEndParam = null)
		{
			// A None tween on the ZTween object keeps its slot in the collection for time seconds
			// without changing anything; it needs _instance to be set.
			SeqAddTweenInternal(_instance.gameObject, TweenType.None, null, time, Ease.EaseOutExpo, 0f, onEnd, onEndParam);
		}
		
		// ----------------------------------------
		// OTHER
		
		public void Reset()
		{
			while (_firstNode != null )
			{
				if ( _firstNode is Tween)
				{
					Tween tween = _firstNode as Tween;
					if ( _activeTweens.contains(_firstNode))
						tween.MarkToRemove();
					else {
						_firstNode._collection = null;
						_freeTweens.push(_firstNode);
					}
				}
				else
					(_firstNode as NodeCollectionBase).Reset();
				
				// _collectionNext is read after the node may have gone back to the pool; push only
				// touches the SimpleList links and _listID, so the chain is still intact here.
				_firstNode = _firstNode._collectionNext;
			}
			
			_lastNode = null;
			_started = false;
		}
		
		public bool IsRunning()
		{
			return _started;
		}
		
		/// <summary>
		/// Starts a tween or, recursively, a child collection; the first success fires _onStart. If
		/// that callback throws, the result becomes false, the same as a failed activation.
		/// </summary>
		protected bool ActivateCollectionNode(CollectionNode node)
		{
			bool success;
			if ( node is Tween)
				success = ZTween.ActivateTween(node as Tween);
			else	// recursion
				success = (node as NodeCollectionBase).Start();

			// A little encapsulation breaking. I hope this is fine.
			if ( success && _onStart != null) {
				try
				{
					OnTweenStart callback = _onStart;
					_onStart = null;
					callback(_onStartParam);
				}
				catch (System.Exception e)
				{
					HandleException(e, this);
					success = false;
				}
				_onStart = null;
				_onStartParam = null;
			}
			return success;
		}
		
	} // end NodeCollectionBase class
	
	// ----------------------------------------
	
	private class SequenceImp : NodeCollectionBase, Sequence, SequenceGroupInterface
	{
		public SequenceImp(bool autoStart) : base(autoStart) { }

		/// <summary>
		/// Only the first child activates when added; later children wait until
		/// ProcessFinishedCollectionNode reaches them.
		/// </summary>
		protected override void FinishNodeAddition(CollectionNode node)
		{
			if ( _autoStart) {
				if ( node == _firstNode) {
					ActivateCollectionNode(node);
					_started = true;
				}
			}
		}

		/// <summary>
		/// The _started guard stops a second call from restarting a running sequence; with nothing
		/// to start it returns true.
		/// </summary>
		public override bool Start()
		{
			bool success = true;
			_autoStart = true;
			if ( _firstNode != null && !_started) {
				_started = true;
				success = ActivateCollectionNode( _firstNode);
			}
			return success;
		}
		
		/// <summary>
		/// Advances _firstNode, the running child, whatever node is passed in. For a chain A, B, C:
		/// A finishing starts B, B starts C, and C finishing leaves _firstNode null, so the
		/// sequence fires its own end callback and reports to its parent.
		/// </summary>
		public override void ProcessFinishedCollectionNode(CollectionNode node)
		{
			if ( node is Tween)
				(node as Tween).MarkToRemove();
			
			_firstNode = _firstNode._collectionNext;
			if ( _firstNode != null)
				ActivateCollectionNode(_firstNode);
			else {
				_started = false;
				this.FireOnEnd();
				if ( _collection != null)
					_collection.ProcessFinishedCollectionNode(this);
			}
		}
		
	} // end SequenceImp class
	
	// ----------------------------------------
	
	private class GroupImp : NodeCollectionBase, Group, SequenceGroupInterface
	{
		/// <summary>
		/// Number of children not yet finished, counting child collections as well as tweens.
		/// </summary>
		private int _tweenCount = 0;
		
		public GroupImp(bool autoStart) : base(autoStart) {  }

		protected override void FinishNodeAddition(CollectionNode node)
		{
			// The counter restarts when the node just added is the first one, that is, for a fresh
			// or reset group.
			if ( node == _firstNode)
				_tweenCount = 0;
			++_tweenCount;
			if ( _autoStart) {
				_started = true;
				ActivateCollectionNode(node);
			}
		}
		
		/// <summary>
		/// Activates every child in order and stops at the first failure, leaving the later
		/// children unstarted and returning false.
		/// </summary>
		public override bool Start()
		{
			bool success = true;
			_autoStart = true;
			if ( _firstNode != null && !_started) {
				_started = true;
				CollectionNode node = _firstNode;
				while( node != null)
				{
					if ( !ActivateCollectionNode(node)) {
						success = false;
						break;
					}
					node = node._collectionNext;
				}
			}
			return success;
		}
		
		public override void ProcessFinishedCollectionNode(CollectionNode node)
		{
			if ( node is Tween)
				_activeTweens.Remove(node);
			
			// When the last child finishes: fire the end callback, tell the parent, then Reset to
			// release all children; e.g. a group of 3 finishes on the third call.
			if ( --_tweenCount == 0) {
				_started = false;
				this.FireOnEnd();
				if ( _collection != null)
					_collection.ProcessFinishedCollectionNode(this);
				Reset();
			}
		}
	} // end GroupImp class
	
	// >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>
	
	// #############################################################################
	//                           List used for the pool
	// #############################################################################
	private class SimpleList
	{
		// Description: push(), pop(), remove() operations
		// push, pop works with a list of pool
		// when pop, just remove the pool from list

		private SimpleNode _head = null;
		/// <summary>
		/// Node count; pop and Remove use it to tell an empty list from a one-node list.
		/// </summary>
		private int _size = 0;

		// id for identifying and protecting lists from operations with other lists
		// pretty simple solution, might not be enough later
		private static int _listIDCounter = 1;
		/// <summary>
		/// Unique per list, since the static counter starts at 1; a node holds this value while it
		/// is in the list, which makes contains a plain comparison with no list walk.
		/// </summary>
		private int _listID;
		
		public SimpleList()
		{
			_listID = _listIDCounter++;
		}
		
		public bool contains( SimpleNode node)
		{
			return _listID == node._listID;
		}
		
		public int getSize()
		{
			return _size;
		}

		/// <summary>
		/// Rejects a node already here or in any other list (_listID of 0 or more), then inserts it
		/// at the head of the doubly linked list.
		/// </summary>
		public void push( SimpleNode node )
		{
			if( node._listID == _listID) {
				error("Tween node is already in this list.");
				return;
			}
			if (node._listID >= 0) {
				error("Tween node is belong to another list. Remove it from that list first.");
				return;
			}
			
			if (_size > 0) {
				node._next = _head;
                node._last = null;

                _head._last = node;
				_head = node;
			}
			else {
				_head = node;
                _head._last = _head._next = null;
            }
			
			node._listID = _listID;
			
			_size++;
		}

		/// <summary>
		/// Removes and returns the head, or null when empty, clearing its links and marking it as
		/// in no list.
		/// </summary>
		public SimpleNode pop()
		{
            SimpleNode result = _head;

            if ( _size > 1) {
				_head = _head._next;
				
                result._next = _head._last = null;
			}
			else if ( _size == 1){
				_head = null;
            }
			else
				return null;
			
			_size--;
			
			result._listID = -1;
			
			return result;
		}
		
		/// <summary>
		/// The head case goes to pop; any other member has a non-null _last, because only the head
		/// has none, so the unlink below can use it directly.
		/// </summary>
		public void Remove( SimpleNode node)
		{
			if( node._listID != _listID) {
				error("Trying to remove a tween node that does not belong to this list. This normally means there is an internal ZTween bug. please report it.");
				return;
			}
			
			if ( node == _head) {
				pop();
				return;
			}
			
			node._last._next = node._next;
			if ( node._next != null)
				node._next._last = node._last;
			node._last = node._next = null;
			
			_size--;

			node._listID = -1;
		}
		
		public SimpleNode GetHead(){ return _head; }

	}

	// ###################################################
	//                Tween Functions holder
	//               Name is TweenFunctionsSet
	// ###################################################

	private class TweenFunctionsSet 
	{
		private class RotationParam 
		{
			public Vector3 _to;
			public Vector3 _from;
		}

		/// <summary>
		/// Returns 0f as a placeholder from value; WaitFor tweens and Custom tweens without
		/// delegates only take up time.
		/// </summary>
		public static
		object
		NoneInit( GameObject go, object to)
		{
            return 0f;
		}
		
		public static
		void NoneUpdate( GameObject go, object from, object to, EaseFunction ease, float ratio )
		{
            //nothing
		}

		/// <summary>
		/// Copies the path into a CRSpline whose pts array has one extra point at each end, each
		/// one the end point mirrored across its neighbour; e.g. path (0,0,0),(1,0,0),... gets a
		/// leading point (-1,0,0). The CRSpline is returned as from, so the path update delegates
		/// ignore to.
		/// </summary>
		public static
		object PathInit( GameObject go, object to)
		{
			if  ( to.GetType().IsArray && to.GetType().GetElementType().IsAssignableFrom(typeof(Vector3))) {
				Vector3[] path = (Vector3[]) to;
				//cannot use 'path.Clone()', mix iOS/Android(mono) stupid issues
				var spline = new CRSpline(new Vector3[path.Length + 2]);
				var splinePoints = spline.pts;
				System.Array.Copy(path, 0, splinePoints, 1, path.Length);
				splinePoints[0] = splinePoints[1] + (splinePoints[1] - splinePoints[2]);
				splinePoints[splinePoints.Length - 1] = splinePoints[splinePoints.Length - 2] + 
					(splinePoints[splinePoints.Length - 2] - splinePoints[splinePoints.Length - 3]);
				return spline;
			}
			else {
				error("Path tween needs an array of Vector3 as parameter");
				return null;
			}
		}

		public static
		void PathLocalUpdate( GameObject go, object from, object to, EaseFunction ease, float ratio )
		{
			// The eased ratio is clamped to 0..1 so curves that overshoot, such as EaseOutBack,
			// still pass a value in that range to Interp.
			go.transform.localPosition = (from as CRSpline).Interp( Mathf.Clamp(ease(0f, 1f, ratio), 0f, 1f));
		}
		
		public static
		void PathUpdate( GameObject go, object from, object to, EaseFunction ease, float ratio )
		{
			go.transform.position = (from as CRSpline).Interp( Mathf.Clamp(ease(0f, 1f, ratio), 0f, 1f));
		}
		
		public static
		void PathXUpdate( GameObject go, object from, object to, EaseFunction ease, float ratio )
		{
			// Only x comes from the path; the current y and z are kept.
			Vector3 newPos = (from as CRSpline).Interp( Mathf.Clamp(ease(0f, 1f, ratio), 0f, 1f));
			Vector3 goPos = go.transform.position;
			goPos.x = newPos.x;
			go.transform.position = goPos;
		}
		
		public static
		void PathZUpdate( GameObject go, object from, object to, EaseFunction ease, float ratio )
		{
			Vector3 newPos = (from as CRSpline).Interp(Mathf.Clamp(ease(0f, 1f, ratio), 0f, 1f));
			Vector3 goPos = go.transform.position;
			goPos.z = newPos.z;
			go.transform.position = goPos;
		}
		
		public static
		object LocalPositionInit( GameObject go, object to)
		{
			// from is captured at activation, not at creation, so a tween later in a sequence
			// starts from wherever the previous step left the object.
			return go.transform.localPosition;
		}
		
		public static
		void LocalPositionUpdate( GameObject go, object from, object to, EaseFunction ease, float ratio )
		{
			Vector3 goPos, fromPos = (Vector3) from, toPos = (Vector3) to;
			goPos.x = ease(fromPos.x, toPos.x, ratio);
			goPos.y = ease(fromPos.y, toPos.y, ratio);
			goPos.z = ease(fromPos.z, toPos.z, ratio);
			go.transform.localPosition = goPos;
		}
		
		public static
		object PositionInit( GameObject go, object to)
		{
			return go.transform.position;
		}
		
		public static
		void PositionUpdate( GameObject go, object from, object to, EaseFunction ease, float ratio )
		{
			Vector3 goPos, fromPos = (Vector3) from, toPos = (Vector3) to;
			goPos.x = ease(fromPos.x, toPos.x, ratio);
			goPos.y = ease(fromPos.y, toPos.y, ratio);
			goPos.z = ease(fromPos.z, toPos.z, ratio);
			go.transform.position = goPos;
		}

		public static
		void PositionXUpdate(GameObject go, object from, object to, EaseFunction ease, float ratio)
		{
			// Reads the current position each frame so the other two axes stay free for other code
			// or tweens.
			Vector3 goPos = go.transform.position;
			goPos.x = ease( ((Vector3) from).x, ((Vector3) to).x, ratio);
			go.transform.position = goPos;
		}

		public static
		void PositionYUpdate(GameObject go, object from, object to, EaseFunction ease, float ratio)
		{
			Vector3 goPos = go.transform.position;
			goPos.y = ease(((Vector3)from).y, ((Vector3)to).y, ratio);
			go.transform.position = goPos;
		}
		
		public static
		void PositionZUpdate(GameObject go, object from, object to, EaseFunction ease, float ratio)
		{
			Vector3 goPos = go.transform.position;
			goPos.z = ease(((Vector3)from).z, ((Vector3)to).z, ratio);
			go.transform.position = goPos;
		}
		
		public static
		object ScaleInit( GameObject go, object to)
		{
			return go.transform.localScale;
		}
		public static
		void ScaleUpdate( GameObject go, object from, object to, EaseFunction ease, float ratio )
		{
			Vector3 goScale, fromScale = (Vector3) from, toScale = (Vector3) to;
			goScale.x = ease(fromScale.x, toScale.x, ratio);
			goScale.y = ease(fromScale.y, toScale.y, ratio);
			goScale.z = ease(fromScale.z, toScale.z, ratio);
			go.transform.localScale = goScale;
		}
		
		public static
		object RotationInit( GameObject go, object to)
		{
			// Each target axis is replaced by closestRot's equivalent angle nearest the current
			// one, so the interpolation takes the shorter way round.
			RotationParam rp = new RotationParam();
			rp._from = go.transform.eulerAngles;
			Vector3 toVec = (Vector3) to;
			rp._to.x = closestRot( rp._from.x, toVec.x);
			rp._to.y = closestRot( rp._from.y, toVec.y);
			rp._to.z = closestRot( rp._from.z, toVec.z);
			return rp;
		}
		
		public static
		void RotationUpdate( GameObject go, object from, object to, EaseFunction ease, float ratio )
		{
			Vector3 rota;
			// from is the RotationParam from RotationInit; the caller's to is not used here
			// because the adjusted target is stored in it.
			RotationParam rp = from as RotationParam;
			rota.x = ease(rp._from.x, rp._to.x, ratio);
			rota.y = ease(rp._from.y, rp._to.y, ratio);
			rota.z = ease(rp._from.z, rp._to.z, ratio);
			go.transform.eulerAngles = rota;
		}
		
		// Reads the alpha of a UIWidget or UIPanel, 1 if there is neither
		public static
		object FadeInit( GameObject go, object to)
		{
			var panel2D = go.GetComponent<UIWidget>();
			var panel = go.GetComponent<UIPanel>();
			
			var value = panel2D != null 
				? panel2D.alpha 
				: panel != null 
					? panel.alpha 
					: 1f;
			return value;
		}
		
		/// <summary>
		/// If both components are present, both get the same eased alpha; with neither, nothing
		/// changes. from is the float FadeInit read, which prefers the widget's alpha.
		/// </summary>
		public static
		void FadeUpdate( GameObject go, object from, object to, EaseFunction ease, float ratio )
		{
            // Set alpha for an entire panel
		    var panel = go.GetComponent<UIPanel>();
		    if (panel != null) {
		        var fromAlpha = (float)from;
                var toAlpha = (float)to;

                panel.alpha = ease(fromAlpha, toAlpha, ratio);
		    }

		    // Set alpha for UI widget components
            var panelWidget = go.GetComponent<UIWidget>();
		    if (panelWidget != null) {
		        var fromAlpha = (float) (from);
		        var toAlpha = (float)(to);

                panelWidget.alpha = ease(fromAlpha, toAlpha, ratio);
		    }
		}
	}


	// ###################################################
	//                Ease Functions holder
	//               Name is EaseFunctionsSet
	// ###################################################

	private class EaseFunctionsSet
	{
		public static
		float EaseInQuad( float start, float end, float ratio )
		{
			// e.g. start 0, end 10, ratio 0.5 gives 2.5.
			return (end - start) * ratio * ratio + start;
		}
		
		public static
		float EaseOutQuad( float start, float end, float ratio )
		{
			// e.g. start 0, end 10, ratio 0.5 gives -10 * 0.5 * -1.5 = 7.5.
			return (start - end) * ratio * (ratio - 2) + start;
		}
		
		public static
		float EaseInOutQuad( float start, float end, float ratio )
		{
			// ratio is doubled so each half of the motion uses its own curve: ratio 0.25 becomes
			// 0.5 and gives 1.25 for 0 to 10, while ratio 0.75 becomes 1.5, is shifted to 0.5 and
			// gives 8.75.
			ratio /= (.5f);
			end -= start;
			if (ratio < 1) return end / 2 * ratio * ratio + start;
			ratio--;
			return -end / 2 * (ratio * (ratio - 2) - 1) + start;
		}
		
		public static
		float EaseLinear( float start, float end, float ratio )
		{
			// Mathf.Lerp clamps ratio to 0..1.
			return Mathf.Lerp(start, end, ratio);
		}
		
		public static
		float EaseInCubic( float start, float end, float ratio )
		{
			return (end - start) * ratio * ratio * ratio + start;
		}
		
		public static
		float EaseOutCubic( float start, float end, float ratio )
		{
			// e.g. ratio 0.5 becomes -0.5, giving 10 * (-0.125 + 1) = 8.75 for 0 to 10.
			ratio--;
			return (end - start) * (ratio * ratio * ratio + 1) + start;
		}
		
		public static
		float EaseInOutCubic( float start, float end, float ratio )
		{
			// Same split as EaseInOutQuad: ratio 0.75 becomes 1.5, then -0.5, giving 5 * 1.875 =
			// 9.375 for 0 to 10.
			ratio /= (.5f);
			end -= start;
			if (ratio < 1) return end / 2 * ratio * ratio * ratio + start;
			ratio -= 2;
			return end / 2 * (ratio * ratio * ratio + 2) + start;
		}

		public static
		float EaseBezierCubic( float start, float end, float ratio )
		{
			float P0 = start;
			// P1 and P2 are offsets from start, so the curve runs between start and end.
			// Example: start 0, end 10, ratio 0.5 gives 5.
			float P1 = start + 0.55f * (end - start);
			float P2 = start + 0.45f * (end - start);
			float P3 = end;

			// Bernstein form of a cubic Bezier: ratio 0 gives P0 = start and ratio 1 gives P3 =
			// end.
			float result = Mathf.Pow((1 - ratio), 3) * P0 + 3 * Mathf.Pow((1 - ratio), 2) * ratio * P1 + 3 * (1 - ratio) * Mathf.Pow(ratio, 2) * P2 + Mathf.Pow(ratio, 3) * P3;
			return result;
		}
		
		
		// ........................................................
		
		public static
		float EaseInSine( float start, float end, float ratio )
		{
			// e.g. ratio 0.5 gives -10 * cos(pi/4) + 10 ≈ 2.93 for 0 to 10; ratio 0 returns start
			// and ratio 1 returns end.
			return (start - end) * Mathf.Cos(ratio/1 * (Mathf.PI/2)) + end;
		}
		
		public static
		float EaseOutSine( float start, float end, float ratio )
		{
			// e.g. ratio 0.5 gives 10 * sin(pi/4) ≈ 7.07 for 0 to 10.
			return (end - start) * Mathf.Sin(ratio/1 * (Mathf.PI/2)) + start;
		}
		
		public static
		float EaseInBack( float start, float end, float ratio )
		{
			ratio /= 1;
			float s = 1.70158f;
			// Dips below start early on: ratio 0.2 gives 0.4 * (0.5403 - 1.7016) ≈ -0.46 for 0 to
			// 10.
			return (end - start) * (ratio) * ratio * ((s + 1) * ratio - s) + start;
		}
		
		public static
		float EaseOutBack( float start, float end, float ratio )
		{
			float s = 1.70158f;
			ratio = (ratio / 1) - 1;
			// Overshoots end late on: ratio 0.8 becomes -0.2 and gives 10 * (0.04 * 1.1613 + 1) ≈
			// 10.46 for 0 to 10.
			return (end - start) * ((ratio) * ratio * ((s + 1) * ratio + s) + 1) + start;
		}
		
		public static
		float EaseSingleBounce( float start, float end, float ratio)
		{
			// Rises and returns: ratio 0 and ratio 1 both give start, and ratio 0.5 peaks halfway,
			// e.g. 5 for 0 to 10.
			return (end - start) * 2 * (ratio - ratio*ratio) + start;
		}
		
		public static
		float EaseInExpo( float start, float end, float ratio)
		{
			// At ratio 0 this gives start plus 2^-10 of the range, about 0.00977 for 0 to 10; at
			// ratio 1 it gives exactly end.
			return (end - start) * Mathf.Pow(2, 10 * (ratio / 1 - 1)) + start;
		}
		
		public static
		float EaseOutExpo( float start, float end, float ratio)
		{
			// At ratio 1 this gives start plus (1 - 2^-10) of the range, about 9.990 for 0 to 10.
			return (end - start) * (-Mathf.Pow(2, -10 * ratio / 1) + 1) + start;
		}
		
	} // end EaseFunctionsSet class

	// >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>
	// INTERFACES
	public interface SequenceGroupInterface
	{
		/// <summary>
		/// Implemented by NodeCollectionBase; SequenceImp and GroupImp differ only in how children
		/// start and finish.
		/// </summary>
		void Reset();
		bool IsRunning();
		
		void SetOnEnd( OnTweenEnd OnEndEvent, object param = null);
        void SetOnStart( OnTweenStart OnStartEvent, object param = null);
        void SetOnInterrupt( OnTweenInterrupt OnInterruptEvent, object param = null);

		void MoveTo(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void MoveToX(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void MoveToY(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void MoveToZ(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void PathTo(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void PathToX(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void PathToZ(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void LocalMoveTo(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void LocalPathTo(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		/// <summary>
		/// Only this member declares a default ease, so calls through the interface may omit it for
		/// scaling.
		/// </summary>
		void ScaleTo(GameObject go, Vector3 to, float time, Ease ease = DEFAULT_EASE, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void RotateTo(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void FadeTo(GameObject go, float to, float time, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void Custom(GameObject go, object to, float time, TweenInit initFunction, 
			TweenUpdate updateFunction, Ease ease, float delay = 0f,
			OnTweenEnd onEnd = null, object onEndParam = null);
		void WaitFor( float time, OnTweenEnd onEnd = null, object onEndParam = null);
		
		bool Start();

		Group AddGroup();
		Sequence AddSequence();
	} // end SequenceGroupInterface interface


	// ---------------------------------------------------------------
	// AWAKE

	public void Awake()
	{
		// The first instance raises the growth rate, preloads the pool to 2000 free nodes and
		// becomes _instance; later instances leave the static state as it is.
		if ( _instance == null) // this is the first and only frozen instance.
		{
            _tweenPoolGrowthRate = 2000;
            EnsurePoolSize(_tweenPoolGrowthRate);
            _instance = this;
		}
  	}

    /// <summary>
    /// Clearing the reference lets a later component's Awake become the instance.
    /// </summary>
    private void OnDestroy()
	{
		// Remove static instance for good measure
		if ( _instance == this ) 
		{
			_instance = null;
		}
	}
	
	
	/// <summary>
	/// On an empty pool this logs an error and grows it by _tweenPoolGrowthRate, which is 2000 once
	/// Awake has run.
	/// </summary>
	private static Tween GetNewTween()
	{
		if ( _freeTweens.getSize() == 0) {
			error("Running out of tweens. try to increase initial tween pool size to prevent this.");
			EnsurePoolSize(_tweenPoolGrowthRate);
		}

        var result = _freeTweens.pop() as Tween;
		// A pooled node can still hold flags and links from its previous use.
		result.Clean();
		
		return result;
	}

	private static void EnsurePoolSize ( int size )
	{
		// Tops the free list up to size rather than adding size nodes; e.g. 300 free and size 2000
		// adds 1700, while the call from GetNewTween on an empty pool adds the full amount.
		int Num = size - _freeTweens.getSize();
		if ( Num > 0) 
		{
			for (; Num > 0; Num--)
			{
				_freeTweens.push(new Tween());
			}
		}
	}

	// >>>>>>>> TWEENS
	
	public static void MoveTo(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.Position, to, time, ease, delay, onEnd, onEndParam);
	}
	
	public static void MoveToX(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.PositionX, to, time, ease, delay, onEnd, onEndParam);
	}

	public static void MoveToY(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.PositionY, to, time, ease, delay, onEnd, onEndParam);
	}

	public static void MoveToZ(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.PositionZ, to, time, ease, delay, onEnd, onEndParam);
	}

	public static void PathTo(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.Path, path, time, ease, delay, onEnd, onEndParam);
	}
	
	public static void PathToX(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.PathX, path, time, ease, delay, onEnd, onEndParam);
	}

	public static void PathToZ(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.PathZ, path, time, ease, delay, onEnd, onEndParam);
	}
	
	public static void LocalMoveTo(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.LocalPosition, to, time, ease, delay, onEnd, onEndParam);
	}

	public static void LocalPathTo(GameObject go, Vector3[] path, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.PathLocal, path, time, ease, delay, onEnd, onEndParam);
	}

	public static void ScaleTo(GameObject go, Vector3 to, float time, Ease ease = DEFAULT_EASE, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.Scale, to, time, ease, delay, onEnd, onEndParam);
	}
	
	public static void RotateTo(GameObject go, Vector3 to, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.Rotate, to, time, ease, delay, onEnd, onEndParam);
	}

	public static void FadeTo(GameObject go, float to, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null)
	{
		AddTweenInternal(go, TweenType.FadeTo, to, time, ease, delay, onEnd, onEndParam);
	}

	public static void Custom(GameObject go, object to, float time, TweenInit initFunction, 
					TweenUpdate updateFunction, Ease ease, float delay = 0f,
					OnTweenEnd onEnd = null, object onEndParam = null)
	{
		// Activation is held back until the custom delegates are installed, because ActivateTween
		// calls _funcInit right away.
		Tween tween = AddTweenInternal (go, TweenType.None, to, time, ease, delay, onEnd, onEndParam, false);
		tween._funcInit = initFunction;
		tween._funcUpdate = updateFunction;
		ActivateTween(tween);
	}
	
	
	public static void WaitFor( float time, OnTweenEnd onEnd, object onEndParam = null)
	{
		// The instance's own GameObject gives ActivateTween a non-null target, which it needs to
		// accept the tween.
		AddTweenInternal(_instance.gameObject, TweenType.None, null, time, Ease.EaseOutExpo, 0f, onEnd, onEndParam);
	}

	/// <summary>Start of tween.</summary>
	private static Tween AddTweenInternal(GameObject go, TweenType type, object to, float time, Ease ease, float delay = 0f,
		OnTweenEnd onEnd = null, object onEndParam = null, bool ShouldActivateTween = true)
	{
		// Times are absolute: at Time.time 10 with delay 1 and time 2, _start is 11 and _end is
		// 13. Collections pass ShouldActivateTween false and start the tween themselves later.
		var tween = GetNewTween();

        if (CheckDebug()) 
			tween._stack = getStackTrace();

        tween._funcInit = _TweenInits[(int)type];
        tween._funcUpdate = _TweenUpdates[(int)type];

        // The enum value is used directly as the array index.
        tween._ease = _EaseFunctions[(int) ease];
		tween._go = go;
		tween._to = to;
		tween._start = Time.time + delay;
		tween._end = tween._start + time;
		tween._delay = delay;
		tween._onEnd = onEnd;
		tween._onEndParam = onEndParam;
		
		if ( ShouldActivateTween)
			ActivateTween(tween);
		
		return tween;
	}
	
	// Something wrong with the object used in the tween, so returned false
	private static bool ActivateTween( Tween tween )
	{
		// Unity's == null is also true for a destroyed GameObject, so such tweens are refused and
		// the caller gets false.
		if (tween == null || tween._go == null) {
			return false;
		}

        try {
			// get the "from" value
            tween._from = tween._funcInit(tween._go, tween._to);

            // move the tween end forward time spent waiting for delayed start
            tween._end += (Time.time + tween._delay) - tween._start;
			// Moves the window so the duration survives a late activation: created at 10 with
			// delay 1 and time 2 (11 to 13), then activated at 15, _end becomes 13 + (16 - 11) =
			// 18 and _start becomes 16.
			tween._start = Time.time + tween._delay;
			
			_activeTweens.push(tween);

			return true;
		}
		catch (System.Exception e) {
			HandleException(e, tween);
			return false;
		}
	}

	// Ripped From PoolManager.cs V 1.4
	private static StackTrace getStackTrace() {
		// Skips two frames, this method and its caller, and keeps file and line information.
		return new StackTrace(2, true);
	}
	
	//Repairing exception stack trace, ignore its own call, allowing to track user code
	private static string convertStackTraceToString( StackTrace stackTrace ) {
		// Writes one "Namespace.Type:Method(ParamTypes) (at file:line)" line per frame, leaves out
		// frames declared in ZTween or a type nested directly in it, and trims
		// Application.dataPath from file names.
		var sb = new StringBuilder(255);
		
		for (int i = 0; i < stackTrace.FrameCount; i++) {
			StackFrame frame = stackTrace.GetFrame(i);
			
			MethodBase method = frame.GetMethod();
			
			if (method == null) continue;
			
			Type declaringType = method.DeclaringType;
			if ( declaringType == null) continue;
			if ( declaringType.Name == "ZTween") continue;
			if ( declaringType.DeclaringType != null && declaringType.DeclaringType.Name == "ZTween") 
				continue;
			
			var @namespace = declaringType.Namespace;
			
			if (!string.IsNullOrEmpty(@namespace)) {
				sb.Append(@namespace);
				sb.Append(".");
			}
			sb.Append(declaringType.Name);
			sb.Append(":");
			sb.Append(method.Name);
			sb.Append("(");
			int j = 0;
			ParameterInfo[] parameters = method.GetParameters();
			foreach (ParameterInfo param in parameters) {
				if (j > 0)
					sb.Append(", ");
				
				sb.Append(param.ParameterType.Name);
				j++;
			}
			sb.Append(")");
			var filename = frame.GetFileName();
			
			if (filename != null) {
				
				sb.Append(" (at ");
				
				if (filename.StartsWith(Application.dataPath))
					filename = filename.Substring(Application.dataPath.Length, filename.Length - Application.dataPath.Length);
				
				sb.Append(filename);
				sb.Append(":");
				sb.Append(frame.GetFileLineNumber().ToString() );
				sb.Append(")");
			}
			
			sb.Append("\n");
		}
		return sb.ToString();
	}


	/// <summary>
	/// Inside a collection the interrupt travels up and the root resets the whole tree; a
	/// standalone tween is only flagged for removal.
	/// </summary>
	private static void EndTween(Tween node)
	{
		if ( node._collection != null)
			node._collection.ProcessOnInterrupt(node);
		else
			node.MarkToRemove();
	}

	private static
	void HandleException( Exception e, CollectionNode tween )
	{
		// Only tweens are ended here; a failing collection callback is logged but otherwise left
		// to the caller.
		if ( tween is Tween)
			EndTween(tween as Tween);

		string fullMsg = "An exception happened while running a tween. The tween and its sequence, if exists, will be disabled.";
		if (_debug && tween._stack != null) {
			fullMsg += "\nTween Creator StackTrace:\n" + convertStackTraceToString(tween._stack) + "\n";
		}
		error(fullMsg, e);
	}

	/// <summary>
	/// Returns every active tween to the pool at once without firing callbacks; Clean also clears
	/// each tween's link to its collection.
	/// </summary>
	public static void Reset()
	{
		if ( _activeTweens != null) {
			Tween tween = null;
			while( (tween = _activeTweens.GetHead() as Tween) != null)
			{
				tween.Clean();
				_activeTweens.Remove(tween);
				_freeTweens.push(tween);
			}
		}
	}
	
    private	void Update()
	{
		// The cursor moves from the head along _next, and push inserts at the head, so tweens
		// activated during this pass sit behind the cursor and first update on the next frame.
		Tween node = _activeTweens.GetHead() as Tween;
		while( node != null)
		{
			// next is saved first because handling the current node can unlink it or put it back
			// in the pool.
			Tween next = node._next as Tween;
			// Only operating valid objects

			if ( node._remove) {
				node._collection = null;
				node._remove = false;
				_activeTweens.Remove(node);
				_freeTweens.push(node);
			}
			else if ( node._go == null) {
				EndTween(node);
			}
			else if ( node._start < Time.time )
			{
				bool ended;
				float ratio;

				// Past the end the ratio is forced to 1, so the last update lands exactly on the
				// ease's value at 1; otherwise e.g. start 11, end 13 and Time.time 12 give 0.5.
				if ( node._end < Time.time) {
					ended = true;
					ratio = 1f;
				}
				else {
					ended = false;
					ratio = ( (Time.time - node._start) / (node._end - node._start) );
				}
				
				try
				{
                    node._funcUpdate(node._go, node._from, node._to, node._ease, ratio);
                }
                catch (System.Exception e) {
					// HandleException has already ended the tween, so the finish step is skipped.
					HandleException(e, node);
                    node = next;
					continue;
				}

                if (ended) {
					// false means the end callback threw and HandleException has already ended the
					// tween.
					if (!node.FireOnEnd()) {
						node = next;
						continue;
					}
					
					// The collection decides what follows: a sequence flags the tween and starts
					// its next child, a group unlinks it at once.
					if ( node._collection != null)
						node._collection.ProcessFinishedCollectionNode(node);
					else
						node.MarkToRemove();
				}
            }

			node = next;
		}
	}
	
	
	// >>>>>>>> SEQUENCE, GROUP
	
	public static Sequence CreateSequence(bool autoStart = true)
	{
        // Collections are not pooled; each call allocates a new one.
        SequenceImp sq = new SequenceImp(autoStart);
        if ( CheckDebug()) {
			sq._stack = getStackTrace();
		}
		return sq;
	}
	
	public static Group CreateGroup(bool autoStart = true)
	{
        GroupImp gp = new GroupImp(autoStart);


        if ( CheckDebug()) {
			gp._stack = getStackTrace();
		}
		return gp;
	}

	/// <summary>
	/// Picks whichever of to, to - 360 and to + 360 is nearest to from, with ties going to the
	/// later candidate. E.g. from 350 and to 10 give candidates 10, -350 and 370 at distances 340,
	/// 700 and 20, so 370 is returned and the rotation turns 20 degrees.
	/// </summary>
	public static float closestRot( float from, float to ) {
		float A = 0 - (360f - to);
		float B = 360f + to;
		float calc1 = Mathf.Abs(to - from);
		float calc2 = Mathf.Abs(A - from);
		float calc3 = Mathf.Abs(B - from);
		if( calc1 < calc2 && calc1 < calc3)
			return to;
		else if ( calc2 < calc3)
			return A;
		return B;
	}
}
