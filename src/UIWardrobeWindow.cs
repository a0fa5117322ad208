/// <summary>
/// Window of the characters' clothes.
/// </summary>
public class UIWardrobeWindow : UIBaseWindow
{
	/// <summary>
	/// Closing goes back to the main screen's HUD, which the window hid when it opened.
	/// </summary>
	public override void CloseWindow()
	{
		base.CloseWindow();
		UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").ShowHUD();
	}
}//EndOfclass
