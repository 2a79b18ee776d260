using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An obstacle or debris on the farm that the player clears with tools. Each clear runs one
/// ObstacleStage (a child made from stagePrefab): a tap opens the clearing window (obstacles that
/// use clearing parts) or the stage's tool, and the tool dropped on the obstacle clears the stage,
/// which pays out its loot. After maxUse clears the obstacle is completed and removed; between
/// clears it cools down for coolDownTime seconds. Progress is saved in the user blob.
/// </summary>
[RequireComponent(typeof(SVDataScript))]
public class RemovableObstacle : SVTouchBehavior, IToolInteractDelegate, IUserBlobCallbacks2
{
	public ObstacleStage stagePrefab;

	private ObstacleStage _currentStage;
	private ProtoObstacles _protoData;
	private int _numUses = 0;
	private long _cooldownEndTime = 0;
	private bool _completed = false;

	public bool Completed
	{
		get { return _completed; }
	}

	public bool IsInCooldown
	{
		get { return !_completed && _cooldownEndTime > 0 && SVTime.SecondsUntil(_cooldownEndTime) > 0; }
	}

	public int getNumUsesRemaining
	{
		get { return ProtoData == null ? 0 : Mathf.Max(0, ProtoData.maxUse - _numUses); }
	}

	private ProtoObstacles ProtoData
	{
		get
		{
			if (_protoData == null)
			{
				SVDataScript dataScript = GetComponent<SVDataScript>();
				_protoData = PelneVexDatabase.GetDataByTypeAndId<ProtoObstacles>(dataScript.ProtoInstanceName);
			}
			return _protoData;
		}
	}

	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void Start()
	{
		UpdateStage();
	}

	/// <summary>
	/// Once the cooldown has run out, the next stage comes.
	/// </summary>
	private void Update()
	{
		if (_currentStage == null && !_completed && !IsInCooldown)
		{
			UpdateStage();
		}
	}

	/// <summary>
	/// Makes the stage of the next clear, unless one is running, the obstacle is completed or
	/// cooling down.
	/// </summary>
	private void UpdateStage()
	{
		if (_currentStage != null || _completed || IsInCooldown || stagePrefab == null)
		{
			return;
		}
		ObstacleStage stage = Instantiate(stagePrefab) as ObstacleStage;
		stage.transform.parent = transform;
		stage.transform.localPosition = Vector3.zero;
		SVDataScript dataScript = GetComponent<SVDataScript>();
		SVDataScript stageDataScript = stage.GetComponent<SVDataScript>();
		if (stageDataScript != null && dataScript != null)
		{
			stageDataScript.ProtoInstanceName = dataScript.ProtoInstanceName;
		}
		stage.Setup(this);
		_currentStage = stage;
		stage.ActivateStage(OnStageComplete);
	}

	/// <summary>
	/// One clear is done (its loot is out): the last use completes the obstacle, any other starts
	/// the cooldown.
	/// </summary>
	private void OnStageComplete()
	{
		_currentStage = null;
		_numUses++;
		if (ProtoData == null || _numUses >= ProtoData.maxUse)
		{
			ForceCompleted();
			return;
		}
		_cooldownEndTime = SVTime.CurrentUnix() + ProtoData.coolDownTime;
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Completes the obstacle at once and removes it from the farm.
	/// </summary>
	public void ForceCompleted()
	{
		_completed = true;
		if (_currentStage != null)
		{
			Destroy(_currentStage.gameObject);
			_currentStage = null;
		}
		SVGameManager.RequestSaveUserBlob();
		Destroy(gameObject);
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (!(gesture is SVTapEvent) || _currentStage == null || ProtoData == null)
		{
			return false;
		}
		if (ProtoData.useClearingPart && ObstacleDragController.Instance != null)
		{
			return ObstacleDragController.Instance.EnterInteractionMode(gameObject, ProtoData);
		}
		return _currentStage.OnTap(gesture as SVTapEvent);
	}

	/// <summary>
	/// A tool dropped on the obstacle clears the running stage.
	/// </summary>
	public bool OnInteract(string tool)
	{
		if (_currentStage == null)
		{
			return false;
		}
		return _currentStage.OnClear(tool);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary d = new BlobSaveDictionary();
		d.Add("numUses", _numUses);
		d.Add("cooldownEnd", _cooldownEndTime);
		d.Add("completed", _completed);
		return d;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		_numUses = dict.GetOrDefault("numUses", _numUses);
		_cooldownEndTime = dict.GetOrDefault("cooldownEnd", _cooldownEndTime);
		_completed = dict.GetOrDefault("completed", _completed);
		if (_completed)
		{
			Destroy(gameObject);
		}
	}
}
