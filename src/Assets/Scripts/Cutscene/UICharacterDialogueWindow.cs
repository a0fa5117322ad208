namespace Assets.Scripts.Cutscene
{
	/// <summary>
	/// Window of a cut scene: the characters' dialogue over the garden.
	/// </summary>
	public class UICharacterDialogueWindow : UIBaseWindow
	{
		public bool IsParentQuest { get; private set; }

		public void OpenCutScene(bool isParentQuest)
		{
			IsParentQuest = isParentQuest;
			OpenWindow();
		}
	}//EndOfclass
}//EndOfnamespace
