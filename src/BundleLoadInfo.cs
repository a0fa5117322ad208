/// <summary>
/// One asset bundle of the locations: its name, its kind and the index of the location it belongs to.
/// </summary>
public class BundleLoadInfo
{
	public enum BundleType
	{
		Common,
		Location
	}

	public string bundleName;

	public BundleType bundleType;

	public int locationIndex;
}//EndOfclass
