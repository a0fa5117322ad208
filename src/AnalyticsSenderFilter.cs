/// <summary>
/// Which analytics services a custom event skips.
/// </summary>
public enum AnalyticsSenderFilter
{
	None,
	IgnoreBackOffice
}
