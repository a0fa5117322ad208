/*
 * Lazily yields a fixed set of flag-based notifiers, five with the parent key Journal and one,
 * Wardrobe, with the parent key MagicBox.
 */
using System.Collections.Generic;

public class UINotificationLoader
{
	public IEnumerable<Notifier> LoadUINotifications()
	{
		// Keys must be unique, because the controller turns these notifiers into a dictionary
		// keyed by Key.
		yield return new FlagNotifier("Quests", UINotificationsFlags.NewQuest, "Journal");
		yield return new FlagNotifier("StoryPhotos", UINotificationsFlags.NewStoryPhoto, "Journal");
		yield return new FlagNotifier("HistoricalPhotos", UINotificationsFlags.NewHistoricalPhoto, "Journal");
		// Friends and Shop also require their journal tab to be enabled in the journal settings.
		// The saves argument is ignored.
		yield return new FlagNotifier("Friends", UINotificationsFlags.NewFriend, "Journal", (SavesData x) => ResourceManager.GetJournalSettings().IsFriendsTabEnabled());
		yield return new FlagNotifier("Shop", UINotificationsFlags.NewShopItem, "Journal", (SavesData x) => ResourceManager.GetJournalSettings().IsShopTabEnabled());
		yield return new FlagNotifier("Wardrobe", UINotificationsFlags.NewWardrobeItem, "MagicBox");
	}
}
