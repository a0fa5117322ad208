/// <summary>
/// The kinds of reward; the names are the type strings of the server's JSON.
/// </summary>
public enum RewardType
{
	Coins,
	BoosterBroom,
	BoosterDoubleIcecream,
	BoosterMixAndDouble,
	BoosterTripleAndDouble,
	BoosterSwap,
	BoosterIcecreamBox,
	BoosterDeprecated,
	LivesRefill,
	OneLiveRefill,
	RandomCoins,
	InfiniteLives,
	Keys,
	Frendies,
	Animal,
	Dress,
	PetSkin,
	BuildingProgress,
	BuildingCustomization,
	RouletteSpin,
	RouletteItem,
	ShopItem
}
