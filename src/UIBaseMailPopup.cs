using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup of a mail: it lists the mail's rewards; Claim closes it as accepted (with the mail as
/// its data), closing it otherwise denies.
/// </summary>
public class UIBaseMailPopup : UIPopupWindow
{
	[SerializeField]
	private TMP_Text _rewardsText;

	[SerializeField]
	private Button _claimButton;

	public Mail Mail { get; private set; }

	protected override void CreateWindow()
	{
		base.CreateWindow();
		_claimButton.onClick.AddListener(OnClaimButtonClick);
	}

	public void OpenMailPopup(Mail mail, System.Action<PopupCallbackParameters> onClose)
	{
		Mail = mail;
		_rewardsText.text = string.Join(", ", mail.Rewards.Rewards.Select(x => (x.GetUIPrefabName() + " " + x.GetUIText()).Trim()).Where(x => x.Length > 0));
		OpenPopup(onClose);
	}

	public void OnClaimButtonClick()
	{
		CloseWindow(new PopupCallbackParameters { CallbackType = PopupCallbackType.Accepted, CustomData = Mail });
	}
}//EndOfclass
