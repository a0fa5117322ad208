using UnityEngine;

/// <summary>
/// The coin shop. Opened over the level it can hide the level HUD until it closes.
/// </summary>
public class UIBankPopup : UIPopupWindow
{
	public GameObject coinsTab;
	public GameObject offersTab;

	private bool _showHUDOnClose;

	public void OnOffersTabClick()
	{
		coinsTab.SetActive(false);
		offersTab.SetActive(true);
	}

	public void SetSource(string type, string source, string challengeId = null)
	{
	}

	/// <summary>
	/// In a level the HUD is hidden now and shown again when the bank closes (the garden HUD hides
	/// itself around the bank).
	/// </summary>
	public void HideHUDAndShowOnClose()
	{
		if (GameController.Instance.isMatch3Mode && HUDController.HasInstance)
		{
			HUDController.Instance.HideHUD();
			_showHUDOnClose = true;
		}
	}

	public override void CloseWindow()
	{
		if (_showHUDOnClose)
		{
			_showHUDOnClose = false;
			HUDController.Instance.ShowHUD();
		}
		base.CloseWindow();
	}
}//EndOfclass
