/// <summary>
/// How an asset bundle was loaded, for the bundle loading report.
/// </summary>
public enum BundleLoadType
{
}
