/*
 * Shows a captured screenshot in a UI texture and shares it. Initialize takes the texture from
 * SharePanelScreenCapture and fits it into uiTexture; HandleShare starts a coroutine that writes
 * the image as a PNG, then hands the file path, localized share texts and a registered completion
 * callback to SharePanel. _isBusySharing blocks a second share while one is running, and the
 * callback records a stat only when the share reports completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using Legacy.Wellezo.Dravalin;

public class ScreenShotShareViewModel : ViewModelBase
{
    public Texture2D _screenshot;

    private string _screenshotPath = string.Empty;

    // Flag that we are trying to share
    private bool _isBusySharing;

    private const string SCREENSHOT_SAVE_FILENAME_SETTING = "ScreenshotSaveFileName";

    public UITexture uiTexture;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        _screenshot = SharePanelScreenCapture.Instance.ScreenshotTexture;

        if (_screenshot != null)
        {
            Display();
        }
    }

    void Display()
    {
        Shader shader = Shader.Find("Unlit/Transparent Colored ETCAlpha");

        // Compares the widget height with half the screenshot height, where _screenshot.height / 2
        // is integer division. For a widget 200 wide and 300 high and a screenshot 1200 high: 300
        // / 600 = 0.5, so the width becomes 100.
        float imageSizeHeightToUITextureHeightRatio = (float)uiTexture.height / (float)(_screenshot.height / 2);

        float uiTextureWidth = imageSizeHeightToUITextureHeightRatio * uiTexture.width;

        uiTexture.width = (int)uiTextureWidth;

        uiTexture.material = new Material(shader);
        uiTexture.material.mainTexture = _screenshot;
        uiTexture.mainTexture = uiTexture.material.mainTexture;
    }

    public void HandleShare()
    {
        if(_isBusySharing)
        {
            return;
        }

        if (_screenshot != null)
        {
            StartCoroutine(DoShare());
        }
    }
    
    /// <summary>
    /// _isBusySharing is cleared as soon as the request is handed to SharePanel, not when the
    /// completion callback runs.
    /// </summary>
    private IEnumerator DoShare()
    {
        // Flag that we are sharing.
        _isBusySharing = true;
        
        // The save runs synchronously, then one frame passes before the path is checked.
        yield return StartCoroutine(TrySaveScreenshotToFile());
        
        // _screenshotPath is set only by a successful save and is never cleared, so it holds the
        // last file written.
        if (!string.IsNullOrEmpty(_screenshotPath))
        {
            string farmName = SocialManager.Instance.FarmName;
            string genericDesc = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "SharePanel_Generic_ShareText");
            string twitterDesc = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "SharePanel_Twitter_ShareText");
            
            string callbackKey = WellezoCallbackHelper.AddCallbackObjectToCallbackDictionary(new BFCallback(OnShareCompleteCallback));
            
            SharePanel.ShareImageAndTextAndLink(_screenshotPath, genericDesc, twitterDesc, callbackKey);
        }
        
        // Flag that we are done sharing.
        _isBusySharing = false;
    }

    IEnumerator TrySaveScreenshotToFile()
    {
        SaveScreenshotToFile();

        yield return null;
    }

    public void SaveScreenshotToFile()
    {   
        string path = SharePanel.GetShareImagePath();
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        // Add .nomedia to folder to disable sync in user gallery.
        try
        {
            // Android-only, this is where we'll share from.
            string noMediaPath = Path.Combine(path, ".nomedia");
            if (!File.Exists(noMediaPath))
            {
                File.WriteAllText(noMediaPath, string.Empty);
            }
        }
        catch (Exception)
        {
            // Could have issues making this file on some devices or Windows editor
        }

        try
        {
            string fileName = PelneVexDatabase.GetSetting(SCREENSHOT_SAVE_FILENAME_SETTING).stringValue;
            if (!string.IsNullOrEmpty(fileName))
            {
                // The PNG goes under persistentDataPath, not the share folder prepared above; a
                // setting of "shot" gives persistentDataPath/shot.png, and an empty setting writes
                // nothing.
                path = Path.Combine(Application.persistentDataPath, fileName + ".png");

                byte[] bytes = _screenshot.EncodeToPNG();
                System.IO.File.WriteAllBytes(path, bytes);

                _screenshotPath = path;
            }
        }
        catch (Exception error)
        {
            SVDebugLog.SplunkLog("Encountered exception while saving screenshot to file: " + error.Message, string.Empty, string.Empty);
        }
    }

    private void OnShareCompleteCallback(Dictionary<string, object> data, string errorMessage)
    {
        bool successful = false;
        string shareVia = string.Empty;
            
        if (data != null)
        {
            // Success needs data to hold "completed" as true; errorMessage is not read, and null
            // data records nothing.
            successful = data.GetOrDefault("completed", false);
            shareVia = data.GetOrDefault("activityType", string.Empty);

            if (successful)
            {
                StatManager.Instance.TrackCount("game_actions", "social_sharing", "screenshot", "share", "click", shareVia);
            }
        }
    }
}
