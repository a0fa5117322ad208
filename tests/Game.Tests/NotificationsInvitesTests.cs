/*
 * Tests the notification badges of the main screen and journal, and friend invites through the
 * game server and the social sign-in. The constructor hooks Debug.OnLog into _log and Dispose
 * unhooks it, so every test can assert on logged messages. Typed server and social commands set up
 * ids, players, invites and sign-in before "server online" starts the connection work. The
 * invitation campaign tests parse Campaign through InvitationSettings.CreateByJson and set the
 * server time with Unix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Notification badges on the main screen and the journal, and friend invites through the game server and Facebook stand-ins.
	/// </summary>
	[Collection("engine")]
	public class NotificationsInvitesTests : GameTest, IDisposable
	{
		/// <summary>
		/// Holds every Debug message logged after setup; the base constructor has already built the
		/// game by the time it is hooked.
		/// </summary>
		readonly List<string> _log = new List<string>();

		public NotificationsInvitesTests()
		{
			Debug.OnLog += _log.Add;
		}

		/// <summary>
		/// The class lists IDisposable again, so the interface call reaches this method, which
		/// unhooks the log and then resets the host through the base Dispose.
		/// </summary>
		public new void Dispose()
		{
			Debug.OnLog -= _log.Add;
			base.Dispose();
		}

		static ProgressData Progress => GameController.Instance.GetProgress();

		/// <summary>
		/// Searches inactive objects too; First throws if no badge has the key.
		/// </summary>
		static UINotification Badge(string key) => UIMainController.Instance.windowsRoot.GetComponentsInChildren<UINotification>(true).First(b => b.Key == key);

		/// <summary>
		/// Seconds since the Unix epoch at the given day and hour in UTC of one fixed month, so
		/// Unix(6) - Unix(5) is 86400.
		/// </summary>
		static int Unix(int day, int hour = 0) => (int)new DateTimeOffset(2030, 1, day, hour, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();

		/// <summary>
		/// Tiers are listed out of order (1, 5, 3, 0 friends). The chosen tier is the largest not
		/// above the friends count: 4 friends give the 3-friend Frendies tier, 2 give Coins, 9 give
		/// Keys, and 0 gives none even though a 0-user tier exists.
		/// </summary>
		const string Campaign = @"{""id"":""c1"",""start"":""2030-01-01 00:00"",""end"":""2030-01-10 00:00"",""frequency"":2,""level"":3,""rewards"":[
			{""users"":1,""list"":[{""reward"":""Coins"",""amount"":100}]},{""users"":5,""list"":[{""reward"":""Keys"",""amount"":2}]},
			{""users"":3,""list"":[{""reward"":""Frendies"",""amount"":5}]},{""users"":0,""list"":[{""reward"":""LivesRefill"",""amount"":1}]}]}";

		[Fact]
		public void ABadgeShowsForANewQuestAndViewingTheQuestsTabClearsTheSavedFlag()
		{
			// Passing false marks the Quests news as not viewed, which raises both the journal and
			// the quests badge.
			GameController.Instance.UINotifications.SetViewedNotifier("Quests", false);
			Assert.Contains("JournalBadge: !", Run("frames 1"));
			Assert.Contains("QuestsBadge: !", Run("click Journal"));

			string screen = Run("click Quests");

			Assert.DoesNotContain("QuestsBadge", screen);
			// Viewing the tab also clears the NewQuest flag in the saved progress.
			Assert.False(Progress.CheckUINotificationFlags(UINotificationsFlags.NewQuest));
		}

		[Fact]
		public void ViewedBadgesAreSavedWhenTheGameGoesToTheBackgroundAndWhenItQuits()
		{
			GameController.Instance.UINotifications.SetViewedNotifier("Quests", false);
			GameController.Instance.UINotifications.SetViewedNotifier("Wardrobe", false);
			// Losing focus writes the save file, which already holds the notification flags after
			// the quests were viewed.
			Run("click Journal", "click Quests", "click Journal/Close", "focus off");
			Assert.Contains("\"UINotifications\": 32,", File.ReadAllText(Path.Combine(Application.persistentDataPath, StorageController.SaveFileName)));

			Run("focus on", "click Wardrobe", "click Wardrobe/Close");
			// Quitting saves the wardrobe as viewed, so after Restart no badge shows.
			Host.Quit();

			Assert.DoesNotContain("Badge: !", Restart());
		}

		[Fact]
		public void TheJournalBadgeStaysWhileAnotherTabHasNewsAndAViewedTabStaysViewedInTheGarden()
		{
			var notifications = GameController.Instance.UINotifications;
			notifications.SetViewedNotifier("Quests", false);
			notifications.SetViewedNotifier("StoryPhotos", false);

			// The journal badge is viewed while StoryPhotos still has news, so after a scene
			// change it stays active and only NewQuest is cleared.
			notifications.ViewNotifier(Badge("Quests"));
			notifications.ViewNotifier(Badge("Journal"));
			GameController.Instance.OnLevelChanged("GardenScene");
			Badge("Journal").UpdateGameObject();

			Assert.True(Badge("Journal").gameObject.activeSelf);
			Assert.False(Progress.CheckUINotificationFlags(UINotificationsFlags.NewQuest));
			Assert.True(Progress.CheckUINotificationFlags(UINotificationsFlags.NewStoryPhoto));
		}

		[Fact]
		public void WhenTheConnectionComesBackThePlayerIsLinkedWithTheInviterOnce()
		{
			// Player 5 has an invite from player 7 with social id fb7; going online links the two.
			Run("server id 5", "server player 7 fb7", "server invite 7 5", "server online");

			Assert.True(Progress.InvitingFriendConnected);
			Assert.Equal(7, GameController.Instance.Invites.friends.Single().id);
			// Reconnecting does not link again: the callback is logged once.
			Run("server offline", "server online");
			Assert.Equal(1, _log.Count(l => l == "ConnectFriendCallback"));
		}

		[Fact]
		public void WithNoInviterOnTheServerTheLinkIsAskedForAgainOnTheNextProgressLoad()
		{
			// No invite exists yet, so the link is not made; the invite added afterwards is picked
			// up when ProgressLoaded is raised.
			Run("server id 5", "server online");
			Assert.False(Progress.InvitingFriendConnected);

			Run("server invite 7 5");
			GameController.Instance.RaiseEvent(new GameEventArgs { eventType = GameEventType.ProgressLoaded });

			Assert.True(Progress.InvitingFriendConnected);
		}

		[Fact]
		public void TheInvitationWindowConnectsFacebookFriendsShowsTheListAndCreditsFrendies()
		{
			// Signed in as fb5, the social friend fb8 is also server player 8, so the list holds
			// the inviter 7 and player 8, and 2 frendies are credited.
			Run("server id 5", "server player 7 fb7", "server player 8 fb8", "server invite 7 5", "facebook login fb5", "facebook friend fb8", "server online");

			string screen = Run("click Frendies");

			Assert.Contains("[Invitation] Friends: 7 (fb fb7), 8 (fb fb8)", screen);
			Assert.Contains("frendiesCounterTextElement: 2", screen);
		}

		[Fact]
		public void SignedOutOfFacebookOnlyTheServerFriendsShowAndRemovingTheLinksEmptiesTheList()
		{
			// Without sign-in only the inviter 7 is listed and 1 frendy is credited.
			Run("server id 5", "server player 8 fb8", "server invite 7 5", "facebook friend fb8", "server online");
			Assert.Contains("[Invitation] Friends: 7 |", Run("click Frendies"));
			Assert.Equal(1, GameController.Instance.GetFrendies());

			GameController.Instance.Invites.RemoveAllFriendsConnections();
			string screen = Run("click Close", "click Frendies");

			Assert.DoesNotContain("Friends:", screen);
		}

		[Fact]
		public void FrendiesTheServerDoesNotAcceptAreNotCredited()
		{
			Run("server id 5", "server online");

			// Player 9 is not accepted by the server, so an error is logged and no frendy is
			// credited.
			GameController.Instance.Invites.TryGetFriendies(new List<int> { 9 });

			Assert.Contains("ERROR: something went wrong, list should be empty", _log);
			Assert.Equal(0, GameController.Instance.GetFrendies());
		}

		[Fact]
		public void APlayerWhoGoesOnlineWithNoIdGetsANewOneAndTheFriendsWindowOpens()
		{
			// Going online with no id makes the server assign a new one; opening the friends
			// window afterwards must log no exception.
			Run("server player 7 fb7", "server online", "click Frendies");

			Assert.Contains("[GameServer] new player id 8", _log);
			Assert.DoesNotContain(_log, l => l.Contains("Exception"));
		}

		[Fact]
		public void TheInviteButtonOpensTheInviteDialogOnlyWhenSignedInToFacebook()
		{
			// The first click happens before sign-in; the log must show both messages in this
			// order.
			Run("click InviteFriends", "facebook login fb5", "click InviteFriends");

			Assert.Equal(new[] { "Invite friends (MainScene): not signed in to Facebook", "Invite friends (MainScene): invite dialog opened for fb5" },
				_log.Where(l => l.StartsWith("Invite friends")));
		}

		[Fact]
		public void TheInviteLinkFromTheSocialSettingsIsSharedOrCopied()
		{
			// Share writes a NativeShare line to the log, and CopyLink puts the same link into the
			// system copy buffer.
			Run("click Frendies", "click Share", "click CopyLink");

			Assert.Contains("[NativeShare] text: Come and play with me! | url: https://example.com/invite", _log);
			Assert.Equal("https://example.com/invite", GUIUtility.systemCopyBuffer);
		}

		[Fact]
		public void NoShareSheetOpensWhenTheInviteShareIsNotOffered()
		{
			// With InviteFriends removed from availableShares the Share button opens nothing.
			SocialController.Instance.availableShares.Remove(SocialShareType.InviteFriends);

			Run("click Frendies", "click Share");

			Assert.DoesNotContain(_log, l => l.StartsWith("[NativeShare]"));
		}

		[Fact]
		public void ACampaignGivesTheTierForTheFriendsCountAndTheInvitationHistoryIsSaved()
		{
			// The server time falls inside the campaign's dates and level 3 meets the campaign's
			// level.
			GameServer.Instance.SetServerTime(Unix(5));
			Progress.Match3Level = 3;
			var campaign = InvitationSettings.CreateByJson(JSON.Parse(Campaign));
			var history = StorageController.Instance.InvitationHistory;
			history.AddInviteFriends(3);
			SocialController.Instance.FriendsPlatform.inviterId = "fb7";
			history.UpdateFBInviterId();
			// A second inviter id does not replace the first; the save keeps fb7.
			SocialController.Instance.FriendsPlatform.inviterId = "fb8";
			history.UpdateFBInviterId();
			// One stored reward starts the reward day at the current server time with a count of
			// 1.
			history.StoreInvitationReward();

			// SaveAll followed by Load round-trips the history through the save file, where the
			// inviter is written under "si".
			StorageController.Instance.SaveAll();
			StorageController.Instance.Load();

			Assert.True(campaign.IsAvailable());
			Assert.IsType<FrendiesReward>(campaign.GetRewardList(4).Rewards.Single());
			var saved = StorageController.Instance.InvitationHistory;
			Assert.Equal((3, "fb7", 1, Unix(5)), (saved.FriendsInvited, saved.InviterSocialId, saved.RewardDayCount, saved.RewardDayStartTime));
			Assert.Contains("\"si\": \"fb7\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, StorageController.SaveFileName)));
		}

		[Fact]
		public void TheLargestTierNotAboveTheFriendsCountIsChosenAndNoneBelowTheSmallest()
		{
			var campaign = InvitationSettings.CreateByJson(JSON.Parse(Campaign));

			Assert.Null(campaign.GetRewardList(0));
			Assert.IsType<CoinsReward>(campaign.GetRewardList(2).Rewards.Single());
			Assert.IsType<KeysReward>(campaign.GetRewardList(9).Rewards.Single());
		}

		[Fact]
		public void ACampaignIsOpenStrictlyBetweenItsDatesFromItsLevelAndUpToItsDailyRewards()
		{
			var campaign = InvitationSettings.CreateByJson(JSON.Parse(Campaign));
			Progress.Match3Level = 3;
			bool At(int time)
			{
				GameServer.Instance.SetServerTime(time);
				return campaign.IsAvailable();
			}

			// At the exact start the campaign is closed, one second later open, and at the exact
			// end closed again.
			Assert.Equal((false, true, false), (At(Unix(1)), At(Unix(1) + 1), At(Unix(10))));
			Progress.Match3Level = 2;
			Assert.False(At(Unix(5)));
			Progress.Match3Level = 3;
			// Two rewards stored at day 5 reach the campaign's frequency of 2, so it stays closed
			// until more than 86400 seconds have passed; after the check one second past,
			// RewardDayCount reads 0.
			StorageController.Instance.InvitationHistory.StoreInvitationReward();
			StorageController.Instance.InvitationHistory.StoreInvitationReward();
			Assert.False(At(Unix(5) + 86400));
			Assert.True(At(Unix(5) + 86401));
			Assert.Equal(0, StorageController.Instance.InvitationHistory.RewardDayCount);
		}
	}
}
