using System.IO;
using System.Linq;
using Core.InputModule.GameHandlers;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The hammer and swap boosters, their purchase and the level HUD.
	/// </summary>
	[Collection("engine")]
	public class BoosterTests : GameTest
	{
		static GameController Game => GameController.Instance;
		/// <summary>
		/// Booster prices come from the shipped game settings, so the tests read them rather than
		/// fixing numbers.
		/// </summary>
		static int Price(BoosterType type) => ResourceManager.GetGameSettings().GetBoosterPrice(type);

		/// <summary>
		/// A level at the given level number, from the shipped levels.
		/// </summary>
		string StartLevelAt(int level)
		{
			// Each completion moves one level on without stars. From level 1, reaching level 2
			// takes one pass, and a level already at or past the target takes none.
			for (int i = Game.GetMatch3Level(); i < level; i++) Game.CompleteMatch3Level(0, 0, false);
			return StartLevel();
		}

		[Fact]
		public void TheHammerSmashesTheTappedChipAndIsSpentWithoutAMove()
		{
			StartLevel();
			// The hammer button spends BoosterType.Broom, so hammers are added under that type.
			Game.AddBooster(BoosterType.Broom, 2);
			string screen = Run("click Hammer");
			Assert.Contains("HammerSelected: selected | HammerCount: 2", screen);
			Assert.Contains("BlackCarpet: board dimmed", screen);
			Assert.NotNull(ControlAssistant.Instance.GetCurrentVisitor<HammerHandlerVisitor>());
			Chip chip = FieldAssistant.Instance.GetSlot(2, 2).GetChip();

			screen = Run("tap 2 2", "wait 2");

			Assert.NotSame(chip, FieldAssistant.Instance.GetSlot(2, 2).GetChip());
			Assert.True(Chip(2, 2) >= 0, "the column refills");
			// 12 is this level's starting move count, as the HUD test shows, so the smash spent no
			// move.
			Assert.Contains("movesText: 12", screen);
			Assert.Contains("HammerCount: 1", screen);
			Assert.DoesNotContain("selected", screen);
			Assert.DoesNotContain("board dimmed", screen);
			Assert.True(ControlAssistant.Instance.IsCurrentHandlerDefault());
			// The spent hammer must also reach the save file, not just the HUD.
			Assert.Contains("\"Broom\": 1", File.ReadAllText(Path.Combine(Application.persistentDataPath, "SavesData.json")));
		}

		[Fact]
		public void TheSwapBoosterShowsTheMaskAndSwapsANeighbourWithoutAMatchOrAMove()
		{
			StartLevelAt(2);
			Game.AddBooster(BoosterType.Swap, 1);
			Run("click Swap");
			int a = Chip(2, 2), b = Chip(3, 2);

			// The first tap shows the mask around the chosen chip. The second tap picks the
			// neighbour.
			Assert.Contains("[Match3Window] SwapMask4(Clone): cross", Run("tap 2 2"));
			string screen = Run("tap 3 2", "wait 1");

			Assert.Equal((b, a), (Chip(2, 2), Chip(3, 2)));
			// 20 is the move count at level 2's start, so the swap cost no move.
			Assert.Contains("movesText: 20", screen);
			Assert.Contains("SwapPlus: +", screen);
			Assert.DoesNotContain("SwapMask", screen);
			Assert.Equal(0, Game.GetBoosterCount(BoosterType.Swap));
			Assert.True(ControlAssistant.Instance.IsCurrentHandlerDefault());
		}

		[Fact]
		public void TheSwapBoosterMovesABombIntoAnEmptySlotWithoutSettingItOff()
		{
			Game.CompleteMatch3Level(0, 0, false);
			StartLevel("engine");
			Game.AddBooster(BoosterType.Broom, 1);
			Game.AddBooster(BoosterType.Swap, 1);
			// The hammer smashes the chip at 3 4 first. The swap then moves the chip from 2 4
			// there, and that chip must still be a Bomb afterwards.
			Run("click Hammer", "tap 3 4", "wait 2");

			Run("click Swap", "swap 2 4 3 4", "wait 3");

			Assert.IsType<Bomb>(FieldAssistant.Instance.GetSlot(3, 4).GetChip());
		}

		[Fact]
		public void APressAwayFromTheChosenChipClosesTheSwapBoosterWithoutSpendingIt()
		{
			StartLevelAt(2);
			Game.AddBooster(BoosterType.Swap, 1);
			int a = Chip(0, 0), b = Chip(3, 3);

			// 3 3 is not next to 0 0, so this tap closes the booster instead of swapping.
			string screen = Run("click Swap", "tap 0 0", "tap 3 3", "wait 1");

			Assert.Equal((a, b), (Chip(0, 0), Chip(3, 3)));
			Assert.Contains("SwapCount: 1", screen);
			Assert.DoesNotContain("SwapMask", screen);
			Assert.False(Game.IsBoosterSelected(BoosterType.Swap));
			Assert.True(ControlAssistant.Instance.IsCurrentHandlerDefault());
		}

		[Fact]
		public void AHammerSelectedAsThePauseClosesDoesNotSmash()
		{
			StartLevel();
			Game.AddBooster(BoosterType.Broom, 2);

			// Hammer is clicked while the pause window is open, so it must not select, and the
			// later tap spends nothing.
			Run("click Pause", "click Hammer");
			Assert.True(ControlAssistant.Instance.IsCurrentHandlerDefault());

			Assert.Contains("HammerCount: 2", Run("tap 3 3", "wait 2"));
		}

		[Fact]
		public void SelectingOneBoosterDeselectsTheOtherAndASecondClickDeselects()
		{
			Assert.Contains("HammerPlus: + | SwapPlus: +", StartLevelAt(2));
			Game.AddBooster(BoosterType.Broom, 1);
			Game.AddBooster(BoosterType.Swap, 1);

			Run("click Hammer");
			Assert.Contains("SwapSelected: selected", Run("click Swap"));
			Assert.False(Game.IsBoosterSelected(BoosterType.Broom));
			Assert.NotNull(ControlAssistant.Instance.GetCurrentVisitor<SwapBoosterHandlerVisitor>());
			// Pause is blocked while a booster is selected and comes back when none is.
			Assert.False(HUDController.Instance.PauseButton.interactable);

			string screen = Run("click Swap");

			Assert.Contains("HammerCount: 1 | SwapCount: 1", screen);
			Assert.DoesNotContain("selected", screen);
			Assert.True(ControlAssistant.Instance.IsCurrentHandlerDefault());
			Assert.True(HUDController.Instance.PauseButton.interactable);
		}

		[Fact]
		public void ALockedBoosterTellsTheLevelItOpensAt()
		{
			Assert.Contains("SwapLock: locked", StartLevel());
			Game.AddBooster(BoosterType.Swap, 1);

			string screen = Run("click Swap");

			int level = ResourceManager.GetGameSettings().GetBoosterMinMatch3Level(BoosterType.Swap);
			// The lock notice only makes sense if the swap booster opens after the first level.
			Assert.True(level > 1);
			Assert.Contains("[AvailPopUp] textElement: Available from level " + level + " | <Close>", screen);
			Assert.False(Game.IsBoosterSelected(BoosterType.Swap));
			Assert.DoesNotContain("[AvailPopUp]", Run("click Close"));
		}

		[Fact]
		public void OutOfHammersTheBuyWindowSellsThemForCoins()
		{
			StartLevel();
			int price = Price(BoosterType.Broom);
			// Exactly enough for two hammers. After Plus raises the quantity from 1 to 2, Buy
			// leaves 0 coins.
			Game.AddCoins(2 * price);
			Assert.Contains("[BuyBooster] BroomIcon(Clone): Broom | CoinsCount: " + price + " | _counterTextElement: 1", Run("click Hammer"));
			Assert.Contains("CoinsCount: " + 2 * price + " | _counterTextElement: 2", Run("click Plus"));

			string screen = Run("click Buy");

			Assert.DoesNotContain("[BuyBooster]", screen);
			Assert.Contains("coinsCountTextElement: 0", screen);
			Assert.Contains("HammerCount: 2", screen);
			Assert.False(Game.IsBoosterSelected(BoosterType.Broom));
		}

		[Fact]
		public void TheQuantityStaysBetweenOneAndNinetyNineAndClosingBuysNothing()
		{
			StartLevel();
			Game.AddCoins(1000);
			// Minus at 1 keeps the quantity at 1.
			Assert.Contains("_counterTextElement: 1", Run("click Hammer", "click Minus"));
			UIBuyBoosterWindow window = UIMainController.Instance.GetWindow<UIBuyBoosterWindow>("BuyBooster");
			// 120 additions stop at 99, so the price shown is 99 times one hammer.
			for (int i = 0; i < 120; i++) window.AddBooster();
			Assert.Contains("CoinsCount: " + 99 * Price(BoosterType.Broom) + " | _counterTextElement: 99", Run("frames 1"));

			string screen = Run("click Close");

			// Closing the window keeps both the hammer count and the 1000 coins.
			Assert.Equal((0, 1000), (Game.GetBoosterCount(BoosterType.Broom), Game.GetCoins()));
			Assert.DoesNotContain("[BuyBooster]", screen);
			Assert.Contains("HammerPlus: +", screen);
		}

		[Fact]
		public void WithoutCoinsTheBankOpensAndThePurchaseIsTriedAgainWhenItCloses()
		{
			StartLevel();
			// With no coins, Buy closes the window and opens the bank.
			string screen = Run("click Hammer", "click Buy");
			Assert.Contains("[BankPopup]", screen);
			Assert.DoesNotContain("[BuyBooster]", screen);
			// Exactly one hammer's price. Closing the bank retries the purchase, which leaves 0
			// coins.
			Game.AddCoins(Price(BoosterType.Broom));

			screen = Run("click Close");

			Assert.Equal((1, 0), (Game.GetBoosterCount(BoosterType.Broom), Game.GetCoins()));
			Assert.Contains("HammerCount: 1", screen);
		}

		[Fact]
		public void TheHudShowsTheTasksThenTheLevelAndThePauseHidesTheBoosters()
		{
			Run("click Play");
			// The first Play leaves the main screen and the second starts the level. The task
			// panel shows before the HUD, which is complete 3 seconds in.
			string screen = Run("click Play", "wait 0.6");
			Assert.Contains("[TaskPanel] TaskText: CollectCherry | Counter: 10", screen);
			Assert.DoesNotContain("movesText", screen);

			screen = Run("wait 2.4");

			Assert.Contains("[HUD] heartsCountTextElement: 5 | heartsTimerTextElement: Full | coinsCountTextElement: 0 | starsCounterTextElement: 0 | levelText: 1 | movesText: 12", screen);
			Assert.Contains("_specialCounter: 10", screen);
			Assert.DoesNotContain("[TaskPanel]", screen);
			Assert.DoesNotContain("<FinishButton>", screen);
			// The first Pause hides the booster buttons and the second brings them back.
			Assert.DoesNotContain("<Hammer>", Run("click Pause", "wait 0.5"));
			Assert.Contains("<Pause> | <Hammer> | <Swap>", Run("click Pause", "wait 0.5"));
		}

		/// <summary>
		/// Runs the body with the settings that show the debug finish button, and puts them back after.
		/// </summary>
		static void WithFinishButton(System.Action body)
		{
			GeneralSettings settings = ResourceManager.GetGeneralSettings();
			// The settings object is shared by every test. The finally puts these three values
			// back even when an assertion inside the body throws.
			var saved = (settings.environment, settings.DebugMode, settings.enableM3ForceFinishButton);
			try
			{
				(settings.environment, settings.DebugMode, settings.enableM3ForceFinishButton) = (GeneralSettings.Environment.Development, true, true);
				body();
			}
			finally
			{
				(settings.environment, settings.DebugMode, settings.enableM3ForceFinishButton) = saved;
			}
		}

		[Fact]
		public void TheDebugFinishButtonShowsWhenTheSettingsAllowAndFinishesTheLevel()
		{
			WithFinishButton(() =>
			{
				Assert.Contains("<FinishButton>", StartLevel());

				string screen = Run("click FinishButton", "wait 10");

				Assert.Contains("[LevelComplete]", screen);
			});
		}

		[Fact]
		public void TheDebugFinishButtonOnATimeLevelGivesNoPointsForItsMoves()
		{
			WithFinishButton(() =>
			{
				Game.CompleteMatch3Level(0, 0, false);
				Game.CompleteMatch3Level(0, 0, false);
				// With two levels completed the player is on the third, and the limit is set to 3
				// here.
				ResourceManager.GetGameSettings().playableLevelsLimit = 3;
				StartLevel("engine");

				Assert.Contains("[LevelComplete]", Run("click FinishButton", "wait 10"));
				// The forced finish on this time level must add no tournament points for the moves
				// left.
				Assert.Equal(0, SessionAssistant.logic.TournamentPoints);
			});
		}

		[Fact]
		public void TheComboPopupShowsItsLengthAndGoesAway()
		{
			StartLevel();
			// A chain of 3 shows as "BoomX3".
			HUDController.Instance.ShowExplosionChainPopup(Vector3.zero, 3);
			Run("frames 1");
			UIExplosionChainPopupTween popup = Object.FindObjectsOfType<UIExplosionChainPopupTween>().Single();
			Assert.Equal("BoomX3", popup.GetComponent<TMPro.TMP_Text>().text);

			Run("wait 1");

			// The comparison uses == rather than Assert.Null, so UnityEngine.Object's equality
			// operator decides whether the popup is gone.
			Assert.True(popup == null);
		}

		[Fact]
		public void TheBoosterUnlockedNoticeShowsTheBoosterAndClosesWithItsCallback()
		{
			var window = UIMainController.Instance.GetWindow<UIBoosterUnlockedWindow>("BoosterUnlocked");
			PopupCallbackParameters result = null;
			window.SetData(BoosterType.Broom);
			// The second SetData replaces the first, so the window shows Swap.
			window.SetData(BoosterType.Swap).OpenPopup(p => result = p);
			Assert.Contains("[BoosterUnlocked] SwapIcon(Clone): Swap | <Continue>", Run("frames 1"));

			string screen = Run("click Continue");

			Assert.Equal(PopupCallbackType.Accepted, result.CallbackType);
			Assert.DoesNotContain("[BoosterUnlocked]", screen);
		}
	}
}
