/// <summary>
/// Hands out the shared services that code outside the package manager reads; the remote settings
/// are the runtime settings the game service sends (SVZRuntime).
/// </summary>
public class PackageProvider
{
	private static PackageProvider _instance;

	private readonly RuntimeSettings _remoteSettings = new RuntimeSettings();

	public static PackageProvider Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PackageProvider();
			}
			return _instance;
		}
	}

	public RuntimeSettings RemoteSettings
	{
		get { return _remoteSettings; }
	}
}
