namespace Assets.Scripts.Characters
{
	/// <summary>
	/// A pet skin of the collection, as offered for choosing or purchase.
	/// </summary>
	public class AnimalSkinCollectionElement : CollectionElement
	{
	}//EndOfclass
}//EndOfnamespace
