using System;
using UnityEngine;

/// <summary>
/// Watches the Animation each frame and calls Delegate with the name of the clip that was playing
/// once playback stops.
/// </summary>
[RequireComponent(typeof(Animation))]
public class SVAnimationEvent : MonoBehaviour
{
	public Action<string> Delegate;
	
	private Animation _animation;
	private bool _isPlaying;
	private string _animationName;
	
	void Start()
	{
		_animation = GetComponent<Animation>();
	}
	void Update()
	{
		if (_isPlaying != _animation.isPlaying)
		{
			_isPlaying = _animation.isPlaying;
			if (!_isPlaying)
			{
				if (Delegate != null)
				{
					Delegate(_animationName);
				}
			}
			else
			{
				// Records the first state found playing, so the name can be reported later on
				// stop.
				foreach (AnimationState state in _animation)
				{
					if (_animation.IsPlaying(state.name))
					{
						_animationName = state.name;
						break;
					}
				}
			}
		}
	}
}
