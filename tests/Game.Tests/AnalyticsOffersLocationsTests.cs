/*
 * Plays scripted sessions through the command runner of the GameTest base (Run, StartLevel,
 * FindMove, Restart) and checks what the game records: events in BackOffice.SentEvents and
 * AppsFlyer.TrackedEvents, coin and booster counts, offer availability and saved building
 * progress. Some tests must set state before acting, such as adding coins before a purchase or
 * switching the store to fake mode before the offers are parsed again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using BackOfficeSDK;
using Match3Engine;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Level analytics, special offers, the garden's location and the platform's messages.
	/// </summary>
	[Collection("engine")]
	public class AnalyticsOffersLocationsTests : GameTest
	{
		/// <summary>
		/// Takes the newest event of that name; Last throws when none was sent, so a missing event
		/// fails the test with an exception, not an assertion.
		/// </summary>
		static Dictionary<string, object> Sent(string eventName)
		{
			return BackOffice.SentEvents.Last(e => e.Key == eventName).Value;
		}

		void PlayUntilTheBoardCloses(int colour)
		{
			// At most five swaps, so a board that never closes cannot hang the test; the loop goes
			// on only while GetSlot(0, 0) still tests true.
			for (int i = 0; i < 5 && FieldAssistant.Instance.GetSlot(0, 0); i++)
			{
				var (x, y, x2, y2) = FindMove(colour);
				Run($"swap {x} {y} {x2} {y2}", "wait 4");
			}
		}

		[Fact]
		public void AWonLevelReportsItsStartAndEndToTheAnalyticsServices()
		{
			StartLevel("win");
			PlayUntilTheBoardCloses(0);

			// Numbers in an event are expected as boxed longs: Assert.Equal compares as object
			// here, so 1L matches and a boxed int 1 would not.
			Assert.Equal(1L, Sent("level_start")["level"]);
			Assert.Equal("main_level", Sent("level_start")["source"]);
			var end = Sent("level_complete");
			Assert.Equal(1L, end["success"]);
			Assert.Equal(44L, end["coins_earned"]);
			Assert.Equal(1L, end["moves_spent"]);
			Assert.Equal(1L, end["type_id"]);
			Assert.Contains(AppsFlyer.TrackedEvents, e => e.Key == "level_complete");
		}

		[Fact]
		public void ALostLevelReportsTheMovesBoughtAndTheTriesAtItsEnd()
		{
			StartLevel("lose");
			PlayUntilTheBoardCloses(1);
			// Coins are added before BuyMoves so that the 900-coin refill can be paid before the
			// second play.
			GameController.Instance.AddCoins(1000);
			Run("click BuyMoves", "wait 1");
			Assert.Equal(900L, Sent("turns_refill")["price"]);
			PlayUntilTheBoardCloses(1);

			Run("click GiveUp", "wait 1");

			var end = Sent("level_fail");
			Assert.Equal(0L, end["success"]);
			Assert.Equal(1L, end["refills"]);
			Assert.Equal(1L, end["tries"]);
			Assert.Equal(900L, end["coins_spent"]);
			Assert.Equal(1L, end["moves_spent"]);
			Assert.Equal(5L, end["add_moves_spent"]);
		}

		[Fact]
		public void SendersPassEachEventOnWithOnlyItsOwnParameters()
		{
			// Cleared first so that Assert.Single below sees only what this sender sent.
			BackOffice.SentEvents.Clear();
			var delayed = new List<AnalyticsDelayedEvent>();
			var sender = new CompositeEventSender(new BoEventSender(false), new AnalyticsDelayedEventSender(delayed.Add));

			// A parameter goes with the next Send only: "a" travels with "first" and is gone by
			// "second", which carries just "b". IgnoreBackOffice keeps "first" from the back
			// office, yet the delayed sender still gets it and records the filter.
			sender.AddParam("a", 1);
			sender.Send("first", AnalyticsSenderFilter.IgnoreBackOffice);
			sender.AddParam("b", "x");
			sender.Send("second");

			var sent = Assert.Single(BackOffice.SentEvents);
			Assert.Equal("second", sent.Key);
			Assert.Equal(new Dictionary<string, object> { ["b"] = "x" }, sent.Value);
			Assert.Equal(new[] { "first", "second" }, delayed.Select(e => e.EventName));
			Assert.Equal(AnalyticsSenderFilter.IgnoreBackOffice, delayed[0].Filter);
			// Integer parameters land in DictInts, so "first" has one entry (a = 1) while
			// "second", with only a string, has none.
			Assert.Equal(1, Assert.Single(delayed[0].DictInts).Value);
			Assert.Null(delayed[1].DictInts);
		}

		const string CoinOffer = "{\"id\":\"starter\",\"type\":\"game\",\"previousPrice\":\"300\",\"price\":\"150\",\"locations\":[\"Garden\"]," +
			"\"rewards\":[{\"id\":\"BoosterSwap\",\"amount\":3}]}";

		[Fact]
		public void ACoinOfferOpensTheBankWithoutEnoughCoinsAndComesBackToBeBought()
		{
			// The player starts with no coins, so using the offer opens the bank; the 200 coins
			// added later pay the price of 150 and leave 200 − 150 = 50.
			var offer = SpecialOffer.CreateSpecialOfferByJSON(JSONNode.Parse(CoinOffer));
			offer.Use();
			Assert.Contains("[BankPopup]", Run("frames 1"));

			string screen = Run("click BankPopup/Close");
			Assert.Contains("[SpecialOfferPopup] oldPriceText: 300 | newPriceText: 150", screen);
			GameController.Instance.AddCoins(200);
			screen = Run("click Buy");

			Assert.DoesNotContain("[SpecialOfferPopup]", screen);
			Assert.Contains("coinsCountTextElement: 50 |", screen);
			Assert.Equal(50, GameController.Instance.GetCoins());
			Assert.Equal(3, GameController.Instance.GetBoosterCount(BoosterType.Swap));
			Assert.Equal("starter", Sent("special_offer_purchase")["offer_id"]);
		}

		[Fact]
		public void ACombinedOfferIsAvailableWhileTheStoreSellsAPackNotYetBought()
		{
			var json = JSONNode.Parse("{\"offers\":[{\"id\":\"spring\",\"type\":\"combined\",\"locations\":[\"Garden\"],\"group\":[" +
				"{\"productId\":\"pack_a\",\"rewards\":[{\"id\":\"Coins\",\"amount\":500}]},{\"productId\":\"pack_b\"}]}]}");
			// Parsed without the fake store, the offer is unavailable; only after
			// useFakeStoreAlways is set and the JSON parsed again does it become available.
			GameController.Instance.SpecialOffers.InitByJSON(json);
			var offer = (CombinedSpecialOffer)GameController.Instance.SpecialOffers.Offers[0];
			Assert.False(offer.IsAvailableOnLocation(SpecialOfferLocation.Garden));

			StandardPurchasingModule.Instance().useFakeStoreAlways = true;
			GameController.Instance.SpecialOffers.InitByJSON(json);
			offer = (CombinedSpecialOffer)GameController.Instance.SpecialOffers.Offers[0];
			Assert.Equal("spring_1", offer.miniPacks[1].Id);
			Assert.True(offer.IsAvailableOnLocation(SpecialOfferLocation.Garden));
			// The offer stays available while one pack is unbought and goes away once both are
			// used; only pack_a carries a reward, hence the 500 coins.
			offer.miniPacks[0].Use();
			Assert.True(offer.IsAvailableOnLocation(SpecialOfferLocation.Garden));
			offer.miniPacks[1].Use();

			Assert.False(offer.IsAvailableOnLocation(SpecialOfferLocation.Garden));
			Assert.Equal(500, GameController.Instance.GetCoins());
			Assert.Equal(2, StorageController.Instance.IAPHistory.DepositsBeforeLevel);
			Assert.Equal("pack_b", Sent("purchase")["product_id"]);
			Assert.DoesNotContain(AppsFlyer.TrackedEvents, e => e.Key == "af_purchase");
		}

		[Fact]
		public void AStoreOfferForSegmentsIsAvailableOnlyToPlayersInOne()
		{
			StandardPurchasingModule.Instance().useFakeStoreAlways = true;
			// The offer lists an undefined segment and "veterans" (min level 3); it is off at the
			// starting level and on once Match3Level reaches exactly 3, with no new parse.
			GameController.Instance.SpecialOffers.InitByJSON(JSONNode.Parse("{\"segments\":[{\"id\":\"veterans\",\"minLevel\":3}]," +
				"\"offers\":[{\"id\":\"vip\",\"type\":\"advanced\",\"productId\":\"vip\",\"locations\":[\"Garden\"],\"segments\":[\"unknown\",\"veterans\"]}]}"));
			var offer = GameController.Instance.SpecialOffers.Offers[0];
			Assert.False(offer.IsAvailableOnLocation(SpecialOfferLocation.Garden));

			StorageController.Instance.SavesData.Progress.Match3Level = 3;

			Assert.True(offer.IsAvailableOnLocation(SpecialOfferLocation.Garden));
		}

		[Fact]
		public void LocationAssetsLoadBehindTheLoadingScreenAndThenRaiseTheTrigger()
		{
			var locations = GameController.Instance.Locations;
			Assert.False(locations.IsApplied);
			// A fresh temp folder holding only an empty location_garden folder serves as the
			// bundle root.
			string root = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "location_garden"));
			AssetBundlesLoader.Instance.bundlesRoot = root;
			int raised = 0;
			GameController.Instance.OnLocationAssetsLoad += () => raised++;

			locations.LoadLocationAssets();
			// Right after the call the loading screen is up and actions are paused; one frame
			// later both are undone, the trigger has fired once and the location is applied.
			Assert.Contains("[BundlesLoadingScreen]", Run());
			Assert.True(ActionManager.Instance.IsPaused);
			string screen = Run("frames 1");

			Assert.DoesNotContain("[BundlesLoadingScreen]", screen);
			Assert.Equal(1, raised);
			Assert.False(ActionManager.Instance.IsPaused);
			Assert.True(locations.IsApplied);
			Assert.True(UnityEngine.Object.FindObjectOfType<SceneVariantComponent>().appliedVariant.activeSelf);
			Assert.Equal("House", locations.GetBuildingByName("house").GameObject.name);
		}

		[Fact]
		public void ABuildingSkinProgressesUpToItsStepsAndIsSaved()
		{
			// Four red steps leave red at 3 in the save and the gold step adds nothing; Restart
			// makes the check read what was saved.
			for (int i = 0; i < 4; i++)
			{
				GameController.Instance.Locations.ProgressBuilding("house", "red");
			}
			GameController.Instance.Locations.ProgressBuilding("house", "gold");

			Restart();
			Assert.Equal(new Dictionary<string, int> { ["red"] = 3 }, StorageController.Instance.SavesData.Buildings[1]);
		}

		[Fact]
		public void ALocationShadowFadesItsSpritesAndComesBackToWhite()
		{
			var sprite = UnityEngine.Object.FindObjectOfType<BuildingGameObject>().GetComponent<SpriteRenderer>();

			// Shadowing tints the building sprite to grey 0.5 within one wait; lifting it returns
			// the tint to white.
			GameController.Instance.Locations.ChangeLocationShadow("garden", true);
			Run("wait 1");
			Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), sprite.color);
			GameController.Instance.Locations.ChangeLocationShadow("garden", false);
			Run("wait 1");

			Assert.Equal(Color.white, sprite.color);
		}

		[Fact]
		public void AMemoryWarningFromThePlatformIsReported()
		{
			Run("message MemoryWarningHandler ReceiveMemoryWarning low");

			Assert.Contains(BackOffice.SentEvents, e => e.Key == "memory_warning");
		}
	}
}
