/// <summary>
/// The installed build's version, shown in the settings and checked against the server's
/// MinPlayableVersion at the splash.
/// </summary>
public class BundleInfo
{
	public static readonly BundleInfo Instance = new BundleInfo();

	public readonly string Version = "1.0.0";
}
