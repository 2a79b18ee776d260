/*
 * Drives a HUD prop for the branded ad. Every periodic 9-second notification shows the prop only
 * for experiment variant 1. When the ad is available, it spawns a pick that follows the prop and
 * downloads the offer image into it; otherwise it destroys the pick. Tapping the prop or the pick
 * shows the ad, or, if IDFA is off, opens an explanatory dialog instead.
 */
using System;
using System.Collections;
using UnityEngine;
using Wellezo.ZAP.Unity;

public class XPromoBrandedHudProp : SVTouchBehavior
{
	public SVUIFollowTarget OfferImagePrefab;
	public GameObject vfxReady;
	private const int OFFER_IMG_XSCALE = 100;
	private const int OFFER_IMG_YSCALE = 100;
	private SVUIFollowTarget _pick = null;
	public float PickYOffset;
	
	private void Start()
	{
		// The prop starts hidden, and the first periodic refresh decides whether it is visible.
		gameObject.SetActive(false);
		vfxReady.SetActive(false);
		
		// The static event still calls this method while the object is inactive, which is how the
		// prop can reappear.
		SVGameNotifications.PeriodicUpdate9Sec += RefreshVisibility;
	}
	
	private void OnDestroy()
	{
		SVGameNotifications.PeriodicUpdate9Sec -= RefreshVisibility;
	}
	
	private void RefreshVisibility()
	{
		if(AdsPlatformManager.Instance != null)
		{
			int ExperimentVariant = EosManager.Instance.GetExperimentVariantAsInt("tt_promo_onoff");
			// Any variant other than 1 hides both the prop and its pick.
			bool ExpStatus = (ExperimentVariant == 1) ? true : false;
			gameObject.SetActive(ExpStatus);
			
			bool show = AdsPlatformManager.Instance.IsBrandedHudAdAvailable() && ExpStatus;
			vfxReady.SetActive(show);
			
			// show can be true on many refreshes, but SpawnPick only creates a pick when none
			// exists, so each pick downloads its image once.
			if(show)
			{
				//Create the image here, in case it was fetched before, so it can be shared
				SpawnPick(OfferImagePrefab);
			}
			else
			{
				DestroyPick();
			}
		}
	}
	
    public override bool OnTouch(SVGestureEvent gesture)
    {
		if (gesture is SVTapEvent)
		{
			// Taps are consumed only when the ad is available; otherwise false lets other handlers
			// respond.
			if(AdsPlatformManager.Instance.IsBrandedHudAdAvailable())
            {
				AdsPlatformManager instance = AdsPlatformManager.Instance;
				bool IDFAenabled = AdsPlatformManager.IsIDFAEnabled();

				if(!IDFAenabled)
				{
					SVGenericMultifunctionDialog d = SVGenericMultifunctionDialog.OpenLocalized("XPromoAds_IDFAOff_Title","XPromoAds_IDFAOff_Text", 
					                    new string[1]{
						                    "Okay",
					});
					d.DismissOnFocusOutside = true;

				}
				else
				{
					instance.ShowBrandedHudAd();
				}
				
                return true;
            }
		}
		
		return false;
	}
	
	private SVUIFollowTarget SpawnPick(SVUIFollowTarget prefab)
	{
		if (_pick == null)
		{
			_pick = Instantiate(prefab) as SVUIFollowTarget;
			
			string imgUrl = AdsPlatformManager.Instance.GetBrandedHudImageUrl();
			// With no image URL, the new pick is destroyed at once, and a later refresh tries
			// again.
			if (_pick != null && imgUrl != null)
			{
				_pick.Target = gameObject.transform;
				_pick.UIOffsetY = PickYOffset;
				
				SVGuitarPick pic = _pick.GetComponent<SVGuitarPick>();
				if (pic != null)
				{
					// Clicking the pick follows the same path as tapping the prop.
					pic.ClickHandler += Pick_ClickHandler;
				}
				
				if (imgUrl != null)
				{
					StartLoadPickImage(imgUrl);
				}
			}
			else
			{
				DestroyPick();
			}
		}
		return _pick;
	}
	
	public void StartLoadPickImage(string imgUrl)
	{
		// Removing the previous UITexture keeps repeated loads from stacking textures on the pick.
		CleanupLoadedPicture();

		WWW www = new WWW(imgUrl);
		StartCoroutine(WaitForRequest( www, OnOfferTextureLoaded, OnOfferTextureLoadError));
	}
	
	public void CleanupLoadedPicture()
	{
		if (_pick != null)
		{
			UITexture tex = _pick.GetComponentInChildren<UITexture>();
			if (tex != null)
			{
				Destroy(tex);
			}
		}
	}

	private void OnOfferTextureLoadError(String error)
	{
		DestroyPick();
	}

    // Waits for the WWW download and calls the matching callback
    private IEnumerator WaitForRequest(WWW www, Action<Texture2D> onLoadedTextureCallback, Action<String> onTextureLoadErrorCallback)
    {
        // Yielding the WWW suspends the coroutine until the download completes.
        yield return www;
        if (www.error == null)
        {
            onLoadedTextureCallback(www.texture);
        }
        else
        {
            onTextureLoadErrorCallback(www.error);
        }
    }

	private void OnOfferTextureLoaded(Texture2D texture)
	{
		if (_pick != null)
		{
			UITexture theTexture = NGUITools.AddWidget<UITexture>(this._pick.gameObject, int.MaxValue);
			theTexture.material = new Material( Shader.Find("Unlit/Transparent Masked"));
			theTexture.material.mainTexture = texture;
			theTexture.MakePixelPerfect();

			float textureWidth = theTexture.material.mainTexture.width;
			float textureHeight = theTexture.material.mainTexture.height;
			// The image is fitted into a 100x100 box while keeping its aspect ratio: 200x100 gives
			// a ratio of 2, so the height becomes 50 (100x50); 100x200 gives 0.5, so the width
			// becomes 50 (50x100).
			float textureRatio = (float)textureWidth / (float)textureHeight;

			float imgAdjustedWidth = OFFER_IMG_XSCALE;
			float imgAdjustedHeight = OFFER_IMG_YSCALE;

			// The offset uses the unadjusted height, so the image is always raised by 50 whatever
			// its final height.
			theTexture.transform.localPosition = new Vector3(0.0f, imgAdjustedHeight/2);
			if (textureWidth > textureHeight)
			{
				imgAdjustedHeight /= textureRatio;
			}
			else
			{
				imgAdjustedWidth *= textureRatio;
			}
		
			theTexture.width = (int)imgAdjustedWidth;
			theTexture.height = (int)imgAdjustedHeight;

		}
		else
		{
			// This is reached when the pick was destroyed while its download was still pending.
			SVDebugLog.SplunkLogSampled("OnOfferTextureLoaded _pick is null. Xpromo Ad has a null image Slot ID: " + AdsPlatformManager.XPROMO_HUD_SLOT_ID, String.Empty, String.Empty);
		}
	}
	
	private void Pick_ClickHandler()
	{
		// A synthetic tap sends pick clicks through OnTouch.
		this.OnTouch(new SVTapEvent(new TapGesture()));
	}

	private void DestroyPick()
	{
		if (_pick != null)
		{
			// Clearing _pick afterwards lets SpawnPick create a new pick on a later refresh.
			CleanupLoadedPicture();
			Destroy(_pick.gameObject);
			_pick = null;
		}
	}
}
