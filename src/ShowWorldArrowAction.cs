using UnityEngine;

/// <summary>
/// Points the bouncing arrow down at an object of the world. Params: object name, world x, world
/// y, screen offset x, screen offset y, style ("tapxl" for the large arrow).
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class ShowWorldArrowAction : PelneVexActionController
{
	public string gameObjectName;
	public float x;
	public float y;
	public float uiOffsetX;
	public float uiOffsetY;
	public string style;

	public ShowWorldArrowAction(PelneVexAction data) : base(data)
	{
		gameObjectName = data.param1;
		x = GetFloat(data.param2);
		y = GetFloat(data.param3);
		uiOffsetX = GetFloat(data.param4);
		uiOffsetY = GetFloat(data.param5);
		style = data.param6;
	}

	public override void Start()
	{
		base.Start();
		if (!showArrow(gameObjectName, x, y, uiOffsetX, uiOffsetY, style))
		{
			GameProtoActions.LogError("ShowWorldArrowAction could not find target game object: " + gameObjectName);
		}
		_isComplete = true;
	}

	/// <summary>
	/// Returns false when no object has the name. A world position of (0, 0) points at the object
	/// itself.
	/// </summary>
	public static bool showArrow(string gameObjectName, float x, float y, float uiOffsetX, float uiOffsetY, string style)
	{
		GameObject target = GameActionUtils.FindObjectByName(gameObjectName);
		if (target == null)
		{
			return false;
		}
		BouncyArrow.ArrowStyle arrowStyle = style == "tapxl" ? BouncyArrow.ArrowStyle.TapXL : BouncyArrow.ArrowStyle.Tap;
		if (x == 0f && y == 0f)
		{
			BouncyArrow.AttachArrow(target, BouncyArrow.ArrowDirection.Down, uiOffsetX, uiOffsetY, arrowStyle);
		}
		else
		{
			BouncyArrow.AttachArrowToWorld(target, new Vector3(x, y, target.transform.position.z), BouncyArrow.ArrowDirection.Down, uiOffsetX, uiOffsetY, arrowStyle);
		}
		return true;
	}
}
