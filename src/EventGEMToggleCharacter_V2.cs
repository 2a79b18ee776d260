/*
 * Sets the character-active flag on the first open dialog whose children hold an
 * EventV2_GEM_MainViewModel, then completes whether or not such a dialog was found.
 */
using System.Collections.Generic;

[PreserveAttribute(AllMembers = true)]
public class EventGEMToggleCharacter_V2 : PelneVexActionController
{
	public bool turnOn;
	
	public EventGEMToggleCharacter_V2(PelneVexAction data) : base(data)
	{
		turnOn = GetBool(data.param1);
	}
	
	public override void Start()
	{
		IEnumerable< SVDialog > dialogs = SVUIManager.Instance.GetOpenDialogs();
		foreach(SVDialog dialog in dialogs)
		{
			EventV2_GEM_MainViewModel viewModel = dialog.GetComponentInChildren< EventV2_GEM_MainViewModel > ();
			
			if(viewModel == null)
			{
				continue;
			}
			
			viewModel.CharacterActive = turnOn;
			break;
		}
		_isComplete = true;
	}
}
