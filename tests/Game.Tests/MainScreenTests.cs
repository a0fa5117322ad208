/*
 * Checks the main screen window and small UI parts by changing state through GameController,
 * window calls or typed commands and then reading the printed screen. A window is printed as a
 * line starting with its name in brackets, and an active button appears as its name in angle
 * brackets, such as <Play>. Line cuts one window's line out of the screen so that counter
 * assertions cannot match other windows. A few tests instead inspect child objects, transforms or
 * raycast results directly.
 */
using System;
using Assets.Scripts.Cutscene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The main screen ("GameUI"): its counters, its buttons and the windows they open, and the small UI pieces.
	/// </summary>
	[Collection("engine")]
	public class MainScreenTests : GameTest
	{
		/// <summary>
		/// Looked up by name on each use, so it always returns the window of the current scene.
		/// </summary>
		static UIGameWindow GameUI => UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");

		/// <summary>
		/// Sends an event straight to the active windows; used where the state change does not
		/// raise one itself, as with the lost heart below.
		/// </summary>
		static void Notify(UIEventType type) => UIMainController.Instance.NotifyActiveWindows(new UIEventsArgs { eventType = type });

		/// <summary>
		/// Returns the first line starting with "[window]", or an empty string when the window is
		/// not printed, so DoesNotContain on a hidden window passes.
		/// </summary>
		static string Line(string screen, string window) => Array.Find(screen.Split('\n'), l => l.StartsWith("[" + window + "]")) ?? "";

		[Fact]
		public void CountersFollowTheCurrencyEvents()
		{
			GameController.Instance.AddCoins(250, true, false, true);
			GameController.Instance.AddFrendies(3);
			GameController.Instance.AddKeys(2, false, true);
			GameController.Instance.SubstractHeart();
			// SubstractHeart alone does not refresh the counters, so HeartsUpdated is sent before
			// the frame is printed.
			Notify(UIEventType.HeartsUpdated);

			string screen = Line(Run("frames 1"), "GameUI");

			Assert.Contains("coinsCountTextElement: 250", screen);
			Assert.Contains("frendiesCounterTextElement: 3", screen);
			// The keys added above show in starsCounterTextElement.
			Assert.Contains("starsCounterTextElement: 2", screen);
			// One heart lost leaves 4, and the refill timer reads anywhere from 30:00 down to
			// 29:00, since some time can pass before the frame is printed.
			Assert.Matches(@"heartsCountTextElement: 4 \| heartsTimerTextElement: (29:[0-5]\d|30:00)", screen);
		}

		[Fact]
		public void TheHeartsButtonOpensTheLivesInfoAtFullHeartsElseMoreLives()
		{
			// At full hearts the hearts button opens the lives info; after one heart is lost it
			// opens the more-lives offer instead.
			Assert.Contains("[LivesPopup]", Run("click Hearts"));
			Run("click LivesPopup/Close");
			GameController.Instance.SubstractHeart();

			string screen = Run("click Hearts");

			Assert.Contains("[GetMoreLives]", screen);
			Assert.DoesNotContain("[LivesPopup]", screen);
		}

		[Fact]
		public void ALevelLeftInProgressCostsAHeartThatTheMainScreenShowsAtTheNextStart()
		{
			StartLevel();
			var (x, y, x2, y2) = FindMove();
			// The swap puts the level in progress; Restart then rebuilds the game on the same
			// persistentDataPath, so the save carries over.
			Run($"swap {x} {y} {x2} {y2}", "wait 2");

			string screen = Restart();

			// The level left in progress costs one heart at the next start.
			Assert.Equal(4, GameController.Instance.GetHearts());
			Assert.Contains("heartsCountTextElement: 4 |", Line(screen, "GameUI"));
		}

		[Fact]
		public void TheGoalsWindowLeftWithoutALevelBringsTheBarsBackAndWithoutAHeartOffersMoreLives()
		{
			Run("click Play");
			// Escape in the goals window returns to the main screen with its buttons.
			Assert.Contains("<Play>", Line(Run("key Escape"), "GameUI"));
			// Five lost hearts leave none; the first Play opens the goals window and the second
			// asks to start, which then opens the more-lives offer.
			for (int i = 0; i < 5; i++) GameController.Instance.SubstractHeart();

			string screen = Run("click Play", "click Play");

			Assert.Contains("[GetMoreLives]", screen);
			Assert.False(GameController.Instance.isMatch3Mode);
			Assert.Contains("<Play>", Line(Run("click GetMoreLives/Close"), "GameUI"));
		}

		[Fact]
		public void TheBankHidesTheHudUntilItClosesAndTheBackKeyAsksToQuit()
		{
			// The bank hides the counters and the Play button until it closes.
			string screen = Run("click Coins");
			Assert.Contains("[BankPopup]", screen);
			Assert.DoesNotContain("coinsCountTextElement", Line(screen, "GameUI"));
			Assert.DoesNotContain("<Play>", screen);

			screen = Run("key Escape");
			Assert.DoesNotContain("[BankPopup]", screen);
			Assert.Contains("coinsCountTextElement: 0", Line(screen, "GameUI"));
			Assert.Contains("<Play>", screen);

			// On the main screen Escape opens the quit window, and a second Escape closes it.
			Assert.Contains("[QuitGame]", Run("key Escape"));
			Assert.DoesNotContain("[QuitGame]", Run("key Escape"));
		}

		[Fact]
		public void ThePushRewardButtonFollowsTheServersAnswer()
		{
			// Offline, the push reward button shows the lost-connection window; once online the
			// same reward opens its window and Take credits the 70 coins and removes the button.
			Assert.Contains("[LostConnection]", Run("server pn push-1 Coins 70", "click PushReward"));
			Run("click LostConnection/Close", "server online");
			Assert.Contains("[PNReward]", Run("click PushReward"));
			string screen = Run("click Take");
			Assert.Contains("coinsCountTextElement: 70", screen);
			Assert.DoesNotContain("<PushReward>", screen);

			// A push without a reward opens no window and the button is gone.
			screen = Run("server pn push-2", "click PushReward");
			Assert.DoesNotContain("[PNReward]", screen);
			Assert.DoesNotContain("<PushReward>", screen);
		}

		[Fact]
		public void TheMenuButtonsOpenTheirWindowsOrThePlatform()
		{
			// Each button opens the window paired with it; closing that window brings back the
			// main screen with its Play button.
			foreach (var (button, window) in new[] { ("Settings", "Settings"), ("Frendies", "Invitation"), ("Wardrobe", "Wardrobe"), ("Journal", "Journal") })
			{
				string screen = Run("click " + button);
				Assert.Contains("[" + window + "]", screen);
				Assert.Contains("<Play>", Run("click " + window + "/Close"));
			}
			string log = "";
			Action<string> onLog = m => log += m + "\n";
			// The handler is removed in finally so it cannot outlive this test; these two buttons
			// only write to the log.
			Debug.OnLog += onLog;
			try
			{
				Run("click Achievements", "click InviteFriends");
			}
			finally
			{
				Debug.OnLog -= onLog;
			}
			Assert.Contains("SocialServices: signed in False", log);
			Assert.Contains("Invite friends (MainScene)", log);
			// Clicking a missing button is still accepted by Run, and the scene prints that there
			// is no such button.
			Assert.Contains("no button MagicBox", Run("click MagicBox"));
		}

		[Fact]
		public void ACustomizationComesBackToTheDefaultPanelAndACutSceneHidesTheHudUntilItEnds()
		{
			PopupCallbackType? result = null;
			Run("click Settings");
			// The purchase preview reports Accepted, and accepting also closes Settings and
			// returns to the default main screen panel.
			GameUI.OpenCustomizePetWindowForPurchase(x => result = x.CallbackType);
			Assert.Contains("[PreviewPurchase]", Run("frames 1"));
			string screen = Run("click Accept");
			Assert.Equal(PopupCallbackType.Accepted, result);
			Assert.DoesNotContain("[Settings]", screen);
			Assert.Contains("<Play>", screen);

			// The cut scene hides the HUD and pauses the passers until its dialogue is closed.
			GameUI.OpenCutScene(true);
			screen = Run("frames 1");
			Assert.Contains("[CharacterDialogue]", screen);
			Assert.DoesNotContain("<Play>", screen);
			Assert.True(PassersController.Instance.IsPaused);

			screen = Run("click CharacterDialogue/Close");
			Assert.Contains("<Play>", screen);
			Assert.False(ActionManager.Instance.IsCutSceneOpen);
			Assert.False(PassersController.Instance.IsPaused);
		}

		[Fact]
		public void TheTournamentIconShowsTheFirstEndingTournamentUntilItEnds()
		{
			// The icon's state is read from which child objects are active: the Week or Month
			// entry under _tournamentSpecial, _tournamentAll, or _tournamentNoConnection.
			Transform icon = GameUI.transform.Find("Tournament");
			// Below the tournament minimum level the icon is not shown.
			Assert.DoesNotContain("<Tournament>", Run("server online", "server tournament Week 3"));
			GameController.Instance.GetProgress().Match3Level = ResourceManager.GetTournamentSettings().minM3LevelForTournaments;

			// The Week tournament announced with 3 ends first, so its timer shows 00:03 and only
			// its Week entry is active.
			Assert.Contains("_tournamentTimer: 00:03", Run("server tournament Month 8000", "server tournament Week 3"));
			Assert.True(icon.Find("_tournamentSpecial/Week").gameObject.activeSelf);
			Assert.False(icon.Find("_tournamentSpecial/Month").gameObject.activeSelf);

			// Four seconds later the Week tournament has ended, so the icon falls back to the
			// general tournaments state.
			Run("wait 4");
			Assert.False(icon.Find("_tournamentSpecial").gameObject.activeSelf);
			Assert.True(icon.Find("_tournamentAll").gameObject.activeSelf);

			Run("server offline");
			Assert.True(icon.Find("_tournamentNoConnection").gameObject.activeSelf);
			Assert.False(icon.Find("_tournamentAll").gameObject.activeSelf);
		}

		[Fact]
		public void TournamentPointsOfALevelFlyInOnce()
		{
			// The fly-in shows the added points once and is gone a second later; playing it again
			// without new points shows nothing.
			GameUI.SetAddedTPointsCount(12);
			GameUI.PlayTPointsAnim();
			Assert.Contains("TPointsFlyText(Clone): +12", Run("frames 1"));
			Assert.DoesNotContain("+12", Run("wait 1"));

			GameUI.PlayTPointsAnim();
			Assert.DoesNotContain("TPointsFlyText", Run("frames 1"));
		}

		[Fact]
		public void TheRewardBubbleListsItsRewardsAndClosesOnAClick()
		{
			DetailRewardPopUp bubble = UIMainController.Instance.GetWindow<DetailRewardPopUp>("DetailRewardPopUp");
			// Two rewards are given, yet exactly one UIRewardItem is built, and the bubble is 240
			// wide and placed at the button's position.
			var reward = new M3TournamentReward { rewards = new[] { new RewardData { type = RewardType.LivesRefill, amount = 3 }, new RewardData { type = RewardType.Coins, amount = 50 } } };
			RectTransform button = new GameObject("RewardButton").AddComponent<RectTransform>();
			button.position = new Vector3(30, 20, 0);
			bubble.SetData(reward, button);
			bubble.OpenWindow();

			Assert.Contains("[DetailRewardPopUp] amountText: 3", Run("frames 1"));
			Assert.Equal(240f, bubble.bg.rect.width);
			Assert.Equal(new Vector3(30, 20, 0), bubble.bg.localPosition);
			Assert.Single(bubble.rewardsRoot.GetComponentsInChildren<UIRewardItem>());

			// A pointer press closes the bubble within two frames and clears its reward items.
			Host.SetPointer(Vector3.zero, true);
			Assert.DoesNotContain("[DetailRewardPopUp]", Run("frames 2"));
			Assert.Equal(0, bubble.rewardsRoot.childCount);
		}

		[Fact]
		public void TheBoosterPanelHiddenFromTheHudStaysHidden()
		{
			StartLevel();

			// Hidden after the level has started, the booster panel must not come back during the
			// following wait.
			HUDController.Instance.HideBoosterPanel();

			Assert.DoesNotContain("<Hammer>", Run("wait 1"));
		}

		[Fact]
		public void TheComboPopupShowsWhereTheChainWas()
		{
			// The expected spot is the chain's world point through the UI camera with z set to 0,
			// as the popup places itself.
			Vector3 spot = UIMainController.Instance.GetUICamera().WorldToScreenPoint(new Vector3(2, 3, 0));
			spot.z = 0f;

			HUDController.Instance.ShowExplosionChainPopup(new Vector3(2, 3, 0), 3);

			Assert.Equal(spot, UnityEngine.Object.FindObjectOfType<UIExplosionChainPopupTween>().transform.position);
		}

		[Fact]
		public void TheMatch3PopupsRootPutsItselfFirst()
		{
			// Sibling index 0 makes the popups root the first child of its parent.
			Assert.Equal(0, UIMainController.Instance.GetWindow("Match3PopupsRoot").transform.GetSiblingIndex());
		}

		[Fact]
		public void TheCutOutLetsClicksThroughOnlyInsideItsHole()
		{
			// Without a hole every point is a valid raycast target; once SetTargetRect sets the
			// hole, a point inside it (5,5) lets the click through and a point outside (15,5) is
			// caught.
			CutOutImage image = new GameObject("Overlay").AddComponent<CutOutImage>();
			image.gameObject.AddComponent<RectTransform>();
			Assert.True(image.IsRaycastLocationValid(new Vector2(5, 5), null));

			image.SetTargetRect(new Rect(0, 0, 10, 10));

			Assert.False(image.IsRaycastLocationValid(new Vector2(5, 5), null));
			Assert.True(image.IsRaycastLocationValid(new Vector2(15, 5), null));
		}
	}
}
