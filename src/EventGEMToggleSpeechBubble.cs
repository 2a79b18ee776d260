/// <summary>
/// Reads a toggle flag and a localization key from its parameters and completes as soon as it
/// starts.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class EventGEMToggleSpeechBubble : PelneVexActionController
{
	public bool turnOn;
	public string locKey;
	
	public EventGEMToggleSpeechBubble(PelneVexAction data) : base(data)
	{
		turnOn = GetBool(data.param1);
		locKey = data.param2;
	}
	
	public override void Start()
	{
		_isComplete = true;
	}
}
