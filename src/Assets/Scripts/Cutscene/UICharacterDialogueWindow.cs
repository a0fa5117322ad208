namespace Assets.Scripts.Cutscene
{
	/// <summary>
	/// Window of a cut scene: the characters' dialogue over the garden.
	/// </summary>
	public class UICharacterDialogueWindow : UIBaseWindow
	{
		public void OpenCutScene(bool isParentQuest)
		{
			OpenWindow();
		}

		/// <summary>
		/// The dialogue is over: the main screen gets its icons, passers and HUD back.
		/// </summary>
		public override void CloseWindow()
		{
			base.CloseWindow();
			var gameUI = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
			gameUI.HideCutScene();
			gameUI.ShowHUD();
		}
	}//EndOfclass
}//EndOfnamespace
