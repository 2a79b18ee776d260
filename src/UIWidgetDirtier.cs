using UnityEngine;

/// <summary>
/// This is a class used to fix a bug in a UIAtlas. 
/// The issue: If a UIWidget is not active UIPanel.Fill never generates geometry for it because UIPanel.Fill filters out disabled UIWidgets.
///            Then, when the UIWidget is enabled (changes alpha), it has no geometry in the UIPanel.
/// Currently, internal missions created are not active when the needed height for the ScrollView is determined.
///            When they become active, they have no geometry in the UIPanel and don't appear.
/// </summary>
public class UIWidgetDirtier : MonoBehaviour
{
  public UIWidget[] widgets;
  private float[] _lastWidgetAlphas;

  /// <summary>
  /// An empty inspector list falls back to every widget under this object, found once at start.
  /// </summary>
  private void Start()
  {
    if (widgets == null || widgets.Length == 0)
    {
      widgets = GetComponentsInChildren<UIWidget>();
    }

    _lastWidgetAlphas = new float[widgets.Length];

    for (int i = 0; i < widgets.Length; i++)
    {
      _lastWidgetAlphas[i] = widgets[i].alpha;
      widgets[i].Invalidate(true);
    }
  }

  private void Update()
  {
    for (int i = 0; i < widgets.Length; i++)
    {
      if (widgets[i] != null && _lastWidgetAlphas[i] != widgets[i].alpha)
      {
        // Only crossings to or from zero alpha rebuild geometry; other changes keep the old stored
        // alpha.
        if (_lastWidgetAlphas[i] == 0 || widgets[i].alpha == 0)
        {
          _lastWidgetAlphas[i] = widgets[i].alpha;
          widgets[i].Invalidate(true);
        }
      }
    }
  }
}
