/// <summary>
/// Internal drive states, valued 0 to 5; Away is the default.
/// </summary>
internal enum DriveState
{
	Away,
	Arrived,
	DriveInFull,
	DriveOutFull,
	DriveInEmpty,
	DriveOutEmptyDriveInFull
}
