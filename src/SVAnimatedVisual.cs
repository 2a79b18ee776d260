using UnityEngine;

/// <summary>
/// Swaps in a character prefab as a child of this object and plays its animations, either
/// crossfading normally or posing a single frame to hold a frozen look.
/// </summary>
public class SVAnimatedVisual : MonoBehaviour
{
	private GameObject _characterObject;
	private Animation _animation;

	public Vector3 scale { get; private set; }

	public GameObject GetCharacterObject()
	{
		return _characterObject;
	}
	
	public void SetVisual(string visualName)
	{
		if (_characterObject != null)
		{
			Destroy(_characterObject);
			_characterObject = null;
		}

		var loadedPrefab = SVAssetManager.Load<GameObject>(visualName);

		// The prefab's own scale is read before it is instantiated and applied again as the
		// child's local scale after parenting, so the child keeps the prefab's scale relative to
		// this object.
		scale = loadedPrefab.transform.localScale;
		
		_characterObject = (GameObject)Instantiate(loadedPrefab);

		if (_characterObject == null) { return; }

		_characterObject.transform.parent = gameObject.transform;
		_characterObject.transform.localPosition = Vector3.zero;
		_characterObject.transform.localScale = scale;

		_animation = _characterObject.GetComponent<Animation>();

		if (_animation == null) { return; }
		_animation.wrapMode = WrapMode.Loop;
	}

	public bool HasAnimation(string animationName)
	{
		return _animation != null && _animation[animationName] != null;
	}

	public void PlayAnimation(string animationName, bool frozen=false)
	{
		// An animation that is already playing is left alone. In frozen mode, Sample applies the
		// pose at the set time and Stop then halts playback, leaving that pose on screen.
		if(_animation != null && !_animation.IsPlaying(animationName))
		{
			if (frozen)
			{
				_animation.Play(animationName);
			}
			else
			{
				_animation.CrossFade(animationName);
			}
			if (frozen)
			{
				if (_animation[animationName] != null)
				{
					_animation[animationName].time = 1.0f / 30.0f; // This is to skip the first frame, which is a bad
																   // frame in some animations that causes the character
																   // to look slightly unpleasant when frozen.
				}
				_animation.Sample();
				_animation.Stop();
			}
		}
	}
}
