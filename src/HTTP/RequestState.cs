/*
 * Three request states; with implicit values, Waiting is 0, Reading 1 and Done 2.
 */
namespace HTTP
{
	public enum RequestState
	{
		Waiting,
		Reading,
		Done
	}
}
