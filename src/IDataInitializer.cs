/// <summary>
/// Contract for initialising an object from a single data string.
/// </summary>
public interface IDataInitializer
{
	void initializeWithData(string data);
}
