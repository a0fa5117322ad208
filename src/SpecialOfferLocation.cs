/// <summary>
/// Where the game shows special offers.
/// </summary>
public enum SpecialOfferLocation
{
	Garden
}
