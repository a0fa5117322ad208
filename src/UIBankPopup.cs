using UnityEngine;

/// <summary>
/// The coin shop. Opened over the level it can hide the level HUD until it closes; the source
/// it was opened from is kept for the purchase reports.
/// </summary>
public class UIBankPopup : UIPopupWindow
{
	public GameObject coinsTab;
	public GameObject offersTab;

	private bool _showHUDOnClose;

	private string _sourceType;
	private string _source;
	private string _challengeId;

	public void OnOffersTabClick()
	{
		coinsTab.SetActive(false);
		offersTab.SetActive(true);
	}

	public void SetSource(string type, string source, string challengeId = null)
	{
		_sourceType = type;
		_source = source;
		_challengeId = challengeId;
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
