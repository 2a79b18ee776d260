/*
 * Spawns floating text labels, optionally with a sprite, that scale and fade in, drift up by a
 * fixed height, then fade out and destroy themselves. SpawnText instantiates the prefab, places it
 * in front of the main UI camera, nudges it away from other live labels and hands it to DoTween;
 * SpawnSprite builds a companion sprite that runs the same tween. Live labels sit in a set that
 * the overlap check reads and each tween's end callback clears. A static Instance points to the
 * last constructed manager and is cleared when that manager is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class SVFlyOffTextManager : MonoBehaviour
{
    public GameObject FlyOffTextPrefab;
    public static SVFlyOffTextManager Instance;

    /// <summary>
    /// Assigns Instance as soon as the object is constructed, before Awake runs.
    /// </summary>
    public SVFlyOffTextManager()
    {
        if (GetType() == typeof(SVFlyOffTextManager))
            Instance = this;
    }

    /// <summary>
    /// Upward travel in local units, also added to other labels' bounds so a label's rising path
    /// counts as occupied.
    /// </summary>
    private float _height = 64f;
    /// <summary>
    /// Fractions of the total time: the fade-in ends at one third and the fade-out starts at three
    /// quarters.
    /// </summary>
    private float _fadeInPoint = 0.333f;
    private float _fadeOutPoint = 0.75f;
    /// <summary>
    /// Scale of the label being placed, captured by CalculatePosition and applied temporarily while
    /// measuring bounds.
    /// </summary>
    private Vector3 _localScale = Vector3.one;
    private HashSet<UILabel> _labels = new HashSet<UILabel>();

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public UILabel SpawnText(string text, Vector3 position, float time = 1.5f, float delay = 0f, Transform parent = null, Color? textColor = null, 
                             string spriteName = null, Vector3? spriteOffset = null, float scaleFactor = 1f, bool ignoreTextCollision = false)
    {
        // The null test on this catches a destroyed component through Unity's overloaded equality.
        if (this == null || FlyOffTextPrefab == null)
        {
            return null;
        }

        GameObject flyOffText = Instantiate(FlyOffTextPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        if (flyOffText == null)
        {
            return null;
        }

        Camera c = UICamera.FindCameraForLayer(flyOffText.layer).cachedCamera;

        if (c == null)
        {
            return null;
        }
        
        // Falls back to the UI manager's doober panel when no parent is given.
        flyOffText.transform.parent = parent ?? SVUIManager.Instance.DooberPanel.transform;
        NGUITools.MarkParentAsChanged(flyOffText.gameObject);
        // Keeps x and y but sets z one unit beyond the near clip distance from the main UI
        // camera's z.
        flyOffText.transform.position = new Vector3(position.x, position.y, UICamera.mainCamera.transform.position.z + (UICamera.mainCamera.nearClipPlane + 1f));
        flyOffText.transform.localScale = Vector3.one;

        UILabel label = flyOffText.GetComponentInChildren<UILabel>();
        if (label != null)
        {
            Vector3 targetScale = Vector3.one * scaleFactor;

            if (!ignoreTextCollision)
            {
                // Runs before the label is squashed below, so the overlap check measures it at its
                // prefab scale.
                CalculatePosition(label);
            }

            // Starts squashed and invisible; the tween grows it to targetScale and fades alpha to
            // 1.
            label.gameObject.transform.localScale = new Vector3(0.1f, 0.75f, 1f);
            label.depth = 103;
            label.alpha = 0f;
            label.text = text;
            if (textColor != null)
            {
                label.color = (Color)textColor;
            }

            // Added only after positioning, so the label is never tested against itself.
            _labels.Add(label);

            Vector3 destination = new Vector3(0f, _height, label.gameObject.transform.localPosition.z);

            // On finish, destroys the whole spawned object and drops the label from the set.
            DoTween(delay, label.gameObject, targetScale, destination, time, data =>
            {
                Destroy(flyOffText);
                if (_labels.Contains(label))
                {
                    _labels.Remove(label);
                }
            });
            
            if (!string.IsNullOrEmpty(spriteName))
            {
                SpawnSprite(spriteOffset, spriteName, parent, flyOffText, label, delay, targetScale, time);
            }
        }

        return label;
    }

    /// <summary>
    /// Measures the label's box in world space at the placed label's scale, then restores the real
    /// scale; with extra set, the upper corner is raised by _height divided by that scale.
    /// </summary>
    void GetWorldBounds(UILabel label, bool extra, out Vector3 ul, out Vector3 br)
    {
        Vector3 oldP = label.gameObject.transform.localPosition;
        Vector3 oldS = label.gameObject.transform.localScale;

        Vector3 b = new Vector3(label.width * 0.5f, label.height * 0.5f, 1f);

        label.gameObject.transform.localScale = _localScale;

        br = label.gameObject.transform.TransformPoint(oldP + b + new Vector3(0f, extra ? _height / _localScale.y : 0f, 0f));
        ul = label.gameObject.transform.TransformPoint(oldP - b);

        label.gameObject.transform.localScale = oldS;
    }

    /// <summary>
    /// Tests the label's box against each live label's extended box; on the first overlap it
    /// returns a point in the parent's space at the other box's centre x and lower edge, less half
    /// the label's scaled height.
    /// </summary>
    bool Collides(UILabel l, out Vector3 newPos)
    {
        Vector3 lulp, lbrp;

        GetWorldBounds(l, false, out lulp, out lbrp);
                
        foreach (UILabel l2 in _labels)
        {
            if (l2 == null)
            {
                continue;
            }            

            Vector3 luls2, brs2;

            GetWorldBounds(l2, true, out luls2, out brs2);

            // Boxes overlap unless one lies wholly beside or above the other; touching edges do
            // not count.
            if (!(lbrp.x <= luls2.x || lulp.x >= brs2.x) && !(lbrp.y <= luls2.y || lulp.y >= brs2.y))
            {
                Vector3 np = new Vector3((brs2.x + luls2.x) * 0.5f, luls2.y, brs2.z);
                Vector3 newP = l.gameObject.transform.parent.InverseTransformPoint(np);
                newP.y -= l.height * _localScale.y * 0.5f;
                newPos = newP;

                return true;
            }
        }

        newPos = Vector3.zero;
        return false;
    }

    void CalculatePosition(UILabel l)
    {
        _localScale = l.gameObject.transform.localScale;

        // Caps the loop: the parent moves at most 21 times even if overlaps remain.
        int maxAttempts = 20;
        int i = 0;
        Vector3 newPos;

        while (Collides(l, out newPos))
        {
            // Shifts the label's parent, and the next Collides call measures again from the new
            // place.
            l.gameObject.transform.parent.localPosition += newPos;

            if (++i > maxAttempts)
            {
                break;
            }
        }
    }
    
    /// <summary>
    /// Waits delay, then scales and fades in over time times _fadeInPoint, then moves to
    /// destination over the rest while a nested sequence waits and fades out; onTweenEnd fires when
    /// that fade-out ends. With time 1.5: 0.4995 in, then 1.0005 of movement, of which 0.6255
    /// waiting and 0.375 fading.
    /// </summary>
    public void DoTween(float delay, GameObject tweenObject, Vector3 targetScale, Vector3 destination, float time, ZTween.OnTweenEnd onTweenEnd)
    {
        ZTween.Sequence s = ZTween.CreateSequence();
        s.WaitFor(delay);
        ZTween.Group a = s.AddGroup();

        a.ScaleTo(tweenObject, targetScale, time * _fadeInPoint, ZTween.Ease.EaseOutBack);
        a.FadeTo(tweenObject, 1f, time * _fadeInPoint, ZTween.Ease.EaseInQuad);
        
        ZTween.Group b = s.AddGroup();
        b.LocalMoveTo(tweenObject, destination, time * (1f - _fadeInPoint), ZTween.Ease.Linear);

        ZTween.Sequence seq = b.AddSequence();
        ZTween.Group c = seq.AddGroup();
        c.WaitFor(time * (_fadeOutPoint - _fadeInPoint));
        ZTween.Group d = seq.AddGroup();
        d.FadeTo(tweenObject, 0f, time * (1f - _fadeOutPoint), ZTween.Ease.EaseInQuad, 0f, onTweenEnd);
    }

    public void SpawnSprite(Vector3? spriteOffset, string spriteName, Transform parent, 
                            GameObject flyOffText, UILabel label, float delay, Vector3 targetScale, float time)
    {
        // Returns without a sprite when no UI camera is current; the text still shows.
        Camera uiCamera = UICamera.currentCamera;
        if (uiCamera == null)
        {
            return;
        }

        // The outer object follows the text's position; the inner one carries the sprite and its
        // offset.
        GameObject flyOffSpriteFollow = new GameObject();
        GameObject flyOffSprite = new GameObject();
        flyOffSpriteFollow.layer = LayerMask.NameToLayer("UI");
        flyOffSprite.transform.parent = flyOffSpriteFollow.transform;
        flyOffSprite.transform.position = spriteOffset == null ? Vector3.zero : (Vector3)spriteOffset;

        // Falls back to the UI camera's transform, not the doober panel that SpawnText uses.
        flyOffSpriteFollow.transform.parent = parent ?? uiCamera.transform;
        flyOffSpriteFollow.transform.localScale = Vector3.one;
        flyOffSpriteFollow.transform.localPosition = flyOffText.transform.localPosition;

        UISprite sprite = flyOffSprite.AddComponent<UISprite>();
        if (sprite != null)
        {
            sprite.SetSprite(spriteName);

            // Keeps the sprite's own x, rises to _height, and takes z from the label.
            Vector3 destination = new Vector3(sprite.gameObject.transform.localPosition.x, _height, label.gameObject.transform.localPosition.z);

            DoTween(delay, sprite.gameObject, targetScale, destination, time, data =>
            {
                // Removes only the sprite objects; the text's own tween destroys the text.
                Destroy(flyOffSpriteFollow);
            });
        }
    }
}
