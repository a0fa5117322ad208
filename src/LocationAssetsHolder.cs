/// <summary>
/// The root of the garden scene's location objects, hidden while the match-3 game is on.
/// </summary>
public class LocationAssetsHolder : MonoSingleton<LocationAssetsHolder>
{
}//EndOfclass
