using System;
using UnityEngine;

/// <summary>
/// A floating reward bubble (a "guitar pick") over an object of the farm. It counts down to its
/// end time, shows its ready icon once ready, and passes a tap on to its click handlers.
/// SVGuitarPickManager spawns the picks and takes turns animating them.
/// </summary>
public class SVGuitarPick : MonoBehaviour
{
	/// <summary>
	/// The item icon of the pick.
	/// </summary>
	public UISprite Icon;

	/// <summary>
	/// Shows the part of the countdown left; optional.
	/// </summary>
	public UISlider progressBar;

	/// <summary>
	/// Ready however much of the countdown is left.
	/// </summary>
	public bool forceAlwaysReady;

	public AnimationClip IconAnimationClip;

	public AnimationClip ReadyAnimationClip;

	/// <summary>
	/// The icon once ready; the item icon stays when unset.
	/// </summary>
	public string ReadyIconName;

	/// <summary>
	/// The length of the countdown in seconds; 0 for a pick without one.
	/// </summary>
	public int Duration;

	/// <summary>
	/// When the countdown ends.
	/// </summary>
	public long EndTime;

	/// <summary>
	/// The pick's chance to be the next animated one; kept by SVGuitarPickManager.
	/// </summary>
	public int Weight;

	public event Action ClickHandler;

	private bool _hidePick;

	private bool _forceHidePick;

	private string[] _queueIconNames;

	private bool _wasReady;

	private bool _isRemoved;

	/// <summary>
	/// Hidden by its owner.
	/// </summary>
	public virtual bool HidePick
	{
		get { return _hidePick; }
		set
		{
			_hidePick = value;
			UpdateVisibility();
		}
	}

	/// <summary>
	/// Hidden by the manager, whatever the owner says.
	/// </summary>
	public bool ForceHidePick
	{
		get { return _forceHidePick; }
		set
		{
			_forceHidePick = value;
			UpdateVisibility();
		}
	}

	/// <summary>
	/// The part of the countdown done, 0 to 1; 1 without a countdown.
	/// </summary>
	public virtual float Progress
	{
		get
		{
			if (Duration <= 0)
			{
				return 1f;
			}
			float left = Mathf.Max(0f, (float)SVTime.SecondsUntil(EndTime));
			return Mathf.Clamp01(1f - left / Duration);
		}
	}

	public bool IsReady()
	{
		return forceAlwaysReady || SVTime.CurrentUnix() >= EndTime;
	}

	public void SetItemIcon(string iconName)
	{
		if (Icon != null)
		{
			Icon.spriteName = iconName;
		}
	}

	/// <summary>
	/// Keeps the pick inside the screen's edges while the object it follows is off screen.
	/// </summary>
	public void SetStayOnScreen(bool stayOnScreen)
	{
		SVUIFollowTarget followTarget = GetComponent<SVUIFollowTarget>();
		if (followTarget != null)
		{
			followTarget._stayOnScreen = stayOnScreen;
		}
	}

	/// <summary>
	/// The icons of the items queued behind the current one.
	/// </summary>
	public void SetQueueItemIcons(string[] iconNames)
	{
		_queueIconNames = iconNames;
	}

	public string[] QueueItemIcons
	{
		get { return _queueIconNames; }
	}

	/// <summary>
	/// Plays the pick's animation: the ready one once ready.
	/// </summary>
	public void Animate()
	{
		AnimationClip clip = IsReady() && ReadyAnimationClip != null ? ReadyAnimationClip : IconAnimationClip;
		Animation animation = GetComponentInChildren<Animation>();
		if (animation == null || clip == null)
		{
			return;
		}
		if (animation.GetClip(clip.name) == null)
		{
			animation.AddClip(clip, clip.name);
		}
		animation.Play(clip.name);
	}

	public void StopAnimate()
	{
		Animation animation = GetComponentInChildren<Animation>();
		if (animation != null)
		{
			animation.Stop();
		}
	}

	/// <summary>
	/// Takes the pick out of the manager and destroys it.
	/// </summary>
	public void Remove()
	{
		if (_isRemoved)
		{
			return;
		}
		_isRemoved = true;
		if (SVGuitarPickManager.Instance != null)
		{
			SVGuitarPickManager.Instance.Remove(this);
		}
		Destroy(gameObject);
	}

	protected virtual void Start()
	{
		UpdateVisibility();
	}

	protected virtual void Update()
	{
		if (progressBar != null)
		{
			progressBar.value = Progress;
		}
		bool ready = IsReady();
		if (ready && !_wasReady && !string.IsNullOrEmpty(ReadyIconName))
		{
			SetItemIcon(ReadyIconName);
		}
		_wasReady = ready;
		UpdateVisibility();
	}

	/// <summary>
	/// A tap (NGUI sends OnClick) goes to the click handlers while the pick shows.
	/// </summary>
	private void OnClick()
	{
		if (HidePick || ForceHidePick)
		{
			return;
		}
		if (ClickHandler != null)
		{
			ClickHandler();
		}
	}

	private void UpdateVisibility()
	{
		bool show = !HidePick && !ForceHidePick;
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		for (int i = 0; i < widgets.Length; i++)
		{
			widgets[i].enabled = show;
		}
	}
}
