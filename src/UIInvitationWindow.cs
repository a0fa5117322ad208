/// <summary>
/// Window for inviting friends into the game.
/// </summary>
public class UIInvitationWindow : UIBaseWindow
{
}//EndOfclass
