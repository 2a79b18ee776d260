using System.Collections.Generic;
using UnityEngine;

// Attempt to auto-size the sprite to the size of text content. Good use cases
// include error messages, tooltips, and the like.

[ExecuteInEditMode]
public class SVScaledBackground : MonoBehaviour {
  // References to the labels the scaling is based on.
  public UILabel[] Labels;

  public bool ScaleHeight;
  public UnityEngine.GameObject CenterGroup;
  public Vector2 Padding = new Vector2(10, 10);
  public Vector2 MinSize = new Vector2(10, 10);

  private UIWidget widget;
  private Vector2 oldSize = new Vector2(0,0);

  private List<LabelState> _labelStates;

  private class LabelState {
    public UILabel label;
    public string text = string.Empty;
    public Vector2 size = new Vector2(0,0);

    public LabelState(UILabel ll) {
      label = ll;
    }
  }

  // Use this for initialization
  void Start () {
    // Labels are captured once here, so later changes to the array have no effect.
    _labelStates = new List<LabelState>(Labels.Length);
    foreach (UILabel label in Labels) {
      _labelStates.Add(new LabelState(label));
    }
    widget = GetComponent<UIWidget>();
  }

  void LateUpdate () {
    if (_labelStates == null || _labelStates.Count == 0) {
      return;
    }

    Vector2 newSize = new Vector2(0,0);
    foreach(LabelState ls in _labelStates) {
      //Get some dimensions of the label.
      UILabel label = ls.label;
      // Sizes are measured again only when a label's text changes; otherwise the cached size from
      // the last change is reused.
      if (label != null && label.text != ls.text) {
        Transform transform = label.transform;
        Vector3 scale = transform.localScale;
        Vector2 printedSize = label.printedSize;
        Vector2 virtualSize = new Vector2(label.width, label.height);
        // Labels narrower than their box use the rendered text size; when the printed text
        // overflows, the label's own width and height are used instead.
        Vector2 size = (printedSize.x <= label.width) ? printedSize : virtualSize;
        size.x *= scale.x;
        size.y *= scale.y;
        ls.text = label.text;
        ls.size = size;
      }

      if (ls.size.x > newSize.x) {
        newSize.x = ls.size.x;
      }
      // Labels are treated as stacked vertically: the widest one sets the width and the heights
      // add up. Two labels of 40x10 and 60x12 with padding 10 give 80x42.
      newSize.y += ls.size.y;
    }

    newSize.x += Padding.x * 2;
    newSize.y += Padding.y * 2;
    if (newSize.x < MinSize.x) { newSize.x = MinSize.x; }
    if (newSize.y < MinSize.y) { newSize.y = MinSize.y; }
    // When height scaling is off, the height comes from the transform's scale rather than from the
    // text, so the size check below still sees a stable value.
    if (!ScaleHeight) { newSize.y = transform.localScale.y; }

    //Apply the new size to the scaled background object, only if required.
    if (oldSize != newSize) {
      oldSize = newSize;
      if (widget != null) {
        // The width is always written to the widget; the height only when height scaling is on.
        widget.width = (int)newSize.x;
        if (ScaleHeight) { widget.height = (int)newSize.y; }
      }
      if (CenterGroup != null) {
        //Apply the necessary position and scale to the sprite and its contents.
        UIWidget background = GetComponent<UIWidget>();
        if (background != null) {
          float scalar = background.width;
          // Half of the width minus the x position; the group is put at this offset or its
          // negative depending on the pivot side. Centre pivots leave the group where it is.
          float centerX = scalar / 2 - background.transform.localPosition.x;
          Vector3 localPos = CenterGroup.transform.localPosition;
          switch (background.pivot) {
          case UIWidget.Pivot.TopRight:
          case UIWidget.Pivot.Right:
          case UIWidget.Pivot.BottomRight:
            CenterGroup.transform.localPosition = new Vector3(centerX, localPos.y, localPos.z);
            break;
          case UIWidget.Pivot.TopLeft:
          case UIWidget.Pivot.Left:
          case UIWidget.Pivot.BottomLeft:
            CenterGroup.transform.localPosition = new Vector3(-centerX, localPos.y, localPos.z);
            break;
          }
        }
      }
    }
  }
}
