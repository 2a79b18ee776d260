/*
 * Captures the main camera into a downscaled texture, optionally frames it with a white border and
 * configured logos, and hands the result to a callback. CaptureScreen refuses overlapping captures
 * through _busyCapturingScreen and starts snapshotCoroutine. The coroutine renders after the frame
 * ends, reads the pixels back, builds the bordered copy and calls WriteLogoOnTopOfTexture for each
 * logo path set in the database. The finished texture stays available through ScreenshotTexture
 * after the callback runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SharePanelScreenCapture : MonoBehaviour 
{
  public enum LogoAlignment
  {
    BOTTOMLEFT,
    BOTTOMRIGHT,
    TOPCENTER,
    NONE
  }

  /// <summary>
  /// Longest side of the capture, in pixels; smaller screens are not enlarged.
  /// </summary>
  private const int _maxResolution = 1024;

  private bool _busyCapturingScreen;

  /// <summary>
  /// Assigned in the constructor only for this exact class.
  /// </summary>
  public static SharePanelScreenCapture Instance;

  private const float kMoveZ = 1000f;
  public Vector3 focusPosition = new Vector3(26, -350, 556);

  private bool _includeLogo = true;
  public Texture2D _screenshotTexture;
  /// <summary>
  /// Total pixels added to each dimension, split evenly between the two sides.
  /// </summary>
  private const int borderSize = 128;

  private const string SCREENSHOT_LEFT_LOGO_PATH_SETTING = "ScreenshotLeftLogoName";
  private const string SCREENSHOT_RIGHT_LOGO_PATH_SETTING = "ScreenshotRightLogoName";
  private const string SCREENSHOT_TOP_CENTER_LOGO_PATH_SETTING = "ScreenshotTopCenterLogoName";

  public Texture2D ScreenshotTexture
  {
    get
    {
      return _screenshotTexture;
    }
  }

  public SharePanelScreenCapture()
  {
    if (GetType() == typeof(SharePanelScreenCapture))
    {
      SharePanelScreenCapture.Instance = this;
    }
  }

  void Awake()
  {
    _busyCapturingScreen = false;
  }

  public void CaptureScreen(System.Action<Texture2D> onComplete, bool includeLogo = true, string framepath = "")
  {
     // A call made while a capture is running is dropped, and its callback is never invoked.
     if (_busyCapturingScreen)
    {
      return;
    }

    _includeLogo = includeLogo;
    _busyCapturingScreen = true;
    StartCoroutine(snapshotCoroutine (onComplete, framepath));
  }

  private IEnumerator snapshotCoroutine (System.Action<Texture2D> onComplete, string framepath = "")
  {
    // Waiting for the end of the frame lets the scene finish rendering before the camera is
    // rendered again into rt.
    yield return new WaitForEndOfFrame();
    
    float xf = Screen.width;
    float yf = Screen.height;
    
    // The divisor is at least 1. A 2048x1536 screen gives 2, so the capture is 1024x768, while an
    // 800x600 screen gives 1 and stays 800x600.
    float multiplier = (float)Mathf.Max (_maxResolution, Mathf.Max (xf, yf)) / (float)_maxResolution;
    
    int x = (int)(xf / multiplier);
    int y = (int)(yf / multiplier);
    
    RenderTexture rt = new RenderTexture (x, y, 16);
    
    Texture2D tex = new Texture2D (x, y, TextureFormat.RGB24, false);
    tex.filterMode = FilterMode.Point;
    tex.anisoLevel = 1;
    Camera mainCam = Camera.main;
    // The camera's own target is saved and put back right after Render, so its normal rendering is
    // unaffected.
    RenderTexture temp = mainCam.targetTexture;
    mainCam.targetTexture = rt;
    mainCam.Render ();
    mainCam.targetTexture = temp;
    
    // ReadPixels reads from the active render texture, so rt must be active here. It is cleared
    // and rt destroyed once the pixels are copied.
    RenderTexture.active = rt;    

    tex.ReadPixels (new Rect(0, 0, x, y), 0, 0);
    tex.Apply();
    RenderTexture.active = null;
    Destroy (rt);
    
    yield return new WaitForEndOfFrame();
    
    if (_includeLogo == true)
    {
      try
      {
        string leftLogoPath = (string)PelneVexDatabase.GetSetting(SCREENSHOT_LEFT_LOGO_PATH_SETTING);
        string rightLogoPath = (string)PelneVexDatabase.GetSetting(SCREENSHOT_RIGHT_LOGO_PATH_SETTING);
        string topCenterPath = (string)PelneVexDatabase.GetSetting(SCREENSHOT_TOP_CENTER_LOGO_PATH_SETTING);

        // A 1024x768 capture gives a 1152x896 bordered texture, with 64 white pixels around the
        // picture.
        _screenshotTexture = new Texture2D(tex.width + borderSize, tex.height + borderSize, TextureFormat.ARGB32, false);
        //Copy tex onto the bordered texture, leaving a white border of half borderSize on each side
        for(int i = 0; i < _screenshotTexture.height; i++)
        {
          for(int j = 0; j < _screenshotTexture.width; j++)
          {
            if(i <= borderSize/2 || i > tex.height+borderSize/2 || j <= borderSize/2 || j > tex.width+borderSize/2)
            {
              _screenshotTexture.SetPixel(j, i, new Color(1.0f, 1.0f, 1.0f, 1.0f));
            }
            else
            {
              // Inner pixels read from the capture shifted back by half the border plus one.
              _screenshotTexture.SetPixel(j, i, tex.GetPixel(j-borderSize/2-1, i-borderSize/2-1));
            }
          }
        }
        _screenshotTexture.Apply();

        if (string.IsNullOrEmpty(leftLogoPath) == false)
        {
          WriteLogoOnTopOfTexture(_screenshotTexture, string.Empty, leftLogoPath, LogoAlignment.BOTTOMLEFT);
        }

        if (string.IsNullOrEmpty(rightLogoPath) == false)
        {
          // Only the right logo is scaled to the texture height.
          WriteLogoOnTopOfTexture(_screenshotTexture, string.Empty, rightLogoPath, LogoAlignment.BOTTOMRIGHT, true);
        }

        if (string.IsNullOrEmpty(topCenterPath) == false)
        {
          WriteLogoOnTopOfTexture(_screenshotTexture, string.Empty, topCenterPath, LogoAlignment.TOPCENTER);
        }
      }
      catch (System.Exception e)
      {
        // A failure while adding logos is logged, and the coroutine still clears the busy flag and
        // calls back.
        SVDebugLog.SplunkLog("Exception adding logo to screenshot: " + e.Message);
      }
    }
    else
    {
      _screenshotTexture = tex;
    }

    // Cleared before the callback, so the callback can start another capture.
    _busyCapturingScreen = false;

    if (onComplete != null)
    {
      // Without a logo the callback gets the plain captured texture.
      onComplete.Invoke(_screenshotTexture);
    }
  }

  public void WriteLogoOnTopOfTexture(Texture2D texture, string framepath = "", string texturePath = "", LogoAlignment alignment = LogoAlignment.NONE, bool scaleLogo = false)
  {
    Texture2D logoTexture = SVAssetManager.Load<Texture2D>(texturePath);

    if (logoTexture == null) return;

    // A logo larger than the target in either dimension is skipped entirely.
    if (texture.width < logoTexture.width || texture.height < logoTexture.height) 
    {
      return;
    }
    int logoWidth = logoTexture.width;
    int logoHeight = logoTexture.height;
    if (scaleLogo)
    {
      const int TargetSize = 768;
      // Scales against a 768-pixel-high reference. On an 896-pixel-high texture the ratio is about
      // 1.167, so a 200x100 logo becomes 233x117.
      float ratio = ((float)texture.height) / TargetSize;
      logoWidth = Mathf.RoundToInt(logoTexture.width * ratio);
      logoHeight = Mathf.RoundToInt(logoTexture.height * ratio);
      TextureScale.Bilinear(logoTexture, logoWidth, logoHeight);
    }
    int logoX = 0;
    int logoY = 0;
    if (alignment == LogoAlignment.TOPCENTER)
    {
      logoX = texture.width / 2 - logoWidth / 2;
      logoY = texture.height - logoHeight;
    }
    else
    {
      // Bottom logos sit 20 pixels in from the bottom and their side edge. NONE takes the
      // right-side placement, and TOPCENTER touches the top edge.
      logoX = alignment == LogoAlignment.BOTTOMLEFT ? 20 : texture.width - logoWidth - 20;
      logoY = 20;
    }
    Color[] textureData = logoTexture.GetPixels();
    // Both arrays are row-major blocks of logoWidth by logoHeight, so index i is the same pixel in
    // each.
    Color[] screenshotData = texture.GetPixels(logoX, logoY, logoWidth, logoHeight ); 
    int totalNumberOfPixels = logoWidth * logoHeight;

    for (int i = 0; i < totalNumberOfPixels; i++) 
    {
      Color screenColor = screenshotData[i];
      Color logoColor = textureData[i];

      // Blends over the screenshot by the logo's alpha. Alpha 0.25 of a black logo over a white
      // pixel gives 0.75 in each channel, and the result is always opaque.
      float newAlpha = logoColor.a;
      float sum = 1 - newAlpha;
      float newR = screenColor.r * sum + logoColor.r * newAlpha;
      float newG = screenColor.g * sum + logoColor.g * newAlpha;
      float newB = screenColor.b * sum + logoColor.b * newAlpha;

      textureData[i] = new Color(newR, newG, newB, 1.0f);   
    }
  
    texture.SetPixels(logoX, logoY, logoWidth, logoHeight, textureData);
    texture.Apply();
  }
}
