using SimpleJSON;

/// <summary>
/// One pack of a combined offer, sold on its own.
/// </summary>
public class SpecialOfferMiniPack : StoreSpecialOffer
{
	public static SpecialOfferMiniPack CreateSpecialOfferByJSON(JSONNode json, CombinedSpecialOffer parent)
	{
		var pack = new SpecialOfferMiniPack();
		pack.InitByJSON(json);
		return pack;
	}
}//EndOfclass
