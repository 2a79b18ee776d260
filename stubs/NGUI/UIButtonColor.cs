// Stands in for the NGUI interface kit's UIButtonColor: gives a widget the colour of the button's
// state (normal, hover, pressed, disabled) as it is hovered and pressed.
using UnityEngine;

/// <summary>
/// Colours the target widget by the button's state.
/// </summary>
public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	/// <summary>
	/// The object whose widget takes the colours (this object when not set).
	/// </summary>
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	protected State mState = State.Normal;
	private Color mDefaultColor;
	private bool mInitDone;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	/// <summary>
	/// The button answers touches: it is enabled.
	/// </summary>
	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	private UIWidget TargetWidget()
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		return go.GetComponent<UIWidget>();
	}

	private void Init()
	{
		if (!mInitDone)
		{
			mInitDone = true;
			UIWidget w = TargetWidget();
			mDefaultColor = w != null ? w.color : Color.white;
		}
	}

	protected virtual void Awake()
	{
		Init();
	}

	/// <summary>
	/// Enters the state; the target widget takes its colour (immediate or not: nothing is drawn
	/// in between).
	/// </summary>
	public virtual void SetState(State state, bool immediate)
	{
		Init();
		mState = state;
		UIWidget w = TargetWidget();
		if (w == null)
		{
			return;
		}
		switch (state)
		{
			case State.Hover: w.color = hover; break;
			case State.Pressed: w.color = pressed; break;
			case State.Disabled: w.color = disabledColor; break;
			default: w.color = mDefaultColor; break;
		}
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled)
		{
			SetState(isOver ? State.Hover : State.Normal, false);
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled)
		{
			SetState(isPressed ? State.Pressed : State.Normal, false);
		}
	}
}
