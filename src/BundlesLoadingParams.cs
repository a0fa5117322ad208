/// <summary>
/// A plain data record for one bundle load: its name, load type, and integer start and end times.
/// </summary>
public class BundlesLoadingParams
{
	public string bundleName;

	public BundleLoadType loadType;

	public int startTime;

	public int endTime;

	public BundlesLoadingParams()
	{
	}
}
