/// <summary>
/// A view whose texts follow the game's language.
/// </summary>
public interface ILocalize
{
}//EndOfclass
