/// <summary>
/// One look a building can be customized to.
/// </summary>
public class BuildingSkinOption : CollectionElement
{
	public string SkinId;

	/// <summary>
	/// Owned by the player (kept in the save).
	/// </summary>
	public bool Purchased
	{
		get { return !Locked; }
		set { Locked = !value; }
	}
}//EndOfclass
