using UnityEngine;

/// <summary>
/// Shows and hides a UI element; the plain element just switches its GameObject on and off.
/// </summary>
public class UIElementBaseAnimation : MonoBehaviour
{
	public virtual void ShowElement(UIAnimationMode mode = UIAnimationMode.Default)
	{
		gameObject.SetActive(true);
	}

	public virtual void HideElement(UIAnimationMode mode = UIAnimationMode.Default)
	{
		gameObject.SetActive(false);
	}

	public virtual bool IsAnimationPlaying()
	{
		return false;
	}
}//EndOfclass
