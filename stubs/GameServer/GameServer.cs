// Headless stand-in for the game server client: it answers from what it holds, offline and with no server time until the host gives them.
using System.Collections.Generic;
using UnityEngine;

public class GameServer
{
    public class ServerTime
    {
        public int value;
    }

    public static GameServer Instance { get; } = new GameServer();

    bool _online;
    int _serverTime;
    float _receivedAt;

    public bool IsOnline() => _online;

    public void SetOnline(bool online) => _online = online;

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
