/// <summary>
/// A plantation of the magic box, named after its building.
/// </summary>
public class PlantElement : CollectionElement
{
}//EndOfclass
