using Assets.Scripts.Core;

/// <summary>
/// Where the rate-us popup was opened from.
/// </summary>
public enum RateUsLocation
{
	FromPopup
}

/// <summary>
/// The popup that asks the player to rate the game; once the player has rated, the reminder stops.
/// </summary>
public class UIRateUsPopUp : UIBaseWindow
{
	public RateUsLocation Location { get; private set; }

	public void SetData(RateUsLocation location)
	{
		Location = location;
	}

	public void OnRateButtonClick()
	{
		StorageController.Instance.Progress.EverClickRateUs = true;
		StorageController.Instance.SaveAll();
		CloseWindow();
	}
}//EndOfclass
