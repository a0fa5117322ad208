/// <summary>
/// What a shop element sells.
/// </summary>
public enum ShopElementType
{
	Pet,
	PetSkin,
	CharacterSkin,
	Building,
	BuildingSkin
}
