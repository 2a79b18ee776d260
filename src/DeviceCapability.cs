/// <summary>
/// Device capability levels; INVALID is -1, so NO_ACTION is 0 and the default.
/// </summary>
public enum DeviceCapability
{
	INVALID = -1,
	NO_ACTION,
	LOWER_FPS,
	MEDIUM_RESOLUTION,
	LOW_QUALITY_SHADERS,
	LOWER_RESOLUTION
}
