using UnityEngine;

/// <summary>
/// The player's shop lots: a lot is unlocked silently first, then completed, which marks it as new
/// in the shop.
/// </summary>
public class MyShopController
{
	public void UnlockLotSilent(string lotId)
	{
		var lot = GameController.Instance.MagicBox.GetShopElementById(lotId);
		if (lot == null)
		{
			Debug.LogErrorFormat("Shop Element with id {0} has not been found", lotId);
			return;
		}
		lot.Locked = false;
	}

	public void UnlockLotComplete(string lotId)
	{
		UnlockLotSilent(lotId);
		GameController.Instance.GetProgress().AddUInotificationFlags(UINotificationsFlags.NewShopItem);
		if (UIMainController.HasInstance())
		{
			UIMainController.Instance.NotifyActiveWindows(new UIEventsArgs() { eventType = UIEventType.UINotificationsUpdated });
		}
	}
}//EndOfclass
