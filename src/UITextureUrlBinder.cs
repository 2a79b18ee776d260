/*
 * Loads a picture through SVSocialPictureCache, using a string from the view model as the key. The
 * result is shown on a UITexture with a new material using the "Unlit/Transparent Colored" shader.
 * Coroutines need an active object, so a bind while inactive sets _setOnEnable and the load starts
 * on the next OnEnable. The static TextureRefCount is raised once per binder after its first
 * successful load and lowered in OnDestroy.
 */
using System.Collections;
using System.ComponentModel;
using UnityEngine;

/// <summary>
/// Handles setting an image from a picture URL. 
/// </summary>
[RequireComponent(typeof(UITexture))]
public class UITextureUrlBinder : UIBinderBase
{
	private UITexture _target;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	/// <summary>
	/// Keeps each instance to at most one count in the shared TextureRefCount, whatever the number
	/// of loads.
	/// </summary>
	private bool _incrementedTextureRef = false;
	private bool _setOnEnable = false;

	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e != null)
		{
			if (e.PropertyName == bindProperty)
			{
				OnBind();
			}
		}
	}

	protected override void OnBind()
	{
		if (gameObject.activeInHierarchy)
		{
			StartSetPic();
		}
		else
		{
			_setOnEnable = true;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (_setOnEnable)
		{
			_setOnEnable = false;
			StartSetPic();
		}
	}

	void StartSetPic()
	{
		if (_target == null)
		{
			_target = GetComponent<UITexture>();
		}

		System.Object bindingData = Invoke(this.hostViewModel, bindProperty);
		if (bindingData != null && _target != null)
		{
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(setPic(bindingData.ToString(), _target));
			}
			else
			{
				_setOnEnable = true;
			}
		}
	}

	private IEnumerator setPic(string picture, UITexture texture)
	{
		SVSocialPictureCache.Handle imageHandle = SVSocialPictureCache.Handle.GetHandle(picture);

		if (imageHandle == null)
		{
			yield break;
		}

		bool loadDone = false;
		// The callback only sets a flag; the loop below waits one frame at a time until the flag
		// is set.
		imageHandle.LoadTexture(() => { loadDone = true; });

		while (!loadDone)
		{
			yield return null;
		}

		// A failed load leaves the current texture as it was.
		if (imageHandle.Texture == null)
		{
			yield break;
		}

		// Every successful load assigns a freshly created material.
		texture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		texture.material.mainTexture = imageHandle.Texture;

		if (!_incrementedTextureRef)
		{
			SVSocialPictureCache.Handle.TextureRefCount++;
			_incrementedTextureRef = true;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_incrementedTextureRef)
		{
			SVSocialPictureCache.Handle.TextureRefCount--;
		}
		_incrementedTextureRef = false;
	}
}
