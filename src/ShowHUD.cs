/*
 * Shows the HUD named in param1 only when the action's expression evaluates true, with true as the
 * default passed to EvaluateOrDefault. It completes either way.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class ShowHUD : PelneVexActionController
{
	public string hud;
	public ProtoExpression expression;

	public ShowHUD(PelneVexAction data) : base(data) 
	{
		expression = data.expression;
		hud = data.param1;
	}

	public override void Start()
	{
		if(!expression.EvaluateOrDefault(true))
		{
			_isComplete = true;
			return;
		}

        GameProtoActions.ToggleHUD(true, hud);
		_isComplete = true;
	}
}
