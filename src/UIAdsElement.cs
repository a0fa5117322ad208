using UnityEngine;

/// <summary>
/// Watch-an-ad button of the main screen, shown while an ad is ready to watch.
/// </summary>
public class UIAdsElement : MonoBehaviour
{
	/// <summary>
	/// Set by the ads provider when a rewarded ad is loaded. None is wired in, so it stays false.
	/// </summary>
	public static bool IsAdReady;

	public void UpdateElement()
	{
		gameObject.SetActive(IsAdReady);
	}
}//EndOfclass
