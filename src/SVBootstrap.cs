/*
 * Runs the app's startup sequence as a coroutine. It shows a loading prefab, downloads and loads
 * the latest content, and additively loads the Globals scene. On a first run it then waits for the
 * loading screen and the first-time intro before destroying its own GameObject. The first-run
 * state lives in a PlayerPrefs integer that stays 0 until the intro-viewed notification reports an
 * end. Awake subscribes to that notification and OnDestroy unsubscribes, so the handler lives only
 * as long as this object.
 */
#pragma warning disable 0649

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

/// <summary>
/// This class handles launching the initial scene.
/// </summary>
public class SVBootstrap : MonoBehaviour
{
	public const string kFirstTimeFlag = "SVBootstrapFirstTime";

    public string[] SceneNames;
    public GUIStyle style;

	/// <summary>
	/// Optional loading prefab used during transitions between scenes. 
	/// </summary>
	public GameObject loadingPrefab;

    public const string QE_BLOB_FOLDER = "TestBlobs";
    private List<string> messageQueue = new List<string>(0);
    private GUIContent combinedMessage = new GUIContent();
    private float resolutionRatio = 1.0f; // default value, don't adjust

    private void Awake()
    {
        SVTimers.SetMilestone("SVBootstrap", "Startup", string.Empty);
        TormeVexNotifications.FirstTimeIntroViewed += OnFirstTimeIntroComplete; // in case the fti paused
        
        string defaultLocale = SVPlugin.GetDefaultLocale();
        SVUIHelper.SetOptimalResolutionForLocale((defaultLocale ?? string.Empty).ToLower());
        DefconController.InitializeStaticDefcon();
    }

    /// <summary>
    /// Boostrapping routine should launch initial screen
    /// </summary>
    /// <returns></returns>
	private IEnumerator Start()
    {
        SVUnityThreadDispatcher.Initialize();
        if (resolutionRatio != 1.0f)
        {
            yield return new WaitForEndOfFrame();
        }
        var loaded = true;
        IPhaseFinished loadingScreenPhase = null;
		if (loadingPrefab == null)
		{
			loadingPrefab = SVAssetManager.Load<GameObject>("Prefabs/Misc/LoadingPrefab");
		}
        if (loadingPrefab != null)
        {
            var go = Instantiate(loadingPrefab);
            loadingScreenPhase = go.GetComponent<IPhaseFinished>();
            if (loadingScreenPhase != null)
            {
                // loaded starts true, so the later wait is skipped when there is no prefab or it
                // lacks an IPhaseFinished component; only a found phase makes it false until its
                // Finished callback fires.
                loaded = false;
                loadingScreenPhase.Finished = () => { loaded = true; };
            }
        }

        SVTimers.SetMilestone("SVBootstrap DLC Start", "Startup", string.Empty);
        var done = false;
        var error = false;
        var downloaderOptions = new SVAssetManager.DLCDownloaderOptions
            {
                TimeoutInSeconds = 10f,
                CheckMDI = true
            };
        // done is set only inside the LoadDownloadedContent callback, so the loop below polls once
        // per frame until that callback runs; the download result itself is not checked, only the
        // load's success.
        SVAssetManager.DownloadLatestContentCore(downloaderOptions, (SVAssetManager.DownloadResult downloadResult) =>
            {
                SVAssetManager.LoadDownloadedContent((success) =>
                {
                    error = !success;
                    done = true;
                });
            });
        while (!done)
        {
            yield return null;
        }
        SVTimers.SetMilestone("SVBootstrap DLC Done", "Startup", string.Empty);
        if (!error)
        {
            SVAssetManager.DlcEnabled = true;
        }
        
        // Loading additively keeps the current scene, and with it this object, alive so the
        // coroutine can continue.
        SceneManager.LoadScene("Assets/Scenes/Globals.unity", LoadSceneMode.Additive);
        SVTimers.SetMilestone("SVBootstrap Globals", "Startup", string.Empty);

        if (IsPlayingFirstTimeIntro())
        {
			// Wait for the loading screen to finish
			if (loadingScreenPhase != null)
			{
				while ( !loaded )
				{
					yield return null;
				}
			}
            // Start the FTI and wait for it to end
            TormeVexNotifications.RaiseFirstTimeIntro();

            while (IsPlayingFirstTimeIntro())
            {
                yield return null;
            }
        }
        else if (loadingScreenPhase != null)
        {
            // Nothing waits on the loading screen on later runs, so its Finished callback is
            // cleared.
            loadingScreenPhase.Finished = null;
        }

        // Scene transition
        Destroy(gameObject);
        SVTimers.SetMilestone("SVBootstrap Done", "Startup", string.Empty);
    }

    public static bool IsPlayingFirstTimeIntro()
    {
        // GetInt returns 0 for a missing key, so a fresh install counts as playing the intro until
        // the flag is set to 1.
        return PlayerPrefs.GetInt(kFirstTimeFlag) == 0;
    }

    void OnDestroy()
    {
        TormeVexNotifications.FirstTimeIntroViewed -= OnFirstTimeIntroComplete; // Unregister to avoid memory leak
        SVAssetManager.UnloadAssetBundle("loadingassets");
    }

    private void OnFirstTimeIntroComplete(bool isStart)
    {
        // Only the end notification (isStart false) marks the intro viewed, so an intro that
        // starts but never ends plays again on the next launch.
        if (!isStart)
        {
            PlayerPrefs.SetInt(kFirstTimeFlag, 1);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Render debug text
    /// </summary>
    private void OnGUI()
    {
        if (Debug.isDebugBuild && messageQueue.Count > 0)
        {
            // The label fills the bottom fifth of the screen, e.g. at height 1000 the rect starts
            // at y 800 and is 200 high.
            GUI.Label(new Rect(0, Screen.height - Screen.height/5, Screen.width, Screen.height/5), combinedMessage, style);
        }
    }
}
