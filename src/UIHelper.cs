/*
 * Static helpers for NGUI-based UI: converting points between the main camera and the current UI
 * camera through viewport space, assigning and sizing atlas sprites, searching and pruning
 * GameObject hierarchies by name, suffix or regex, opening currency dialogs, spraying doober
 * rewards, tweening alpha and colour, and instantiating prefab visuals on a parent's layer.
 * Atlases, sprite data and doober spraying all come from the SVUIManager singleton. Child lookups
 * scan only direct children unless they recurse explicitly, and several helpers are extension
 * methods on GameObject.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

using Wellezo.Core.Util;

// =================================================================================================
// Helper methods for working with the UI.
public static class UIHelper
{
  /// <summary>
  /// Projects the world point through the main camera into viewport coordinates, then unprojects
  /// them with the UI camera, so a scene position maps to the UI point drawn over it; the viewport
  /// z carries the distance from the camera into the result.
  /// </summary>
  public static Vector3 WorldToUIPoint(Vector3 pt)
  {
    return UICamera.currentCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(pt));
  }

  /// <summary>
  /// Inverse of WorldToUIPoint: the same viewport round trip with the two cameras swapped.
  /// </summary>
  public static Vector3 UIToWorldPoint(Vector3 pt)
  {
    return Camera.main.ViewportToWorldPoint(UICamera.currentCamera.WorldToViewportPoint(pt));
  }

  /// <summary>
  /// Does nothing for a null sprite or empty name, and leaves the sprite unchanged when no atlas
  /// holds the name; otherwise the atlas is assigned before the sprite name.
  /// </summary>
  public static void SetIcon(string iconName, UISprite icon, bool makePixelPerfect = true)
  {
    if (icon == null || String.IsNullOrEmpty(iconName))
    {
      return;
    }

    UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(iconName);
    if (atlas != null)
    {
      icon.atlas = atlas;
      icon.spriteName = iconName;
      if (makePixelPerfect)
      {
        icon.MakePixelPerfect();
      }
    }
  }

  /// <summary>
  /// Fits the sprite inside a height-by-width box keeping its aspect ratio: the side that overflows
  /// relatively is pinned to the box and the other is scaled and floored. A sprite 200 high and 100
  /// wide in a 100 by 100 box has ratio 2 &gt; 1, so height becomes 100 and width floor(100 / 2) =
  /// 50.
  /// </summary>
  public static void ScaleToSize(UISprite icon, int height, int width)
  {
    float ratio = (float)height / width;
    float spriteRatio = (float)icon.height / icon.width;
    if (spriteRatio > ratio)
    {
      icon.height = height;
      icon.width = Mathf.FloorToInt(height / spriteRatio);
    }
    else if (spriteRatio < ratio)
    {
      icon.width = width;
      icon.height = Mathf.FloorToInt(width * spriteRatio);
    }
    else
    {
      icon.width = width;
      icon.height = height;
    }
  }

  /// <summary>
  /// Creates a new sprite under the anchor instead of filling an existing one, at a depth one above
  /// the manager's ClosestPanelDepth; returns null and creates nothing when no atlas has the name.
  /// </summary>
  public static UISprite SetIcon(string iconName, GameObject placementAnchor)
  {
    UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(iconName);
    if (atlas != null)
    {
      UISprite icon = NGUITools.AddSprite(placementAnchor, atlas, iconName, SVUIManager.Instance.ClosestPanelDepth + 1);
      icon.MakePixelPerfect();
      return icon;
    }

    return null;
  }
  
  /// <summary>
  /// Exchanges the names of the two sprite data entries the manager returns, so afterwards each
  /// name resolves to the other's sprite; if either name is missing nothing changes, and calling it
  /// twice restores the original names.
  /// </summary>
  public static void SwapSpriteNames(string spriteNameA, string spriteNameB)
  {
    UISpriteData spriteA = SVUIManager.Instance.GetSpriteWithName(spriteNameA);
    UISpriteData spriteB = SVUIManager.Instance.GetSpriteWithName(spriteNameB);

    if (spriteA != null && spriteB != null)
    {
      spriteA.name = spriteNameB;
      spriteB.name = spriteNameA;
    }
  }

  /// <summary>
  /// Shows or hides purely by alpha: widgets stay enabled, and any partial alpha is replaced by
  /// exactly 0 or 1. GetComponentsInChildren includes the root and skips inactive objects.
  /// </summary>
  public static void SetWidgetsVisible(GameObject root, bool visible)
  {
    UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>();
    foreach (UIWidget widget in widgets)
    {
      Color color = widget.color;
      color.a = visible ? 1f : 0f;
      widget.color = color;
    }
  }
  
  /// <summary>
  /// Only displays children that match one number, one indexed.
  /// </summary>
  public static void SetWidgetsActive(GameObject root, int childNum)
  {
    // Children are matched by name suffix, not by position: for childNum 2 each lookup "1", "2",
    // "3" activates only the child whose name ends in "2". Because matching uses EndsWith, a name
    // ending "12" also matches "2", and the first match wins; a childNum outside the range
    // deactivates every child found.
    for (int i = 1; i <= root.transform.childCount; ++i)
    {
      GameObject childGo = UIHelper.GetChildByNumber(root, i);
      if (childGo != null)
      {
        childGo.SetActive(i == childNum);
      }
    }
  }

  /// <summary>
  /// Walks from the object up to the scene root, prepending each name with a dot, so "Button" under
  /// "Panel" under "Root" yields "Root.Panel.Button".
  /// </summary>
  public static string FullyQualifiedName(this GameObject gameObject)
  {
    string result = null;
    Transform worker = gameObject.transform;

    while (worker != null)
    {
      if (result == null)
      {
        result = worker.gameObject.name;
      }
      else
      {
        result = worker.gameObject.name + "." + result;
      }

      worker = worker.parent;
    }

    return result;
  }

  /// <summary>
  /// Returns the first direct child, in transform order, whose name contains a case-insensitive
  /// match for the pattern anywhere, since the pattern is not anchored; null if none matches.
  /// </summary>
  public static GameObject GetChildByRegex(GameObject gameObject, string pattern)
  {
    foreach (Transform child in gameObject.transform)
    {
      if (Regex.Match(child.name, pattern, RegexOptions.IgnoreCase).Success)
      {
        return child.gameObject;
      }
    }
    return null;
  }

  /// <summary>
  /// Exact, case-sensitive match on direct children only; the first match wins, null if none.
  /// </summary>
  public static GameObject GetChildByName(GameObject gameObject, string name)
  {
    foreach (Transform child in gameObject.transform)
    {
      if (child.name == name)
      {
        return child.gameObject;
      }
    }
    return null;
  }

  /// <summary>
  /// The number is converted with the invariant culture, so 3 always searches for the suffix "3"
  /// whatever the locale.
  /// </summary>
  public static GameObject GetChildByNumber(this GameObject gameObject, int num)
  {
    return GetChildByEnding(gameObject, num.ToStringInvariant());
  }

  /// <summary>
  /// EndsWith here is the culture-sensitive overload, and an empty ending matches the first child.
  /// </summary>
  public static GameObject GetChildByEnding(GameObject gameObject, string ending)
  {
    foreach (Transform child in gameObject.transform)
    {
      if (child.name.EndsWith(ending))
      {
        return child.gameObject;
      }
    }
    return null;
  }

  /// <summary>
  /// Depth-first search: Transform.Find checks this level first and also accepts a path such as
  /// "a/b", then each child is searched recursively in order and the first hit is returned; a null
  /// object or no match gives null.
  /// </summary>
  public static GameObject FindInChildren(GameObject gameObject, string name)
  {
    if (gameObject != null)
    {
      Transform childTransform = gameObject.transform.Find(name);
      if (childTransform != null)
      {
        return childTransform.gameObject;
      }

      // The .Find function only looks at direct children, so this is to recursively search deeper children.
      foreach (Transform childTf in gameObject.transform)
      {
        GameObject childOut = FindInChildren(childTf.gameObject, name);
        if (childOut != null)
        {
          return childOut;
        }
      }
    }
    return null;
  }

  /// <summary>
  /// Each call adds another UIForwardEvents component, even if one is already present.
  /// </summary>
  public static UIForwardEvents ForwardEvents(GameObject gameObject, GameObject target)
  {
    var forwardEvents = gameObject.AddComponent<UIForwardEvents>();
    forwardEvents.target = target;
    return forwardEvents;
  }

  /// <summary>
  /// Both tokens are passed unresolved into the body template under the keys "itemName" and
  /// "currency", and the item key is the id plus "_name". The same callback is given for both
  /// callback arguments of Open.
  /// </summary>
  public static void ShowNotEnoughCrownsDialog(string itemId, Action okCallback=null)
  {
    ILocalizerToken currencyName = ZLoc.TK("App", "Crown");
    ILocalizerToken itemName = ZLoc.TK("Item", itemId + "_name", string.Empty, 1);

    string title = ZLoc.T("Dialogs", "NotEnoughCrownsTitle");
    string message = ZLoc.T2("Dialogs", "NotEnoughCrownsBody", "itemName", itemName, "currency", currencyName);

    SVGenericDialog.Open(title, message, ZLoc.T("App", "OK"), okCallback, okCallback);
  }

  /// <summary>
  /// Same title and body pattern with no substitutions and no callback.
  /// </summary>
  public static void ShowNotEnoughCoinsDialog()
  {
    string title = ZLoc.T("Dialogs", "NotEnoughCoinsTitle");
    string message = ZLoc.T("Dialogs", "NotEnoughCoinsBody");

    SVGenericDialog.Open(title, message, ZLoc.T("App", "OK"));
  }

  public static void DestroyPlaceholders(GameObject root)
  {
    // first recursively find all placeholders so we can find them all before destroying them (since children of placeholders are also called placeholder)
    var placeholders = new List<GameObject>();
    FindPlaceholders(root.transform, placeholders);

    // then destroy all the placeholders
    foreach (GameObject placeholder in placeholders)
    {
      // The root itself is destroyed too if it is named "placeholder".
      UnityEngine.Object.Destroy(placeholder);
    }
  }

  /// <summary>
  /// Pre-order walk collecting every node whose name is exactly "placeholder", case-sensitive,
  /// starting node included.
  /// </summary>
  private static void FindPlaceholders(Transform node, List<GameObject> placeholders)
  {
    if (node == null)
    {
      return;
    }

    if (node.name == "placeholder")
    {
      placeholders.Add(node.gameObject);
    }

    foreach (Transform n in node)
    {
      FindPlaceholders(n, placeholders);
    }
  }

  /// <summary>
  /// Returns an instance of the 3D visual only; the UI prefab is loaded just to read its
  /// HeroUIBehavior settings and is not instantiated. Both prefabs must load, or null is returned
  /// with nothing created.
  /// </summary>
  public static GameObject GetBaseVisualAsUI(IProtoVisual visualData)
  {
    // instantiate a base 3D visual and a 2D visual
    GameObject visualPrefab = SVAssetManager.Load<GameObject>(visualData.GetVisual());
    GameObject visualUIPrefab = SVAssetManager.Load<GameObject>(visualData.GetVisualUI());

    if (visualPrefab != null && visualUIPrefab != null)
    {
      GameObject visualInstance = UnityEngine.GameObject.Instantiate(visualPrefab) as GameObject;

      // start by assigning a clean layer
      visualInstance.layer = LayerMask.NameToLayer("3DUI");
      // Only the root and its direct children get the layer; deeper descendants keep theirs,
      // unlike with MoveToLayer.
      foreach (Transform child in visualInstance.transform)
      {
        child.gameObject.layer = LayerMask.NameToLayer("3DUI");
      }

      // add UI behavior if defined on UI prefab
      HeroUIBehavior uiBehavior = visualUIPrefab.GetComponent<HeroUIBehavior>();

      if (uiBehavior != null)
      {
        // add copy of UI behavior
        AnimationPlayer animationPlayer = visualInstance.GetComponent<AnimationPlayer>();
        // The behaviour is copied only when the instance has its own AnimationPlayer, which the
        // copy is then wired to.
        if (animationPlayer != null)
        {
          HeroUIBehavior newHeroUIBehavoir = visualInstance.AddComponent<HeroUIBehavior>();

          newHeroUIBehavoir.POIUIDragRotation = uiBehavior.POIUIDragRotation;
          newHeroUIBehavoir.POIUIAttachRotation = uiBehavior.POIUIAttachRotation;
          newHeroUIBehavoir.MinRangeSeconds = uiBehavior.MinRangeSeconds;
          newHeroUIBehavoir.MaxRangeSeconds = uiBehavior.MaxRangeSeconds;
          newHeroUIBehavoir._animationOverrides = uiBehavior._animationOverrides;
          newHeroUIBehavoir._animPlayer = animationPlayer;
        }
      }

      // disable all the skinning (needed because we turn off camera which allows skinning to update, so need to disable all skinning)
      SkinnedBakeInstance[] bakeInstances = visualInstance.GetComponentsInChildren<SkinnedBakeInstance>();
      if (bakeInstances != null)
      {
        foreach (SkinnedBakeInstance bake in bakeInstances)
        {
          // disabling the bake instances disables the skinning
          bake.enabled = false;
        }
      }

      return visualInstance;
    }

    return null;
  }

  /// <summary>
  /// Nulls the Dialog reference on the scrim's tap handlers and disables the close button, so
  /// tapping outside does nothing. A missing SVDialog or scrim returns early, before the close
  /// button is touched.
  /// </summary>
  public static void DisableTapOutside(GameObject dialog)
  {
    SVDialog svDialog = dialog.GetComponent<SVDialog>();

    if (svDialog == null)
    {
      return;
    }

    GameObject scrim = svDialog.dialogScrim;

    if (scrim == null)
    {
      return;
    }

    SVAnimateDialogOnTap animDialogOnTap = scrim.GetComponent<SVAnimateDialogOnTap>();
    if (animDialogOnTap != null)
    {
      animDialogOnTap.Dialog = null;
    }

    SVDismissDialogOnTap dismissDialogOnTap = scrim.GetComponent<SVDismissDialogOnTap>();
    if (dismissDialogOnTap != null)
    {
      dismissDialogOnTap.Dialog = null;
    }

    // GetComponentInChildren finds only the first active close button.
    SVButtonCloseDialog closeButton = dialog.GetComponentInChildren<SVButtonCloseDialog>();
    if (closeButton != null)
    {
      var btn = closeButton.gameObject.GetComponent<UIButton>();
      if (btn != null)
      {
        btn.isEnabled = false;
      }
    }
  }

  // this function needs to be called on the parent of the group of gameobjects being removed, as the layout changed event won't fire if done directly on a child g-o
  public static void RemoveTransform(Transform t)
  {
    // have to remove the parent BEFORE destroying the object, otherwise the g-o won't be removed from the hierarchy until the next frame,
    // which is a problem with grids when new items are added before updating this frame, because the grid includes the zombie items in its layout
    t.parent = null;
    NGUITools.Destroy(t.gameObject);
  }

  /// <summary>
  /// Always takes index 0, relying on RemoveTransform detaching each child at once so that
  /// childCount falls by one on each pass.
  /// </summary>
  public static void RemoveAllChildren(this GameObject go)
  {
    while (go.transform.childCount > 0)
    {
      var child = go.transform.GetChild(0);
      RemoveTransform(child);
    }
  }

  /// <summary>
  /// Temporarily activates the parent for the reposition, then restores the parent's own active
  /// flag; an inactive ancestor still leaves it inactive in the hierarchy.
  /// </summary>
  public static void ForceRepositionGrid(GameObject parent, UIGrid grid)
  {
    if (parent != null && grid != null)
    {
      bool enabled = parent.activeSelf;
      parent.SetActive(true);
      grid.Reposition();
      parent.SetActive(enabled);
    }
  }

  /// <summary>
  /// Offsets the spray point one unit toward negative z. For the soft currency the score value is
  /// the amount divided by 6 with integer division, so 20 gives 3; other items use the amount
  /// itself.
  /// </summary>
  public static void SimpleDooberReward(string item, int amount, UnityEngine.Vector3 initialDooberPosition, int index, float delay = 0f, bool allowMaxOverflow = false, bool disableGrant = false)
  {
    Vector3 targetPosition = initialDooberPosition + new Vector3(0f, 0f, -1f);
    int scoreValue = amount;

    if (item == (string)PelneVexDatabase.GetSetting("SoftCostCurrency"))
    {
      scoreValue /= 6;
    }

    SVUIManager.Instance.SprayUIDoobersForResource(item, amount, scoreValue, targetPosition, 0f, false, index, new UnityEngine.Color(), false, disableGrant, delay);
  }

  /// <summary>
  /// Soft currency is sprayed with a score of amount / 6 and bonus soft currency with the full
  /// amount; any other item gets a single doober object, configured here with the given pause, no
  /// map dispersal and black text, and doubleSize scales it by 1.5.
  /// </summary>
  public static void DooberReward(string item, int amount, UnityEngine.Vector3 initialDooberPosition, int index = 0, bool enableDooberSize = true, bool allowMaxOverflow = false, bool doubleSize = false, bool isTargetUI = false, bool showFlyOffText = false, bool disableGrant = false, float pauseTime = 0.5f, string description = null)
  {
    Vector3 targetPosition = initialDooberPosition + new Vector3(0f, 0f, -1f);

    if (item == (string)PelneVexDatabase.GetSetting("SoftCostCurrency"))
    {
      SVUIManager.Instance.SprayUIDoobersForResource(item, amount, amount / 6, targetPosition, 0f, false, index, new UnityEngine.Color(), false, disableGrant);
    }
    else if (item == (string)PelneVexDatabase.GetSetting("SoftCostCurrencyBonus"))
    {
      SVUIManager.Instance.SprayUIDoobersForResource(item, amount, amount, targetPosition, 0f, false, index, new UnityEngine.Color(), false, disableGrant);
    }
    else
    {
      GameObject dooberObject = SVUIManager.Instance.CreateDooberForResource(item, amount, targetPosition, 0f, index, false);

      if (dooberObject != null)
      {
        var doober = dooberObject.GetComponent<SVDoober>();

        if (doober != null)
        {
          doober.disableGrant = disableGrant;

          doober.transform.position = targetPosition;
          doober.PauseTime = pauseTime;
          doober.DisperseOnMap = false;
          doober.TextColor = new UnityEngine.Color(0, 0, 0);
          doober.EnableDooberSize = enableDooberSize;
          doober.AllowMaxOverflow = allowMaxOverflow;
          doober.DestinationIsHud = isTargetUI;
          doober.ShowFlyoffText = showFlyOffText;
          doober.description = description;

          if (doubleSize)
          {
            doober.transform.localScale = doober.transform.localScale * 1.5f;
          }
        }
      }
    }
  }

  /// <summary>
  /// An initialAlpha of -1 keeps each panel's current alpha as the tween start; any other value is
  /// applied first. Only UIPanels on active objects, the target included, are tweened, not
  /// individual widgets.
  /// </summary>
  public static void TweenAlphaRecursive(GameObject target, float duration, float alpha, float initialAlpha = -1f)
  {
    if (target != null)
    {
      UIPanel[] panels = target.GetComponentsInChildren<UIPanel>();

      foreach (UIPanel panel in panels)
      {
        if (initialAlpha != -1f)
        {
          panel.alpha = initialAlpha;
        }

        TweenAlpha.Begin(panel.gameObject, duration, alpha);
      }
    }
  }

  /// <summary>
  /// GetComponentsInChildren also returns the root, so the root gets a second TweenColor.Begin;
  /// every tween lasts 0.3 seconds.
  /// </summary>
  public static void ColorTweenHierarchy(GameObject go, Color color)
  {
    TweenColor.Begin(go, 0.3f, color);

    Transform[] transforms = go.GetComponentsInChildren<Transform>();
    foreach (Transform t in transforms)
    {
      TweenColor.Begin(t.gameObject, 0.3f, color);
    }
  }

  /// <summary>
  /// The prefab's local position, rotation and scale are copied after parenting, because assigning
  /// a parent keeps world values. A null parent leaves the instance unparented and on its own
  /// layer; otherwise the whole subtree moves to the parent's layer.
  /// </summary>
  public static GameObject AddChild(GameObject parent, GameObject prefab)
  {
    GameObject go = UnityEngine.GameObject.Instantiate(prefab) as GameObject;

    if (go != null && parent != null)
    {
      Transform t = go.transform;
      t.parent = parent.transform;
      t.localPosition = prefab.transform.localPosition;
      t.localRotation = prefab.transform.localRotation;
      t.localScale = prefab.transform.localScale;

      MoveToLayer(t, parent.layer);
      }

    return go;
  }

  /// <summary>
  /// Creates an empty object reset to identity under the parent; a new GameObject is never null, so
  /// only the parent check decides.
  /// </summary>
  public static GameObject AddChild(GameObject parent, string name)
  {
    GameObject go = new GameObject(name);

    if (go != null && parent != null)
    {
      Transform t = go.transform;
      t.parent = parent.transform;
      t.localPosition = Vector3.zero;
      t.localRotation = Quaternion.identity;
      t.localScale = Vector3.one;

      MoveToLayer(t, parent.layer);
      }

    return go;
  }

  /// <summary>
  /// Recurses over every descendant, active or inactive.
  /// </summary>
  public static void MoveToLayer(Transform root, int layer)
  {
    root.gameObject.layer = layer;
    foreach (Transform child in root)
    {
      MoveToLayer(child, layer);
    }
  }

  /// <summary>
  /// Looks up visual data by id and instantiates its UI prefab under the parent at the local
  /// origin, with the prefab's rotation and scale and the parent's layer. Returns null when the
  /// data, the parent or the prefab is missing.
  /// </summary>
  public static GameObject AttachVisual(this GameObject parent, string protoId, string defaultAnim = "ui_idle_01")
  {
    IProtoVisual data = PelneVexDatabase.GetDataByTypeAndId<IProtoVisual>(protoId);

    if (data != null && parent != null)
    {
      GameObject visualPrefab = SVAssetManager.Load<GameObject>(data.visualUI);

      if (visualPrefab != null)
      {
        GameObject newVisual = GameObject.Instantiate(visualPrefab) as GameObject;

        if (newVisual != null)
        {
          newVisual.transform.parent = parent.transform;
          newVisual.transform.localPosition = Vector3.zero;
          newVisual.transform.localRotation = visualPrefab.transform.localRotation;
          newVisual.transform.localScale = visualPrefab.transform.localScale;
          MoveToLayer(newVisual.transform, parent.layer);

          // cheat to allow listing prefabs use the idle that matches the visual before cloning
          AnimationPlayer animPlayer = newVisual.GetComponent<AnimationPlayer>();
          if (animPlayer != null)
          {
            // if the parent has an animation randomizer, let it drive, otherwise use this visual defaults
            AnimationRandomizer animRandomizer = parent.GetComponent<AnimationRandomizer>();
            if (animRandomizer != null)
            {
              animRandomizer.Setup(animPlayer);
            }
            else
            {
              HeroUIBehavior uiBehavior = newVisual.GetComponent<HeroUIBehavior>();
              if (uiBehavior != null)
              {
                uiBehavior.Setup(defaultAnim);
              }
            }
          }

          return newVisual;
        }
      }
    }

    return null;
  }

  /// <summary>
  /// Joins names recursively from the scene root down with slashes, e.g. "Root/Panel/Button"; a
  /// null transform gives an empty string.
  /// </summary>
  public static string GetHierarchyString(Transform t)
  {
    if (t == null)
    {
      return string.Empty;
    }

    if (t.parent == null)
    {
      return t.name;
    }

    return GetHierarchyString(t.parent) + "/" + t.name;
  }
}
