using System.Collections.Generic;
using Assets.Scripts.Network.DTOs;
using TMPro;
using UnityEngine;

/// <summary>
/// Window for inviting friends into the game.
/// </summary>
public class UIInvitationWindow : UIBaseWindow
{
	[SerializeField]
	private TMP_Text _friendsText;

	/// <summary>
	/// Opening the window connects the Facebook friends and refreshes the list, when the server is
	/// reachable.
	/// </summary>
	public override void OpenWindow()
	{
		base.OpenWindow();
		if (GameServer.Instance.IsOnline())
		{
			GameController.Instance.Invites.ConnectFriends();
		}
	}

	public void DisplayFriends(List<ConnectFriendResponse.FriendInfo> friends)
	{
		_friendsText.text = string.Join(", ", friends);
	}

	public void OnShareButtonClick()
	{
		GameController.Instance.Invites.ShareLink();
	}

	public void OnCopyLinkButtonClick()
	{
		GameController.Instance.Invites.CopyInviteReferenceToClipboard();
	}
}//EndOfclass
