/// <summary>
/// Crop growth stages, from Idle at 0 through two growing stages to Grown at 4.
/// </summary>
public enum GenericCropState
{
	Idle = 0,
	Seeded,
	Growing_01,
	Growing_02,
	Grown
}
