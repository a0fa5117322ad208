/// <summary>
/// Popup about lives, shown when the hearts are full.
/// </summary>
public class UILivesPopup : UIPopupWindow
{
}//EndOfclass
