/// <summary>
/// The boosters a player holds; Broom is the hammer.
/// </summary>
public enum BoosterType
{
	Bomb,
	Dynamite,
	Warhead,
	MixAndDouble,
	Broom,
	Swap,
	DoubleIcecream,
	TripleAndDouble,
	Deprecated,
	IcecreamBox,
	Lollipop
}
