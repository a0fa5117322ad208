/// <summary>
/// A view whose texts follow the game's language; OnLanguageSwitch runs when the language changes.
/// </summary>
public interface ILocalize
{
	void OnLanguageSwitch();
}//EndOfclass
