/// <summary>
/// The player's resources kept in the save besides coins and stars.
/// </summary>
public enum GameResourceType
{
	Frendies
}
