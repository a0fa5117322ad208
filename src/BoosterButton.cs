using UnityEngine;

/// <summary>
/// A booster button of the level HUD. A booster locked for the level shows its lock and does not
/// react; an unlocked one shows its count and selection.
/// </summary>
public class BoosterButton : MonoBehaviour
{
	public UIBoosterButton uiButton;
	public GameObject lockIcon;

	protected bool _locked;

	public void EnableObject(bool enabled, BoosterType type)
	{
		_locked = !enabled;
		if (lockIcon != null)
			lockIcon.SetActive(!enabled);
		if (enabled && GameController.HasInstance)
		{
			uiButton.SetState(GameController.Instance.GetBoosterCount(type), GameController.Instance.IsBoosterSelected(type));
		}
		else
		{
			uiButton.counterIcon.SetActive(false);
			uiButton.plusIcon.SetActive(false);
		}
	}
}//EndOfclass
