/// <summary>
/// A pet of the magic box; unlocking it gives the pet its character and its default skin.
/// </summary>
public class AnimalCollectionElement : CollectionElement
{
	public string DefaultSkinId;
}//EndOfclass
