/*
 * Shows a slider that follows a target object and fills over a given time, then runs a callback
 * and destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(SVUIFollowTarget))]
[RequireComponent(typeof(UISlider))]
public class SVProgressBar : MonoBehaviour
{
	
	public static void Create(GameObject followGO, float time, System.Action callback)
	{
		var progressBar = SVUIManager.Instance.CreateUIElement<SVProgressBar>(SVAssetManager.Load<GameObject>("UIPrefabs/ProgressBar"));
		if (progressBar != null)
			progressBar.Setup(followGO, time, callback);
	}

    private UISlider _slider;
    private float _totalTime;
    private float _invTotalTime;
    private float _currentTime;
    private System.Action _callback;

    void Awake()
    {
        _slider = GetComponent<UISlider>();
    }

    void Update()
    {
        if (_currentTime < _totalTime)
        {
            _currentTime += Time.deltaTime;
            // Multiplies by the stored reciprocal: with time 2, after 1 second the value is 0.5.
            _slider.value = _currentTime * _invTotalTime;
        }
        else
        {
            // Callback must be non-null; with time 0 it runs on the first Update.
            _callback();
            Destroy(this.gameObject);
        }
    }

    void Setup(GameObject followGO, float time, System.Action callback)
    {
        _totalTime = time;
        _invTotalTime = 1f / time;
        _currentTime = 0f;
        // Relies on Awake having already set _slider.
        _slider.value = 0f;
        _callback = callback;
        GetComponent<SVUIFollowTarget>().Target = followGO.transform;
    }
}
