/*
 * Tweens the shader colors _ColorA1 to _ColorA3 on a private copy of a renderer's material in
 * response to animation events. Start clones the shared material and records its original colors.
 * ColorEvent picks a target color set, and StartTween records the current colors as the starting
 * point. UpdateTween then runs once per frame, counting transitionTimer down to zero. A positive
 * timer marks a running tween, so a new event during one only retargets it instead of starting a
 * second coroutine. OnDestroy releases the clone.
 */
using System;
using UnityEngine;
using System.Collections;

public class VfxChamelionColorEvent : MonoBehaviour
{
    public Renderer targetRenderer;
    public float transitionDuration = 0f;
    private float transitionTimer = 0f;

    public Color colorA1 = Color.white;
    public Color colorA2 = Color.white;
    public Color colorA3 = Color.white;

    public string stateProperty;

    [Serializable]
    public struct StateColorPair
    {
        public string state;
        public Color color1;
        public Color color2;
        public Color color3;
    }

    public StateColorPair[] propColors;

    private Material _mat;
    private int _propColorA1;
    private int _propColorA2;
    private int _propColorA3;
    private Color _startColorA1;
    private Color _startColorA2;
    private Color _startColorA3;
    private Color _fromColorA1;
    private Color _fromColorA2;
    private Color _fromColorA3;
    private Color _toColorA1;
    private Color _toColorA2;
    private Color _toColorA3;

    void Start()
    {
        if (targetRenderer != null)
        {
            Material origMat = targetRenderer.sharedMaterial;
            _mat = (Material)Instantiate(origMat);
            targetRenderer.sharedMaterial = _mat;

            for (int i = 0; i < targetRenderer.sharedMaterials.Length; i++)
            {
                if (targetRenderer.sharedMaterials[i] == origMat)
                {
                    targetRenderer.sharedMaterials[i] = _mat;
                }
            }

            if (_mat != null)
            {
	            // Property IDs must be resolved before the original colors are read with them.
	            _propColorA1 = Shader.PropertyToID("_ColorA1");
	            _propColorA2 = Shader.PropertyToID("_ColorA2");
	            _propColorA3 = Shader.PropertyToID("_ColorA3");

                _startColorA1 = _mat.GetColor(_propColorA1);
                _startColorA2 = _mat.GetColor(_propColorA2);
                _startColorA3 = _mat.GetColor(_propColorA3);
            }

        }
    }

    void OnEnable()
    {
        // Disabling the object stops the tween coroutine; resume an unfinished tween here.
        if (_mat != null && transitionTimer > 0f)
        {
            StopAllCoroutines();
            StartCoroutine(UpdateTween());
        }
    }

    void OnDestroy()
    {
        if (_mat != null)
        {
            Destroy(_mat);
        }
    }

    public void ColorEvent(AnimationEvent e)
    {
        if (_mat == null)
        {
            return;
        }

        // intParameter 0 returns to the material's original colors and 1 goes to the inspector
        // colors. 2 uses the color set for the current value of a parent view model's property;
        // other values do nothing.
        if (e.intParameter == 0)
        {
            StartTween(_startColorA1, _startColorA2, _startColorA3);
        }
        else if (e.intParameter == 1)
        {
            StartTween(colorA1, colorA2, colorA3);
        }
        else if (e.intParameter == 2)
        {
            //we do "state name" logic
            var vbe = GetComponentInParent<ViewModelBase>();

            if (vbe == null)
            {
                return;
            }

            var propInfo = ViewModelCacheManager.Instance.GetPropertyInfo(vbe, stateProperty);

            if (propInfo == null)
            {
                return;
            }

            var stateValue = DelegateSupport.FastInvoke(propInfo, vbe);

            if (stateValue == null)
            {
                return;
            }

            var state = stateValue.ToString();

            // The first entry whose state equals the property value's string wins; with no match
            // the colors stay as they are.
            foreach (StateColorPair scp in propColors)
            {
                if (scp.state.Equals(state))
                {
                    StartTween(scp.color1, scp.color2, scp.color3);
                    break;
                }
            }
        }
    }

    void StartTween( Color c1, Color c2, Color c3 )
    {
        _fromColorA1 = _mat.GetColor(_propColorA1);
        _fromColorA2 = _mat.GetColor(_propColorA2);
        _fromColorA3 = _mat.GetColor(_propColorA3);

        _toColorA1 = c1;
        _toColorA2 = c2;
        _toColorA3 = c3;

        // Capture this before resetting the timer, because a timer at or below zero means no
        // coroutine is running.
        bool startCoroutine = transitionTimer <= 0f;
        transitionTimer = transitionDuration;

        if (startCoroutine)
        {
            StartCoroutine(UpdateTween());
        }
    }

    IEnumerator UpdateTween()
    {
        while (true)
        {
            //iTween isn't playing nice with non-alpha animations
            yield return null;

            transitionTimer -= UnityEngine.Time.deltaTime;

            // t runs from 1 down to 0, and Lerp gives the start colors at 1 and the target at 0.
            // With duration 0.5, after 0.25 seconds t is 0.5, halfway. With duration 0, the first
            // step jumps straight to the target.
            float t = Mathf.Clamp(transitionTimer / transitionDuration, 0f, 1f);

            _mat.SetColor(_propColorA1, Color.Lerp(_toColorA1, _fromColorA1, t));
            _mat.SetColor(_propColorA2, Color.Lerp(_toColorA2, _fromColorA2, t));
            _mat.SetColor(_propColorA3, Color.Lerp(_toColorA3, _fromColorA3, t));

            // Ending leaves transitionTimer at or below zero, so the next StartTween launches a
            // fresh coroutine.
            if (t <= 0f)
            {
                break;
            }
        }
    }
}
