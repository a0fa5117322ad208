using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

/// <summary>
/// The special offers and the player segments they target, from the offers JSON: {"segments": [...], "offers": [...]}.
/// The products of the offers sold for real money are put on sale in the store.
/// </summary>
public class SpecialOffersController
{
	private readonly Dictionary<string, OfferSegment> _segments = new Dictionary<string, OfferSegment>();

	public List<SpecialOffer> Offers { get; private set; } = new List<SpecialOffer>();

	/// <summary>
	/// Segments come first, as the offers link to them by id.
	/// </summary>
	public void InitByJSON(JSONNode json)
	{
		_segments.Clear();
		for (int i = 0; i < json["segments"].Count; i++)
		{
			var segment = new OfferSegment(json["segments"][i]);
			_segments[segment.Id] = segment;
		}
		Offers = new List<SpecialOffer>();
		for (int i = 0; i < json["offers"].Count; i++)
		{
			Offers.Add(SpecialOffer.CreateSpecialOfferByJSON(json["offers"][i]));
		}
		var products = Offers.OfType<StoreSpecialOffer>()
			.Concat(Offers.OfType<CombinedSpecialOffer>().SelectMany(x => x.miniPacks))
			.Select(x => x.ProductId).ToList();
		if (products.Count > 0)
		{
			IapController.Instance.Initialize(products);
		}
	}

	public OfferSegment GetSegmentById(string id)
	{
		OfferSegment segment;
		return id != null && _segments.TryGetValue(id, out segment) ? segment : null;
	}

	/// <summary>
	/// Opens the offer's popup; unless forced, only while the offer is available in the garden.
	/// </summary>
	public void ShowSpecialOffer(SpecialOffer offer, SourceParameters source, bool force)
	{
		if (!force && !offer.IsAvailableOnLocation(SpecialOfferLocation.Garden))
		{
			return;
		}
		UIMainController.Instance.GetWindow<UISpecialOfferPopup>("SpecialOfferPopup").Show(offer);
	}
}//EndOfclass
