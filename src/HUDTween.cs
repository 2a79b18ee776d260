/*
 * Slides, scales and shows or hides groups of HUD pieces. The static Raise methods pass a request
 * to the HUDTweenManager instance, which queues it and later fires its Tween or Reset event. Each
 * HUDTween subscribed in Start whose type matches the request then animates toward its deploy or
 * default state. The callback overloads also start a coroutine on the manager that calls back
 * after the duration, counted from the call rather than from when the queued action begins.
 * Requests are dropped once the application is quitting or while MomentarilyPreventOtherTweens is
 * set.
 */
using UnityEngine;

public class HUDTween : MonoBehaviour
{
	/// <summary>
	/// While true, the Raise methods send nothing to the manager, but the callback overloads still
	/// schedule their callback.
	/// </summary>
	public static bool MomentarilyPreventOtherTweens = false;

	public HUDTweenType type;
	public bool isPositionLocal;
	public Transform defaultPosition;
	public Transform deployPosition;

	public bool performPositionTransition = true;
	public bool useOverrideVectorIfSupplied = true;

	public bool performScaleTransition;
	public Vector3 defaultScale = Vector3.one;
	public Vector3 deployScale = Vector3.one;

	public bool performActivationToggle;
	public bool defaultActivation = true;

	public EaseType deployEase = EaseType.EaseOutBack;
	private const float deployDuration = .500f;

	public EaseType retractEase = EaseType.EaseOutBack;
	public const float retractDuration = .500f;

	/// <summary>
	/// Static and set once by OnApplicationQuit; after that, every static Raise method returns at
	/// once.
	/// </summary>
	private static bool isQuitting = false;
	void Start()
	{
		// Subscribed in Start and removed in OnDestroy, so the static events stop calling this
		// component once it is destroyed.
		HUDTweenManager.Tween += OnTween;
		HUDTweenManager.Reset += OnReset;
	}

	void OnDestroy()
	{
		HUDTweenManager.Tween -= OnTween;
		HUDTweenManager.Reset -= OnReset;
	}
	
	void OnApplicationQuit()
	{
		isQuitting = true;
	}
	#region Public voids
	public static void RaiseTweenWithCallback(HUDTweenType t, System.Action callback, Vector2? vector = null, float duration = deployDuration)
	{
		if (isQuitting)
		{
			return;
		}
		RaiseTween(t, vector, duration);
		// The callback is scheduled whether or not RaiseTween actually queued anything, for
		// example when MomentarilyPreventOtherTweens is set.
		HUDTweenManager.Instance.StartCoroutine(TweenCallback(duration, callback));
	}
	public static void RaiseResetWithCallback(HUDTweenType t, System.Action callback, Vector2? vector = null, float duration = retractDuration)
	{
		if (isQuitting)
		{
			return;
		}
       
		RaiseReset(t, vector, duration);
		HUDTweenManager.Instance.StartCoroutine(TweenCallback(duration, callback));
	}
	
	/// <summary>
	/// Same as the callback overload above but with the fixed deploy duration; the vector is not
	/// optional, so a call with only null after the type goes to the overload without a callback.
	/// </summary>
	public static void RaiseTween(HUDTweenType t, System.Action callback, Vector2? vector)
	{
		if (isQuitting)
		{
			return;
		}
		RaiseTween(t, vector, deployDuration);
		HUDTweenManager.Instance.StartCoroutine(TweenCallback(deployDuration, callback));
	}
	
	public static void RaiseReset(HUDTweenType t, System.Action callback, Vector2? vector)
	{
		if (isQuitting)
		{
			return;
		}
       
		RaiseReset(t, vector, retractDuration);
		HUDTweenManager.Instance.StartCoroutine(TweenCallback(retractDuration, callback));
	}
	
	/// <summary>
	/// WaitForSeconds uses scaled time, so the delay follows Time.timeScale. A null callback is
	/// skipped.
	/// </summary>
	public static System.Collections.IEnumerator TweenCallback(float delay, System.Action callback)
	{
		yield return new WaitForSeconds(delay);
		
		if (callback != null)
			callback();
	}

