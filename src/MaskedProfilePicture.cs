/*
 * Shows a profile picture cut to a mask. A default sprite and an optional spinner stay up while a
 * coroutine fetches the texture through the social picture cache. A masked UITexture is then added
 * above the sprite and sized to fit inside it. A shared reference count on the cache handle goes
 * up when a texture is shown and comes down when it is cleaned up or the object is destroyed, and
 * cleanUpSocialPicRef pairs each increment with one decrement. With loadOnly set, the texture is
 * fetched but never displayed.
 */
using UnityEngine;
using System.Collections;

public class MaskedProfilePicture : MonoBehaviour
{
	public const string DEFAULT_ICON = "marie-profilepic-001";

	private bool cleanUpSocialPicRef = false;
	public UISprite DefaultSprite;
	public int DefaultImageSize = 50;
	
	public Texture MaskTexture;

	public GameObject loadingSpinner;
	public UISprite BgSprite;
	public UISprite Shadow;

	public void ShowDefault(string icon = null)
	{
		UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(icon);
		if (atlas != null)
		{
			this.DefaultSprite.atlas = atlas;
			this.DefaultSprite.SetSprite(icon, false, true);
			this.DefaultSprite.width = this.DefaultSprite.height = this.DefaultImageSize;
		}
	}

	public void StartLoadPicture(string pictureURL, bool loadOnly = false)
	{
		if (loadingSpinner != null)
		{
			loadingSpinner.SetActive(true);
			this.DefaultSprite.enabled = false;
		}
		CleanupLoadedPicture();
		StartCoroutine(LoadPicture(pictureURL, loadOnly));
	}

	public void CleanupLoadedPicture()
	{
		if (cleanUpSocialPicRef)
		{
			UITexture uiTex = GetComponentInChildren<UITexture>();
			if (uiTex != null)
			{
				Destroy(uiTex);
			}

			SVSocialPictureCache.Handle.TextureRefCount--;
			cleanUpSocialPicRef = false;
		}
	}

	protected virtual void OnDestroy()
	{
		if (cleanUpSocialPicRef)
		{
			SVSocialPictureCache.Handle.TextureRefCount--;
		}
	}

	void HandleLoadFailure()
	{ 
		if (loadingSpinner != null)
		{
			loadingSpinner.SetActive(false);
			this.DefaultSprite.enabled = true;
		}
	}
	
	/// <summary>
	/// Waits on the handle's callback by polling once per frame. A null or empty URL, a missing
	/// handle or a null texture each hand control back to the default sprite.
	/// </summary>
	IEnumerator LoadPicture(string pictureURL, bool loadOnly = false)
	{
		if (string.IsNullOrEmpty(pictureURL))
		{
			HandleLoadFailure();
			yield break;
		}
		SVSocialPictureCache.Handle imageHandle = SVSocialPictureCache.Handle.GetHandle(pictureURL);
		if (imageHandle == null)
		{
			HandleLoadFailure();
			yield break;
		}
		bool loadDone = false;
		imageHandle.LoadTexture(delegate() { loadDone = true; });
		while(!loadDone)
		{
			yield return null;
		}
		
		if (imageHandle.Texture == null)
		{
			HandleLoadFailure();
			yield break;
		}

		// if the full size image is ready after the thumbnail size completes then replace it with that image
		if (!imageHandle.IsLoadComplete())
		{
			loadDone = false;
			imageHandle.LoadTexture(delegate() { loadDone = true; });
			while(!loadDone)
			{
				yield return null;
			}
		}

		if (imageHandle.Texture == null)
		{
			HandleLoadFailure();
			yield break;
		}
		
		if (loadOnly)
		{
			if (loadingSpinner != null)
			{
				loadingSpinner.SetActive(false);
			}
			this.DefaultSprite.enabled = true;
			yield break;
		}

		// Clears any texture added since this load began, for example by another LoadPicture
		// started in between, so the reference count stays paired.
		CleanupLoadedPicture();
		UITexture ut = NGUITools.AddWidget<UITexture>(gameObject);
		ut.material = new Material(Shader.Find("Unlit/Transparent Masked"));
		ut.material.mainTexture = imageHandle.Texture;
		ut.material.SetTexture("_Mask", MaskTexture);
		SVSocialPictureCache.Handle.TextureRefCount++;
		this.cleanUpSocialPicRef = true;
		// One above the default sprite's depth, so the picture draws over it.
		ut.depth = this.DefaultSprite.depth+1;
		ut.MakePixelPerfect();

		float imageWidth =  ut.material.mainTexture.width;
		float imageHeight = ut.material.mainTexture.height;
		float aspectRatio = imageWidth / imageHeight;
		float xScale = this.DefaultSprite.width;
		float yScale = this.DefaultSprite.height;

		// image needs to fit within circle so scale to the smallest side
		if (imageWidth > imageHeight)
			yScale /= aspectRatio;
		else
			xScale *= aspectRatio;

		ut.width = (int)xScale;
		ut.height = (int)yScale;
		this.DefaultSprite.enabled = false;

		if (loadingSpinner != null)
		{
			loadingSpinner.SetActive(false);
		}

	}


	public void SetBackgroundSprite(string spriteName = null)
	{
		if (!spriteName.IsNullOrEmpty())
		{
			if (BgSprite != null)
			{
				BgSprite.SetSprite(spriteName, false, false);
			}
			SetShadow(false);
		}
	}

	public void SetShadow(bool active)
	{
		if (Shadow != null)
		{
			Shadow.gameObject.SetActive(active);
		}
	}

}
