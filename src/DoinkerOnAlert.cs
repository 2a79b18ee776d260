/*
 * Shows a bouncy arrow on this object when an alert for a visible quest matches its key, either by
 * ID or by category. ShowAlert sets the flag. Update attaches the arrow on the next unfrozen frame
 * and counts time, and HideAlert runs once the duration passes or the UI freezes.
 */
using UnityEngine;

public class DoinkerOnAlert : MonoBehaviour
{
	public enum AlertType
	{
		ID,
		Category
	}

	/// <summary>
	/// A value of -1 means no override. 0 suppresses the next arrow but is still consumed. Any
	/// other value becomes the next alert's duration, after which it resets to -1.
	/// </summary>
	public static float NextDurationSeconds = -1f;

	public BouncyArrow.ArrowDirection arrowDirection;

	private float _originalDuration;

	private float _elapsed;

	private bool _isArrowAttached;

	private bool _isArrowShowing;

	public AlertType type;

	public float duration = 2f;

	[SerializeField]
	private string _key;

	private bool _uiFrozen;

	public bool IsArrowShowing => _isArrowShowing;

	public string Key
	{
		get
		{
			return _key;
		}
		set
		{
			_key = value;
		}
	}

	private void Start()
	{
		TormeVexNotifications.UIFrozen += UIFrozenCallback;
		TormeVexNotifications.AlertAdd += OnAlertAdd;
		_originalDuration = duration;
	}

	private void OnDestroy()
	{
		TormeVexNotifications.UIFrozen -= UIFrozenCallback;
		TormeVexNotifications.AlertAdd -= OnAlertAdd;
	}

	private void UIFrozenCallback(bool frozen)
	{
		_uiFrozen = frozen;
		if (frozen)
		{
			HideAlert();
		}
	}

	private void Update()
	{
		if (_isArrowShowing && !_uiFrozen)
		{
			if (!_isArrowAttached)
			{
				BouncyArrow.AttachArrow(base.gameObject, arrowDirection);
				BouncyArrow.PlayParticles(base.gameObject);
				_isArrowAttached = true;
			}
			_elapsed += Time.deltaTime;
		}
		// _elapsed grows only while the arrow shows, and HideAlert resets it to 0. With the
		// default of 2, the arrow hides on the first frame after two unfrozen seconds.
		if (_elapsed > duration)
		{
			HideAlert();
		}
	}

	private void OnAlertAdd(string id, string category)
	{
		if ((type == AlertType.ID && id == _key) || (type == AlertType.Category && category == _key))
		{
			// The id is looked up as a quest even for a category match. An unknown id shows
			// nothing.
			ProtoQuest quest = PelneVexDatabase.GetDataByTypeAndId<ProtoQuest>(id);
			if (quest != null && quest.visible && quest.showInUI.EvaluateOrDefault(true))
			{
				ShowAlert();
			}
		}
	}

	public void ShowAlert()
	{
		if (base.gameObject.activeSelf && base.gameObject.activeInHierarchy && !FTUEManager.IsFTUEActive())
		{
			if (NextDurationSeconds != 0f)
			{
				_isArrowShowing = true;
				_isArrowAttached = false;
			}
			// Each alert restores the duration captured in Start before applying any one-shot
			// override.
			duration = _originalDuration;
			if (NextDurationSeconds != -1f)
			{
				duration = NextDurationSeconds;
				NextDurationSeconds = -1f;
			}
		}
	}

	public void HideAlert()
	{
		_elapsed = 0f;
		_isArrowShowing = false;
		if (!FTUEManager.IsFTUEActive())
		{
			BouncyArrow.DetachArrow(base.gameObject);
		}
	}
}
