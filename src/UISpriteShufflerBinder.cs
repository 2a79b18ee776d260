/*
 * Cycles a UISprite through sprite names and/or colors from the view model for a fixed time. Each
 * bind stops any running cycle, reloads the lists, resets the indices, optionally shuffles the
 * sprite order, and starts UpdateSpriteFunction. That coroutine shows the next sprite and color
 * every shuffleSpeedMs milliseconds, wrapping around, until millsecsToShuffleFor has been counted.
 * If toggleGameObject is set, it is hidden during the cycle; at the end it is shown and this
 * object is deactivated. Only changes to bindProperty trigger a rebind.
 */
using UnityEngine;

using System.Collections;
using System.Linq;

[RequireComponent(typeof(UISprite))]
public class UISpriteShufflerBinder : UIBinderBase
{
	private UISprite _target;
	private Vector2 _originalSize;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindColorTint;

	public bool makePixelPerfect;
	public bool scaleToFit;
	public bool randomize;
	public int shuffleSpeedMs = 50;
	public int millsecsToShuffleFor = 1000;
	public GameObject toggleGameObject;

	private int _spritesIndex;
	private int _colorsIndex;
	private int _millisecondsShuffling;
	private Coroutine _shuffleRoutine;

	/// <summary>
	/// Start empty so that Count() works before any bind. A bind whose value is not the expected
	/// sequence keeps the previous list.
	/// </summary>
	private string[] sprites = new string[0];
	private Color[] colors = new Color[0];

	protected override void HandlePropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null)
		{
			if (e.PropertyName == bindProperty)
			{
				this.OnBind();
			}
		}
	}

	protected override void OnBind()
	{
		if (_shuffleRoutine != null)
		{
			this.StopCoroutine(_shuffleRoutine);
			_shuffleRoutine = null;
		}
		
		if (_target == null)
		{
			_target = GetComponent<UISprite>();
			_originalSize = new Vector2(_target.width, _target.height);
		}
		
		if (_target == null)
		{
			return;
		}

		System.Object bindingData = null;

		if (!string.IsNullOrEmpty(bindProperty))
		{
			bindingData = Invoke(this.hostViewModel, bindProperty);
		}

		System.Object bindingDataColor = null;

		if (!string.IsNullOrEmpty(bindColorTint))
		{
			bindingDataColor = Invoke(this.hostViewModel, bindColorTint);
		}

		_spritesIndex = 0;
		_colorsIndex = 0;
		_millisecondsShuffling = 0;

		if (bindingData != null && bindingData is System.Collections.Generic.IEnumerable<string>)
		{
			// String arrays are used as they are; any other IEnumerable<string> is copied into a
			// new array.
			sprites = bindingData as string[] ?? ((System.Collections.Generic.IEnumerable<string>)bindingData).ToArray();
			
			if (randomize)
			{
				// A string[] is used as-is rather than copied, so shuffling reorders the view
				// model's own array.
				Shuffle.InPlaceShuffle(sprites);
			}
		}

		if (bindingDataColor != null && bindingDataColor is System.Collections.Generic.IEnumerable<Color>)
		{
			colors = bindingDataColor as Color[] ?? ((System.Collections.Generic.IEnumerable<Color>)bindingDataColor).ToArray();
		}

		if (sprites.Count() > 0 || colors.Count() > 0)
		{
			// Nothing starts when both lists are empty.
			_shuffleRoutine = this.StartCoroutine(UpdateSpriteFunction());
		}
	}

	private IEnumerator UpdateSpriteFunction()
	{
		// Elapsed time is the sum of steps, not measured time. For example, 50 ms steps for 1000
		// ms give 20 changes, the first appearing after one wait.
		while (_millisecondsShuffling < millsecsToShuffleFor)
		{
			yield return new WaitForSeconds(shuffleSpeedMs / 1000f);

			if (sprites.Count() > 0)
			{
				if (toggleGameObject != null && toggleGameObject.activeSelf)
				{
					toggleGameObject.SetActive(false);
				}

				if (_spritesIndex >= sprites.Count())
				{
					_spritesIndex = 0;
				}

				UIHelper.SetIcon(sprites[_spritesIndex].ToString(), _target, makePixelPerfect);

				if (scaleToFit)
				{
					UIHelper.ScaleToSize(_target, (int)_originalSize.y, (int)_originalSize.x);
				}

				_spritesIndex++;
			}
			
			if (colors.Count() > 0)
			{
				if (_colorsIndex >= colors.Count())
				{
					_colorsIndex = 0;
				}

				_target.color = colors[_colorsIndex];
				_colorsIndex++;
			}

			_millisecondsShuffling += shuffleSpeedMs;
		}

		// Without toggleGameObject the sprite simply stays on its last frame.
		if (toggleGameObject != null)
		{
			toggleGameObject.SetActive(true);
			gameObject.SetActive(false);
			_millisecondsShuffling = 0;
		}
	}

	/// <summary>
	/// Stops the cycle so it does not run on a destroyed component.
	/// </summary>
	protected override void OnDestroy()
	{
		if (_shuffleRoutine != null)
		{
			this.StopCoroutine(_shuffleRoutine);
			_shuffleRoutine = null;
		}
		base.OnDestroy();
	}
}
