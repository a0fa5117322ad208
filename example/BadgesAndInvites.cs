// The host's part for notification badges and friend invites: the badges and buttons the prefabs hold, and commands that set what
// the game server and Facebook stand-ins hold.
using System;
using System.Linq;
using System.Reflection;
using FacebookSocialPlatform;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class BadgesAndInvites
	{
		public const string Commands = "server online|offline | server id <id> | server player <id> [fbid] | server invite <inviter id> <player id>"
			+ " | facebook login <fbid> | facebook logout | facebook friend <fbid>";

		/// <summary>
		/// The wardrobe button's badge on the main screen, the journal's tab buttons with their badges, and the invitation window's
		/// friends list and buttons; before the scene wakes.
		/// </summary>
		public static void Build(Transform windowsRoot)
		{
			UIGameWindow ui = windowsRoot.GetComponentsInChildren<UIGameWindow>(true).First();
			Button wardrobe = ui.GetComponentsInChildren<Button>(true).First(b => b.name == "Wardrobe");
			UINotification wardrobeBadge = Badge(wardrobe.transform, "Wardrobe");
			wardrobe.onClick.AddListener(wardrobeBadge.ViewNotifier);
			FieldInfo elements = typeof(UIGameWindow).GetField("_uiNotificationElements", BindingFlags.Instance | BindingFlags.NonPublic);
			elements.SetValue(ui, ((UINotification[])elements.GetValue(ui)).Append(wardrobeBadge).ToArray());

			Transform journal = windowsRoot.GetComponentsInChildren<UIQuestJournalWindow>(true).First().transform;
			foreach (string tab in new[] { "Quests", "StoryPhotos", "HistoricalPhotos", "Friends", "Shop" })
			{
				Button button = new GameObject(tab).AddComponent<Button>();
				button.transform.SetParent(journal, false);
				button.onClick.AddListener(Badge(button.transform, tab).ViewNotifier);
			}

			UIInvitationWindow invitation = windowsRoot.GetComponentsInChildren<UIInvitationWindow>(true).First();
			((Component)typeof(UIInvitationWindow).GetField("_friendsText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(invitation)).name = "Friends";
			foreach (var (name, onClick) in new (string, Action)[] { ("Share", invitation.OnShareButtonClick), ("CopyLink", invitation.OnCopyLinkButtonClick) })
			{
				Button button = new GameObject(name).AddComponent<Button>();
				button.transform.SetParent(invitation.transform, false);
				button.onClick.AddListener(() => onClick());
			}
		}

		/// <summary>
		/// A badge of the notifier: its mark ("!" or the count) shows while the notifier has something new.
		/// </summary>
		static UINotification Badge(Transform parent, string key)
		{
			GameObject go = new GameObject(key + "Badge");
			go.transform.SetParent(parent, false);
			UINotification badge = go.AddComponent<UINotification>();
			foreach (var (field, value) in new (string, object)[] { ("_notifierId", key), ("_notifierGameObject", go), ("_number", go.AddComponent<TextMeshProUGUI>()) })
			{
				typeof(UINotification).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(badge, value);
			}
			return badge;
		}

		/// <summary>
		/// Sets what the game server or Facebook holds; false when the command is none of these.
		/// </summary>
		public static bool Command(string[] w)
		{
			string Arg(int i) => w.Length > i ? w[i] : null;
			int Id(int i) => int.Parse(w[i]);
			GameServer server = GameServer.Instance;
			FriendsPlatform facebook = SocialController.Instance.FriendsPlatform;
			switch (w[0] + " " + Arg(1))
			{
				case "server online": server.SetOnline(true); break;
				case "server offline": server.SetOnline(false); break;
				case "server id": server.SetActualId(Arg(2)); break;
				case "server player": server.Invite.AddPlayer(Id(2), Arg(3)); break;
				case "server invite": server.Invite.AddInvite(Id(3), Id(2)); break;
				case "facebook login": facebook.userId = Arg(2); break;
				case "facebook logout": facebook.userId = null; break;
				case "facebook friend": facebook.friends.Add(new FBFriend(Arg(2))); break;
				default: return false;
			}
			Host.Frame();
			return true;
		}
	}
}
