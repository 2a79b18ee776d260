/// <summary>
/// Supplies the legacy key string for blob data.
/// </summary>
public interface IUserBlobCallbackWithLegacyData
{
	string GetLegacyKey();
}
