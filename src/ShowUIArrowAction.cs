using System;

/// <summary>
/// Points the bouncing arrow at an interface element. Params: element name, direction (Up, Down,
/// Left or Right; Down when absent), offset x, offset y.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class ShowUIArrowAction : PelneVexActionController
{
	public string elementName;
	public BouncyArrow.ArrowDirection direction = BouncyArrow.ArrowDirection.Down;
	public float xOffset;
	public float yOffset;

	public ShowUIArrowAction(PelneVexAction data) : base(data)
	{
		elementName = data.param1;
		if (!string.IsNullOrEmpty(data.param2))
		{
			direction = (BouncyArrow.ArrowDirection)Enum.Parse(typeof(BouncyArrow.ArrowDirection), data.param2, true);
		}
		xOffset = GetFloat(data.param3);
		yOffset = GetFloat(data.param4);
	}

	public override void Start()
	{
		base.Start();
		ShowUIArrow(elementName, direction, xOffset, yOffset);
		_isComplete = true;
	}

	public static void ShowUIArrow(string elementName, BouncyArrow.ArrowDirection direction, float xOffset = 0f, float yOffset = 0f)
	{
		BouncyArrow.AttachArrowToUI(elementName, direction, xOffset, yOffset, BouncyArrow.ArrowStyle.Tap);
	}
}
