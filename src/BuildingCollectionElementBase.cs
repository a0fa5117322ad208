/// <summary>
/// A building lot of the shop's collection, as offered for purchase.
/// </summary>
public class BuildingCollectionElementBase
{
}//EndOfclass
