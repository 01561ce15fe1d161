/// <summary>
/// One released build: its version string and its running index in TrackedBundleVersion.
/// </summary>
public class TrackedBundleVersionInfo
{
	public readonly string version;
	public readonly int index;

	public TrackedBundleVersionInfo(string version, int index)
	{
		this.version = version;
		this.index = index;
	}

	public override string ToString()
	{
		return version;
	}
}
