using SimpleJSON;

/// <summary>
/// A group of players that offers can target, from its JSON: {"id", "minLevel", "maxLevel", "depositors"}. A player is in
/// it while the match-3 level is within the bounds given and, when "depositors" is given ("true" or "false"), the player
/// has or has not paid.
/// </summary>
public class OfferSegment
{
	public string Id { get; private set; }

	private int _minLevel;
	private int _maxLevel;
	private string _depositors;

	public OfferSegment(JSONNode json)
	{
		Id = json["id"];
		_minLevel = json["minLevel"].AsInt;
		_maxLevel = json["maxLevel"] != null ? json["maxLevel"].AsInt : int.MaxValue;
		_depositors = json["depositors"];
	}

	public bool IsActive()
	{
		int level = GameController.Instance.GetMatch3Level();
		if (level < _minLevel || level > _maxLevel)
		{
			return false;
		}
		return _depositors == null || _depositors == (Assets.Scripts.Core.StorageController.Instance.IAPHistory.IsDepositor() ? "true" : "false");
	}
}//EndOfclass
