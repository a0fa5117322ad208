/// <summary>
/// Where a purchase or reward came from, for analytics.
/// </summary>
public struct SourceParameters
{
	public string sourceId;
	public string sourceTypeId;
}
