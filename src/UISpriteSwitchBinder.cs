/*
 * Chooses the sprite for a UISprite from a table of state-to-sprite pairs, using the state text
 * from the view model. The first pair in array order whose state string contains that text and
 * whose sprite is non-empty wins. Matching is by substring, so a pair with state "WinBig" also
 * matches state "Win". An empty state or no match leaves the current sprite unchanged.
 */
using System.Runtime.InteropServices;
using UnityEngine;

[System.Serializable]
[StructLayout(LayoutKind.Sequential)]
public class StateSpritePair
{
	public string state;
	public string sprite;
}

[RequireComponent(typeof(UISprite))]
public class UISpriteSwitchBinder : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string stateProperty;

	public StateSpritePair[] sprites;

	public bool makePixelPerfect;
	public bool scaleToFit;

	private UISprite _target;
	/// <summary>
	/// Set on the first bind from the sprite's size, so scaleToFit restores that size after each
	/// sprite change.
	/// </summary>
	private Vector2 _originalSize = default(Vector2);

	protected override void HandlePropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null)
		{
			if (e.PropertyName == stateProperty)
			{
				this.OnBind();
			}
		}
	}

	protected override void OnBind()
	{
		if (_target == null)
		{
			_target = GetComponent<UISprite>();
			_originalSize = new Vector2(_target.width, _target.height);
		}
		
		if (_target == null)
		{
			return;
		}

		object stateObject = Invoke(this.hostViewModel, stateProperty);
		if (stateObject == null)
		{
			return;
		}

		string state = stateObject.ToString();
		string sprite = null;
		if (!string.IsNullOrEmpty(state))
		{
			foreach (StateSpritePair pair in sprites)
			{
				if (!string.IsNullOrEmpty(pair.sprite) && pair.state.Contains(state))
				{
					sprite = pair.sprite;
					break;
				}
			}
		}

		if (!string.IsNullOrEmpty(sprite))
		{
			UIHelper.SetIcon(sprite, _target, makePixelPerfect);

			if (scaleToFit)
			{
				UIHelper.ScaleToSize(_target, (int) _originalSize.y, (int) _originalSize.x);
			}
		}
	}
}
