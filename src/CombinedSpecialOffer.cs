/*
 * Offer made of mini-packs built from the JSON "group" array, each given the id
 * "<offerId>_<index>", such as "summer_1". It is available only when the base checks pass, the IAP
 * controller is initialized, every mini-pack is initialized and at least one mini-pack is not sold
 * out.
 */
using System.Linq;

using SimpleJSON;

public class CombinedSpecialOffer : SpecialOffer
{
    public SpecialOfferMiniPack[] miniPacks;

    protected override void InitByJSON(JSONNode json)
    {
        base.InitByJSON(json);

        JSONArray jsonArray = json["group"].AsArray;
        miniPacks = new SpecialOfferMiniPack[jsonArray.Count];

        for (int i = 0; i < jsonArray.Count; i++)
        {
            JSONNode packJson = jsonArray[i];
            var miniPack = SpecialOfferMiniPack.CreateSpecialOfferByJSON(packJson, this);
            miniPacks[i] = miniPack;
            // Set after creation, so this index-based id replaces any id assigned during creation.
            miniPacks[i].Id = string.Format("{0}_{1}", Id, i);
        }
    }

    public override string GetPercentText()
    {
        return "!!!";
    }

    public override void Use()
    {
    }

    public override bool IsAvailableOnLocation(SpecialOfferLocation location)
    {
        if (!base.IsAvailableOnLocation(location))
            return false;

        if (!IapController.Instance.IsInitialized())
            return false;

        if (miniPacks.Any(x => !x.IsInitialized()))
            return false;

        return !miniPacks.All(x => x.IsSoldOut());
    }
}
