/*
 * Shows one speech bubble at a time, following a target object. AttachSpeechBubble destroys any
 * earlier bubble before creating the next one, and LateUpdate places the bubble on its target each
 * frame.
 */
using UnityEngine;

public class SpeechBubble : MonoBehaviour
{
	public UILabel ContentLabel;
	public UISprite BG;

	private GameObject _target;
	private static SpeechBubble _instance;
	public Vector3 Offset = new Vector3(0, 0, -100);

	public string Content
	{
		set
		{
			ContentLabel.text = value;
		}
	}
	
	void LateUpdate()
	{
		if (_target != null)
		{
			// World position first, then the offset in local space, so the offset is applied once
			// per frame instead of adding up.
			transform.position = _target.transform.position;
			transform.localPosition += Offset;
		}
	}
	
	public static SpeechBubble AttachSpeechBubble(GameObject prefab, GameObject target, string content)
	{
		if (_instance != null)
		{
			Destroy(_instance.gameObject);
		}
		
		_instance = SVUIManager.Instance.CreateUIElement<SpeechBubble>(prefab);
		_instance._target = target;
		_instance.Content = content;
		_instance.Offset = new Vector3(0, 0, -100);
		
		return _instance;
	}
	
	public static void RemoveSpeechBubble()
	{
		if (_instance != null)
		{
			Destroy(_instance.gameObject);
		}
	}
}
