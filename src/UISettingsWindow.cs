/// <summary>
/// The game's settings window.
/// </summary>
public class UISettingsWindow : UIBaseWindow
{
}//EndOfclass
