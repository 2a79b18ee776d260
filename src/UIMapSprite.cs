using System;
using UnityEngine;
using Wellezo.Core.Util;

/// <summary>
/// Attaches a 2D map prefab to act as a texture-map UIWidget
/// </summary>
public class UIMapSprite : MonoBehaviour
{
  public GameObject mapObject;

  void Awake()
  {
    if (mapObject != null)
    {
      // Scale and rotation are saved first so they can be put back after reparenting to this
      // transform.
      GameObject map2d = UnityEngine.Object.Instantiate(mapObject) as GameObject;

      Vector3 scale = map2d.transform.localScale;
      Quaternion rotation = map2d.transform.localRotation;

      // attach and align to the relative transform
      map2d.transform.parent = this.transform;
      map2d.transform.localScale = scale;
      map2d.transform.localRotation = rotation;
      map2d.transform.localPosition = Vector3.zero;

      // 2d map sprites are purely cosmetic
      SVComponentUtil.DisableAllComponents(map2d);

      Renderer mapRenderer = map2d.GetComponent<Renderer>();

      if (mapRenderer != null)
      {
        // now bring it alive
        mapRenderer.enabled = true;
      }

      // it must be on the same layer as the entire widget
      Transform[] transforms = map2d.GetComponentsInChildren<Transform>(true);
      foreach (Transform t in transforms)
      {
        // The inactive children are included so later-enabled parts also render on the widget's
        // layer.
        t.gameObject.layer = this.gameObject.layer;
      }
    }

    // no longer needed
    GameObject.Destroy(this);
  }
}
