using UnityEngine;

/// <summary>
/// The journal: quests, photos, friends and shop, one tab at a time.
/// </summary>
public class UIQuestJournalWindow : UIBaseWindow
{
	[SerializeField]
	private GameObject _questsTab;

	[SerializeField]
	private GameObject[] _otherTabs = new GameObject[0];

	/// <summary>
	/// Shows the quests tab in place of the others, or hides it.
	/// </summary>
	public void OpenQuestsTab(bool show)
	{
		foreach (var tab in _otherTabs)
			tab.SetActive(!show);
		_questsTab.SetActive(show);
	}

	/// <summary>
	/// Closing goes back to the main screen's HUD, which the window hid when it opened.
	/// </summary>
	public override void CloseWindow()
	{
		base.CloseWindow();
		UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").ShowHUD();
	}
}//EndOfclass
