using UnityEngine;

/// <summary>
/// A lot of the shop.
/// </summary>
public class ShopElement : CollectionElement
{
	public Sprite Sprite;

	/// <summary>
	/// A lot the player already owns is not given again.
	/// </summary>
	public bool CanReceiveAsReward()
	{
		return Locked;
	}
}//EndOfclass
