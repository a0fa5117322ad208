/// <summary>
/// A plantation of the garden: a building object linked to its building like the others.
/// </summary>
public class Plantation : BuildingGameObject
{
}//EndOfclass
