/*
 * Drives friend invitations against the game server. ConnectFriends fetches the server friend list
 * and connects any Facebook friends missing from it. It then refetches the list and shows it in
 * the Invitation window, and new ids in the reply lead to a friendies request. TryConnectFriend
 * runs on progress load and on going online until the progress flag records a connected inviting
 * friend. Link sharing, clipboard copy and an MD5 hex helper are also here.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FacebookSocialPlatform;
using System.Text;
using Assets.Scripts.Network;
using Assets.Scripts.Network.DTOs;
using System.Security.Cryptography;
using UnityEngine;

public class InviteController : IGameUnit
{
    /// <summary>
    /// Set by TryConnectFriend and invoked by ConnectFriendCallback; the callback from the latest
    /// request wins.
    /// </summary>
    private System.Action _callbackFriendConnected;

    public List<ConnectFriendResponse.FriendInfo> friends = new List<ConnectFriendResponse.FriendInfo>();

    /// <summary>
    /// Count remembered between TryGetFriendies and its response, then added through AddFrendies.
    /// </summary>
    private int friendiesToAccept;

    public void TryConnectFriend(Action callbackIsAddFriend)
    {
        // Skips the request once the progress flag says an inviting friend is connected.
        if (!GameController.Instance.GetProgress().InvitingFriendConnected)
        {
            _callbackFriendConnected = callbackIsAddFriend;
            GameServer.Instance.Invite.PostConnectRequest(ConnectFriendCallback);
        }
    }

    public void RemoveAllFriendsConnections()
    {
        var api = GameServer.Instance.Invite;
        var ids = new List<string>();
        // Sends only the player's own id.
        ids.Add(GameServer.Instance.GetActualId);
        api.RemoveFriendsRequest(ids);
    }

    public void TryGetFriendies(List<int> newIds)
    {
        friendiesToAccept = newIds.Count;
   
        GameServer.Instance.Invite.PostGetFriendiesRequest(newIds, OnTryGetFriendies);
    }

    private void OnTryGetFriendies(ConnectFriendResponse connectFriendResponse)
    {
        Debug.Log(connectFriendResponse);
        // An empty newIds list in the reply is taken as success.
        if (connectFriendResponse.newIds.Count == 0)
            GameController.Instance.AddFrendies(friendiesToAccept);
        else
            Debug.LogError("something went wrong, list should be empty");
    }

    public void ConnectFriends()
    {
        GameServer.Instance.Invite.RequestFriendsList(OnGetFriends);
    }

    public void OnGetFriends(ConnectFriendResponse response)
    {
        Debug.Log(string.Format("<color=blue> {0}</color>", response.ToString()));
        ConnectFBFriends(response);
    }

    public void ConnectFBFriends(ConnectFriendResponse connectFriendResponse)
    {
        List<FBFriend> fbFriends = SocialController.Instance.FriendsPlatform.GetFriends();
        // Keeps the Facebook ids not already in the server list; e.g. local friends a, b and c
        // with server friend a leave b and c.
        List<string> idsToConnect = fbFriends.Select(x => x.FriendId).Except(connectFriendResponse.friends.Select(x => x.fbid)).ToList();

        if (idsToConnect.Count > 0)
        {
            GameServer.Instance.Invite.PostConnectByFacebookID(idsToConnect, OnConnectFacebookFriends);
        }
        else
        {
            DisplayFriendsAndUpdateFriendies();
        }
    }

    public void OnConnectFacebookFriends(ConnectFriendResponse response)
    {
        Debug.LogFormat("new ids : {0}", string.Join(", ", response.newIds.Select(newID => newID.ToString()).ToArray()));
        DisplayFriendsAndUpdateFriendies();
    }

    private void DisplayFriendsAndUpdateFriendies()
    {
        GameServer.Instance.Invite.RequestFriendsList(OnDisplayFriendsAndUpdateFriendies);
    }

    private void OnDisplayFriendsAndUpdateFriendies(ConnectFriendResponse response)
    {
        // Shows every friend the server returned before handling new ids.
        UIMainController.Instance.GetWindow<UIInvitationWindow>("Invitation").DisplayFriends(response.friends);

        // New ids go through TryGetFriendies; otherwise the friendies are refreshed directly.
        if (response.newIds.Count > 0)
        {
            TryGetFriendies(response.newIds);
        }
        else
        {
            GameController.Instance.UpdateFriendies();
        }
    }

    public void OnGameStart()
    {
    }

    public void OnGameReset()
    {
    }

    public void OnLevelChanged(string levelName)
    {
    }

    public void OnGameEvent(GameEventArgs args)
    {
        switch (args.eventType)
        {
            case GameEventType.ProgressLoaded:
                // The callbacks are empty because these triggers only need the server connect and
                // the flag update.
                TryConnectFriend(() =>
                {
                });
                break;
            case GameEventType.ConnectionStatusChanged:
                var networkArgs = args as ConnectionStatusChangedGameEventArgs;
                if (networkArgs.isOnline)
                {
                    TryConnectFriend(() =>
                    {
                    });
                }
                break;
        }
    }

    public void ShareLink()
    {
        // Native sharing is attempted only when the platform reports it available.
        if (!SocialController.Instance.IsShareAvailable(SocialShareType.InviteFriends))
            return;
        SocialController.Instance.ShareNative(SocialShareType.InviteFriends);
    }

    public void CopyInviteReferenceToClipboard()
    {
        // Copies the invite-friends share URI from the social settings.
        UniClipboard.SetText(GetInviteReference());
    }

    private void ConnectFriendCallback(ConnectFriendResponse response)
    {
        Debug.Log("ConnectFriendCallback");
        // A null response leaves friends and the flag unchanged.
        if (response == null) return;
        Debug.Log(string.Format("<color=yellow> {0}</color>", response));

        friends = response.friends;

        // Only a response with new ids marks the friend as connected, which stops later
        // TryConnectFriend calls from posting.
        if (response.newIds != null && response.newIds.Count > 0)
        {
            GameController.Instance.GetProgress().InvitingFriendConnected = true;

            _callbackFriendConnected();
        }
    }

    private string GetInviteReference()
    {
        var socialSettings = ResourceManager.GetSocialSettings();
        return socialSettings.GetNativeShareParams(SocialShareType.InviteFriends).GetURI();
    }

    public string Md5Sum(string strToEncrypt)
    {
        var ue = new System.Text.UTF8Encoding();
        var bytes = ue.GetBytes(strToEncrypt);

        var md5 = new MD5CryptoServiceProvider();
        var hashBytes = md5.ComputeHash(bytes);

        var hashString = "";

        for (var i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, so 16 MD5 bytes give 32 characters and
            // the final pad adds nothing.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
}
