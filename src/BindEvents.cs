/// <summary>
/// Values are distinct powers of two from 1 to 32, so they can be combined with bitwise OR and
/// tested with AND.
/// </summary>
public enum BindEvents
{
	Start = 1,
	Visible = 2,
	Update = 4,
	Click = 8,
	BackButtonClick = 16,
	Hold = 32
}
