using System;

/// <summary>
/// Badges of new things the player has not looked at yet, kept in the saved progress.
/// </summary>
[Flags]
public enum UINotificationsFlags
{
	None = 0,
	NewQuest = 1,
	NewStoryPhoto = 2,
	NewHistoricalPhoto = 4,
	NewFriend = 8,
	NewShopItem = 16,
	NewWardrobeItem = 32
}
