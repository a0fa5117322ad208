using System;
using System.Collections.Generic;

/// <summary>
/// The player's progress kept in the save.
/// </summary>
public class ProgressData
{
	[Flags]
	public enum FUEFlags
	{
		None = 0,
		TournamentLevelCompleted = 1
	}

	public int Match3Level = 1;
	public int Coins;
	public int Stars;
	public int LosingStreak;
	public bool InfM3LevelCompleted;
	public bool RestrictedPopUpShown;
	public bool M3LevelInProgress;
	public int Hearts;
	/// <summary>Unix time the current heart recovery began; 0 while hearts are full.</summary>
	public int HeartRecoveryStart;
	/// <summary>Unix time the unlimited-hearts period ends.</summary>
	public int NotLoseHeartsUntil;
	public FUEFlags FUE;
	public UINotificationsFlags UINotifications;
	public int FacebookReminderAttemtsCount;
	public int LastLevelWithFacebookReminder;
	public bool EverClickFollowUs;
	public int FollowUsAttempts;
	public int LastLevelWithFollowUs;
	public bool EverClickRateUs;
	public int RateUsAttempts;
	public int LastLevelWithRateUs;
	/// <summary>The server has linked the player with the friend who invited them.</summary>
	public bool InvitingFriendConnected;
	/// <summary>The unlocked fragments of each historical photo, one bit a fragment id.</summary>
	public Dictionary<string, long> HistoricalPhotos = new Dictionary<string, long>();

	public void AddUInotificationFlags(UINotificationsFlags flags)
	{
		UINotifications |= flags;
	}

	public void RemoveUINotificationflags(UINotificationsFlags flags)
	{
		UINotifications &= ~flags;
	}

	public bool CheckUINotificationFlags(UINotificationsFlags flags)
	{
		return (UINotifications & flags) != 0;
	}
}
