using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// An offer of a reward pack built from its JSON: {"id", "type" (game, store, advanced or combined), "rewards": [...],
/// "locations": [SpecialOfferLocation names]}; the type's own fields follow.
/// </summary>
public abstract class SpecialOffer
{
	private readonly List<SpecialOfferLocation> _locations = new List<SpecialOfferLocation>();

	public string Id { get; set; }

	public RewardsList RewardsList { get; private set; }

	public static SpecialOffer CreateSpecialOfferByJSON(JSONNode json)
	{
		SpecialOffer offer;
		switch ((string)json["type"])
		{
			case "game":
				offer = new GameSpecialOffer();
				break;
			case "store":
				offer = new StoreSpecialOffer();
				break;
			case "advanced":
				offer = new AdvancedStoreSpecialOffer();
				break;
			case "combined":
				offer = new CombinedSpecialOffer();
				break;
			default:
				throw new ArgumentException("Unknown special offer type: " + (string)json["type"]);
		}
		offer.InitByJSON(json);
		return offer;
	}

	/// <summary>
	/// Missing rewards or locations read as none.
	/// </summary>
	protected virtual void InitByJSON(JSONNode json)
	{
		Id = json["id"];
		RewardsList = json["rewards"].AsArray != null ? new RewardsList(json["rewards"].AsArray) : new RewardsList(new List<BaseReward>());
		for (int i = 0; i < json["locations"].Count; i++)
		{
			_locations.Add((SpecialOfferLocation)Enum.Parse(typeof(SpecialOfferLocation), json["locations"][i], true));
		}
	}

	public abstract void Use();

	public virtual bool IsAvailableOnLocation(SpecialOfferLocation location)
	{
		return _locations.Contains(location);
	}

	public virtual string GetPercentText()
	{
		return string.Empty;
	}

	public virtual string GetLocalizedOldPriceText()
	{
		return string.Empty;
	}

	public virtual string GetLocalizedNewPriceText()
	{
		return string.Empty;
	}
}//EndOfclass
