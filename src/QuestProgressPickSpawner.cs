/*
 * Spawns a quest-progress guitar pick when the object is tapped, and fades it out when obstacle
 * interaction mode ends. Only one pick is tracked at a time, and a new tap removes the old one
 * before spawning.
 */
using UnityEngine;

public class QuestProgressPickSpawner : SVTouchBehavior
{
	public GameObject _pickPrefab;
	public Transform _pickAnchor;
	public float _yOffset;
	public string _questId;

	private SVGuitarPickQuestProgress _pick = null;

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if ( gesture is SVTapEvent )
		{
			if ( null != _pick )
			{
				_pick.Remove();
				_pick = null;
			}

			if ( null != _pickPrefab )
			{
				// The pick is placed on _pickAnchor if set, else on this object's own transform; a
				// result of another pick type leaves _pick null.
				_pick = SVGuitarPickManager.Instance.SpawnPick(0, 0, _pickAnchor != null ? _pickAnchor : transform, _yOffset, null, _pickPrefab) as SVGuitarPickQuestProgress;
				if ( null != _pick )
				{
					_pick.Setup(_questId);
				}
			}
		}

		return false;
	}

	public void Update()
	{

	}
	public void Start()
	{
		// The handler is on a static event, so OnDestroy must remove it or the event keeps calling
		// this destroyed object.
		ObstacleDragController.OnEndInteractionMode += OnInteractionOver;
	}
	private void OnDestroy()
	{
		ObstacleDragController.OnEndInteractionMode -= OnInteractionOver;
	}

	void OnInteractionOver()
	{
		if (null != _pick)
		{
			_pick.StartFadeOut();
			_pick = null;
		}
	}
}
