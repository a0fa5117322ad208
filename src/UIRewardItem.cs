using TMPro;
using UnityEngine;

/// <summary>
/// One reward in a reward list: its amount text, shown when asked.
/// </summary>
public class UIRewardItem : MonoBehaviour
{
	public TMP_Text amountText;

	public void SetReward(BaseReward reward, bool showAmount)
	{
		amountText.text = showAmount ? reward.GetUIText() : string.Empty;
	}
}//EndOfclass
