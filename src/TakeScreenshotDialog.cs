/*
 * Runs the screenshot mode dialog. While it is open the HUD is hidden and ScreenshotState is
 * pushed, and OnDestroy restores both. A click reads the sharePanelEnabled setting and, when it is
 * on, captures the screen with logos and the selected frame, then opens the share dialog and
 * closes this one.
 */
using UnityEngine;
using System.Collections.Generic;

public class TakeScreenshotDialog : ViewModelBase
{
  private static TakeScreenshotDialog instance = null;

  [SerializeField] protected GameObject _shareContainer;

  public List<string> frames = new List<string>();
  private UITexture frame;
  private bool _sharePanelEnabled = false;
  private Material _mat;

  private int _currentFrameIndex;

  void Awake()
  {
    instance = this;
    // Guarantees at least one entry, so frames[_currentFrameIndex] with the default index 0 is
    // valid.
    if (frames.Count == 0)
    {
      frames.Add(string.Empty);
    }
  }
  void Start()
  {
    SVUIManager.Instance.CurrentHud.gameObject.SetActive(false);

    if (!IsInitialized)
    {
      Initialize();
    }
    SVGameStateManager.Instance.PushGameState(ScreenshotState.Instance);
  }

  public void OnClick()
  {
    // Re-read on every click. A missing setting or expression leaves the previous value, which
    // starts false.
    ProtoSetting settingSharePanelEnabled = PelneVexDatabase.GetSetting("sharePanelEnabled");
    if (settingSharePanelEnabled != null && settingSharePanelEnabled.expressionValue != null)
    {
      _sharePanelEnabled = settingSharePanelEnabled.expressionValue.EvaluateOrDefault(false);
    }

    if (_sharePanelEnabled)
    {
      SharePanelScreenCapture capture = SharePanelScreenCapture.Instance;
      if (capture != null)
      {
        capture.CaptureScreen(
          delegate (Texture2D texture)
          {
            var screenshotDialog = SVUIManager.Instance.OpenCustomDialog<ScreenShotShareViewModel>();
            if (screenshotDialog != null)
            {
              screenshotDialog.Initialize(this);
            }
            // Runs only after the capture finishes, so this dialog stays open until then.
            SVUIManager.Instance.CloseDialog(gameObject, false);
          },
          true, frames[_currentFrameIndex]
        );
      }
    }

    if (_shareContainer != null)
    {
      // The share container is shown or hidden to match the setting even when no capture is
      // started.
      _shareContainer.SetActive(_sharePanelEnabled);
    }
  }

  void OnDestroy()
  {
    base.OnDestroy();
    SVUIManager.Instance.CurrentHud.gameObject.SetActive(true);
    SVGameStateManager.Instance.PopGameState(ScreenshotState.Instance);
  }
}
