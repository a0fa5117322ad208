/*
 * Store offer that is available only while at least one linked offer segment is active. Segment
 * ids come from the JSON "segments" array and are resolved through the special-offers controller
 * when the offer is initialized, and ids that resolve to null are dropped.
 */
using System.Collections.Generic;
using System.Linq;

using SimpleJSON;

public class AdvancedStoreSpecialOffer : StoreSpecialOffer
{
    private List<OfferSegment> _segments = new List<OfferSegment>();

    protected override void InitByJSON(JSONNode json)
    {
        base.InitByJSON(json);
        LinkSegments(json["segments"]);
    }

    public override bool IsAvailableOnLocation(SpecialOfferLocation location)
    {
        if (!base.IsAvailableOnLocation(location))
            return false;

        // With no resolved segments, Any returns false, so the offer is then never available.
        return _segments.Any(x => x.IsActive());
    }

    private void LinkSegments(JSONNode json)
    {
        int count = json.Count;
        if (count > 0)
        {
            for (int i = 0; i < json.Count; i++)
            {
                var key = (string)json[i];
                OfferSegment offerSegment = GameController.Instance.SpecialOffers.GetSegmentById(key);
                if (offerSegment != null)
                {
                    _segments.Add(offerSegment);
                }
            }
        }
    }
}
