using UnityEngine;

/// <summary>
/// Pans the camera and waits for the pan to end. Params: x, y, zoom (camera distance; 0 keeps
/// it), the name of an object to pan to (its position replaces x and y), and "1" for an instant
/// pan.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class PanCameraAction : PelneVexActionController
{
	public float x;
	public float y;
	public float zoom;
	public string gameObjectName;
	public bool isInstant;

	public PanCameraAction(PelneVexAction data) : base(data)
	{
		x = GetFloat(data.param1);
		y = GetFloat(data.param2);
		zoom = GetFloat(data.param3);
		gameObjectName = data.param4;
		isInstant = GetBool(data.param5);
	}

	public override void Start()
	{
		base.Start();
		Vector3 position = new Vector3(x, y, 0f);
		if (!string.IsNullOrEmpty(gameObjectName))
		{
			GameObject target = GameActionUtils.FindObjectByName(gameObjectName);
			if (target == null)
			{
				GameProtoActions.LogError("PanCameraAction could not find target game object: " + gameObjectName);
				_isComplete = true;
				return;
			}
			position = target.transform.position;
		}
		GameActionUtils.PanCameraUninterrupted(position, zoom, OnPanComplete, false, isInstant);
	}

	private void OnPanComplete()
	{
		_isComplete = true;
	}
}
