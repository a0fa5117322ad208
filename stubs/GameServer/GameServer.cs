// Headless stand-in for the game server client: it answers from what it holds, offline and with no server time until the host gives them;
// a player who goes online with no id gets one as a new player.
using System.Collections.Generic;
using UnityEngine;

public class GameServer
{
    public class ServerTime
    {
        public int value;
    }

    /// <summary>A new, empty server after every host reset.</summary>
    public static GameServer Instance { get; private set; } = new GameServer();

    static GameServer() => Host.OnReset += () => Instance = new GameServer();

    public GameServer()
    {
        Invite = new Assets.Scripts.Network.InviteApi(this);
        SpecialEvents = new Assets.Scripts.Network.SpecialEventsApi(this);
    }

    public Assets.Scripts.Network.InviteApi Invite { get; }

    public Assets.Scripts.Network.SpecialEventsApi SpecialEvents { get; }

    string _actualId = "";

    /// <summary>The player's id on the server; empty until the host gives one or the server gives a new player one on going online.</summary>
    public string GetActualId => _actualId;

    public void SetActualId(string id) => _actualId = id ?? "";

    bool _online;
    int _serverTime;
    float _receivedAt;

    public bool IsOnline() => _online;

    /// <summary>Whether the server has told its time.</summary>
    public bool HasServerTime => _serverTime > 0;

    /// <summary>Going online with no id, the player signs in as a new player and the server gives them an id.</summary>
    public void SetOnline(bool online)
    {
        _online = online;
        if (!online || _actualId != "") return;
        _actualId = Invite.AddNewPlayer().ToString();
        Debug.Log("[GameServer] new player id " + _actualId);
    }

    /// <summary>The time the server last reported (unix seconds), advanced by the game time since.</summary>
    public ServerTime GetServerTime() => new ServerTime { value = _serverTime + (int)(Time.time - _receivedAt) };

    readonly Dictionary<string, string> _pnRewards = new Dictionary<string, string>();

    /// <summary>Holds the reward (a JSON array of {"id": reward type, "amount", "itemId"}) that a push's token stands for.</summary>
    public void AddPNReward(string token, string rewardsJson) => _pnRewards[token] = rewardsJson;

    /// <summary>The reward a push's token stands for; false when the server holds none.</summary>
    public bool TryGetPNReward(string token, out string rewardsJson) => _pnRewards.TryGetValue(token, out rewardsJson);

    public void SetServerTime(int unixSeconds)
    {
        _serverTime = unixSeconds;
        _receivedAt = Time.time;
    }
}