	/// <summary>
	/// The duration goes to the manager, which also uses it as the wait before running the next
	/// queued request.
	/// </summary>
	public static void RaiseTween(HUDTweenType t, Vector2? vector = null, float duration = deployDuration)
	{
		if (isQuitting)
		{
			return;
		}
		HUDTweenManager hudManager = HUDTweenManager.Instance;
		if (hudManager != null && !MomentarilyPreventOtherTweens)
		{
			hudManager.RaiseTween(t, duration, vector);
		}
	}
	
	public static void RaiseReset(HUDTweenType t, Vector2? vector = null, float duration = retractDuration)
	{
		if (isQuitting)
		{
			return;
		}
		HUDTweenManager hudManager = HUDTweenManager.Instance;
		if (hudManager != null && !MomentarilyPreventOtherTweens)
		{
			hudManager.RaiseReset(t, duration, vector);
		}
	}
	#endregion

	#region Private voids
	/// <summary>
	/// Every raised tween reaches every subscriber, and only components whose type matches act. A
	/// supplied vector, when allowed, is an offset added to the current local position. For
	/// example, local (10, 20, 0) with vector (5, -3) moves to (15, 17, 0). Otherwise the object
	/// moves to deployPosition, in local or world space according to isPositionLocal.
	/// </summary>
	private void OnTween(HUDTweenType t, float duration, Vector2? vector)
	{
		if (t == this.type)
		{
			ZTween.Group group = ZTween.CreateGroup();
			
			ZTween.Ease deployEaseZTween = deployEase.Convert();
			
			if (performPositionTransition)
			{
			    Vector3 movement = new Vector3();
			    
			    if (vector.HasValue && useOverrideVectorIfSupplied)
			    {
                    Vector2 vec = vector.Value;
			        movement = transform.localPosition;
			        movement.x += vec.x;
                    movement.y += vec.y;
			        
			        group.LocalMoveTo(this.gameObject, movement, duration, deployEaseZTween, 0f);
			    }
                else if (isPositionLocal)
			    {
			        group.LocalMoveTo(this.gameObject, deployPosition.localPosition, duration, deployEaseZTween, 0f);
			    }
			    else 
			    {
			        group.MoveTo(this.gameObject, deployPosition.position, duration, deployEaseZTween, 0f);
			    }
            }

			if (performScaleTransition)
			{
				group.ScaleTo(this.gameObject, deployScale, duration, deployEaseZTween);
			}
			
			if (performActivationToggle)
			{
				// Visibility is set at once, not at the end of the tween, to the opposite of
				// defaultActivation; OnReset puts it back.
				UIHelper.SetWidgetsVisible(gameObject, !defaultActivation);
			}
		}
	}

	/// <summary>
	/// Returns toward defaultPosition and defaultScale with retractEase. A supplied vector is still
	/// added to the current local position in the same direction as in OnTween.
	/// </summary>
	private void OnReset(HUDTweenType t, float duration, Vector2? vector)
	{
		if (t == type)
		{
			ZTween.Group group = ZTween.CreateGroup();
			
			ZTween.Ease retractEaseZTween = retractEase.Convert();
			
			if (performPositionTransition)
			{
                Vector3 movement = new Vector3();

                if (vector.HasValue && useOverrideVectorIfSupplied)
                {
                    Vector2 vec = vector.Value;
                    movement = transform.localPosition;
                    movement.x += vec.x;
                    movement.y += vec.y;

                    group.LocalMoveTo(this.gameObject, movement, duration, retractEaseZTween, 0f);
                }
                else if (isPositionLocal)
                {
                    group.LocalMoveTo(this.gameObject, defaultPosition.localPosition, duration, retractEaseZTween, 0f);
                }
                else 
                {
                    group.MoveTo(this.gameObject, defaultPosition.position, duration, retractEaseZTween, 0f);
                }
			}

			if (performScaleTransition)
			{
				group.ScaleTo(this.gameObject, defaultScale, duration, retractEaseZTween);
			}
			
			if (performActivationToggle)
			{
				UIHelper.SetWidgetsVisible(gameObject, defaultActivation);
			}
		}
	}
	#endregion
}
