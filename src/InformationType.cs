/// <summary>
/// The kind of information a UIInformationData asset holds (only stored, never compared).
/// </summary>
public enum InformationType
{
}
