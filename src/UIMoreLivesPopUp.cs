/// <summary>
/// Popup offering more lives; it closes Accepted when the player got one.
/// </summary>
public class UIMoreLivesPopUp : UIPopupWindow
{
}//EndOfclass
