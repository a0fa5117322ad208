/*
 * Builds rewards in several ways: from their own classes, from RewardType, from RewardData, from
 * JSON lists and from the old format. The tests grant them and check the result through
 * GameController, MagicBox and the save, and they also check labels, coin values, eligibility and
 * the two kinds of reward pack. FillCatalog adds the catalog entries that these grants and lookups
 * need. The mail tests run MailSystem: adding, opening, queuing and claiming mail, and keeping the
 * mail notice in step with the mailbox. Where a test calls StorageController.Instance.Load before
 * its checks, the values come from what was written to the save and not only from memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Characters;
using Assets.Scripts.Core;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Rewards and mail on a game started by the scene builder: rewards built from their data, granted
	/// into GameController and the save, labelled, packed; mails read from src/Resources/mails.xml.
	/// </summary>
	[Collection("engine")]
	public class RewardsTests : GameTest
	{
		static GameController Game => GameController.Instance;
		static SavesData Saves => StorageController.Instance.SavesData;

		/// <summary>
		/// The catalog entries that the shipped mails name.
		/// </summary>
		static void FillCatalog()
		{
			// Without these entries, the unlock checks and skin lookups below would have nothing
			// in MagicBox to find.
			var box = Game.MagicBox;
			box.Pets.Add(new AnimalCollectionElement { Id = "cat", DefaultSkinId = "cat_default" });
			box.PetSkins.Add(new AnimalSkinCollectionElement { Id = "cat_default" });
			box.PetSkins.Add(new AnimalSkinCollectionElement { Id = "cat_black" });
			box.CharacterSkins.Add(new AnimalSkinCollectionElement { Id = "dress_red" });
			box.ShopElements.Add(new ShopElement { Id = "bench" });
			box.Plants.Add(new PlantElement { Id = "orchard" });
		}

		[Fact]
		public void AMailIsAddedOpenedClaimedAndItsRewardsShowOnGameUIAndInTheSave()
		{
			var mails = new MailSystem();
			mails.AddMail("welcome");
			Assert.Equal(new[] { "welcome" }, mails.GetMailIds());
			PopupCallbackParameters result = null;
			// The callback keeps the popup's parameters; their CustomData carries the Mail that
			// the test then claims itself.
			mails.AddMailAndOpen(mails.GetMailById("welcome"), p => result = p);
			Assert.Contains("coins 100, keys 3, FrendiesUI 5", Run("frames 1"));

			string screen = Run("click _claimButton");
			Assert.Equal(PopupCallbackType.Accepted, result.CallbackType);
			mails.ClaimMail((Mail)result.CustomData);
			screen = Run("frames 1");

			int coins = Game.GetCoins();
			Assert.InRange(coins, 110, 120);
			Assert.Contains("coinsCountTextElement: " + coins, screen);
			// The mail's keys show on the stars counter.
			Assert.Contains("starsCounterTextElement: 3", screen);
			Assert.Contains("frendiesCounterTextElement: 5", screen);
			// After a reload, the mailbox is empty and the coin total is read back from the saved
			// progress.
			StorageController.Instance.Load();
			Assert.Empty(Saves.GetMailIds());
			Assert.Equal(coins, Saves.Progress.Coins);
		}

		[Fact]
		public void ClaimedMailsGrantEveryKindTheyHoldIntoTheSave()
		{
			FillCatalog();
			var mails = new MailSystem();
			foreach (string id in new[] { "lives", "collection", "garden", "boosters" })
			{
				// The true flag lets the claim go through even though the mail was never added to
				// the mailbox, as in the test of instant claims at the end of this file.
				mails.ClaimMail(mails.GetMailById(id), true);
			}

			StorageController.Instance.Load();
			Assert.Equal(6, Saves.Progress.Hearts);
			Assert.False(Game.CanSubstractHeart());
			Assert.InRange(Game.GetTimeLeftNotLoseHearts(), 5300, 5400);
			Assert.Contains("infinite_lives", Saves.ScheduledFUE);
			Assert.Equal(2, Game.GetBoosterCount(BoosterType.Broom));
			Assert.Equal(1, Game.GetBoosterCount(BoosterType.IcecreamBox));
			Assert.Equal("cat_black", Saves.Characters["cat"]);
			Assert.False(Game.MagicBox.GetPetAnimalByName("cat").Locked);
			Assert.False(Game.MagicBox.GetPetSkinById("cat_default").Locked);
			Assert.False(Game.MagicBox.GetCharacterSkinById("dress_red").Locked);
			Assert.False(Game.MagicBox.GetShopElementById("bench").Locked);
			Assert.True(Saves.Progress.CheckUINotificationFlags(UINotificationsFlags.NewShopItem));
			Assert.Equal(1, Saves.Buildings[1]["red"]);
			Assert.Equal("blue", Saves.BuildingSkins[1]);
			Assert.Equal(1, Saves.FreeSpins["daily"]);
			Assert.Equal(25, Saves.Progress.Coins);
		}

		[Fact]
		public void RewardsMadeByTheirOwnClassesAreGranted()
		{
			FillCatalog();
			// ReceiveAllRewards grants everything first, and InvokeAllPostActions then runs the
			// follow-up steps, such as putting on a skin.
			var list = new RewardsList(new List<BaseReward>
			{
				new BoostsPackReward(new List<BoosterReward> { new BoosterReward(BoosterType.Swap, RewardType.BoosterSwap, 2) }),
				new SimpleAnimalReward("cat"), new DressReward("dress_red"), new BuildingReward("orchard"),
				new CustomizationReward("house", "blue"), new GameResourceReward(GameResourceType.Frendies, RewardType.Frendies, 4),
				new QuestEnabledReward("q1"),
			});

			list.ReceiveAllRewards("test");
			list.InvokeAllPostActions();

			Assert.Equal(2, Game.GetBoosterCount(BoosterType.Swap));
			// A bare animal reward gives the pet the DefaultSkinId from its catalog entry, here
			// cat_default.
			Assert.Equal("cat_default", Saves.Characters["cat"]);
			Assert.False(Game.MagicBox.GetCharacterSkinById("dress_red").Locked);
			Assert.False(Game.MagicBox.GetPlantElementByName("orchard").Locked);
			// The house customization is stored under key 1 of BuildingSkins.
			Assert.Equal("blue", Saves.BuildingSkins[1]);
			Assert.Equal(4, Game.GetFrendies());
		}

		[Fact]
		public void ABuildingSkinReachedStepByStepIsGivenAndPutOnByThePostAction()
		{
			var skin = new SimpleCustomizationReward("house", "red");

			skin.ReceiveReward();
			// Receiving the skin alone does not set it; the post action is what writes red into
			// BuildingSkins.
			skin.DoPostAction();

			Assert.Equal("red", Saves.BuildingSkins[1]);
		}

		[Fact]
		public void RewardsAreBuiltFromTypeRewardDataJsonAndTheOldFormat()
		{
			Assert.IsType<SimpleDressReward>(BaseReward.CreateRewardByType(RewardType.Dress, 1, "x", "dress_red"));
			Assert.IsType<SimpleCustomizationReward>(BaseReward.CreateRewardByType(RewardType.BuildingCustomization, 1, "house", "blue"));
			Assert.Equal(BoosterType.TripleAndDouble, ((BoosterReward)BaseReward.CreateRewardByType(RewardType.BoosterTripleAndDouble, 2)).GetBoosterType());
			// A ShopItem type given only an amount becomes a CoinsReward with that amount (7); a
			// shop item comes out only when RewardData carries an itemId.
			var fallback = BaseReward.CreateRewardByType(RewardType.ShopItem, 7);
			Assert.IsType<CoinsReward>(fallback);
			Assert.Equal(7, fallback.GetAmount());
			Assert.IsType<ShopReward>(BaseReward.CreateRewardByRewardData(new RewardData { type = RewardType.ShopItem, itemId = "bench" }));

			// Entries are read under the key "reward", and their analytics names are joined with
			// commas; the broom entry with amount 3 gives booster_broom_3.
			var json = new RewardsList(JSONNode.Parse("[{\"reward\":\"boosterBROOM\",\"amount\":3},{\"reward\":\"roulettespin\",\"itemId\":\"daily\"},{\"reward\":\"keys\"}]").AsArray, "reward");
			Assert.Equal("booster_broom_3,roulette_daily,keys", json.GetFullAnalyticsName());
			var old = new RewardsList(new[] { new RewardDataOldFormat { id = RewardType.InfiniteLives, amount = 90 } });
			// Old-format infinite lives of 90 give the analytics name infinite_lives_90m.
			Assert.Equal("infinite_lives_90m", old.GetFullAnalyticsName());
			// A reward name that is not recognised makes the constructor throw instead of being
			// skipped.
			Assert.Throws<ArgumentException>(() => new RewardsList(JSONNode.Parse("[{\"id\":\"Gems\",\"amount\":1}]").AsArray));
		}

		[Fact]
		public void EligibilityFollowsWhatThePlayerOwnsAndLabelsFollowTheKind()
		{
			FillCatalog();
			var pet = new AnimalReward("cat");
			var skin = new PetSkinReward("cat", "cat_black");
			var lot = new ShopReward("bench");
			// Eligibility follows ownership: a pet not yet owned can come from DCh, while its skin
			// cannot come from the roulette until the pet is owned; a shop item is eligible only
			// if its id is in the catalog.
			Assert.True(pet.IsReceivableFromDCh());
			Assert.False(skin.IsReceivableFromRoulette());
			Assert.True(lot.IsReceivableFromRoulette());
			Assert.False(new ShopReward("nothing").IsReceivableFromRoulette());
			Assert.False(new CustomizationReward("house", "blue").IsReceivableFromDCh());

			// After the pet and the bench are owned, the checks below flip, and the pet's skin
			// becomes eligible for the roulette.
			pet.ReceiveReward();
			lot.ReceiveReward();
			Assert.False(pet.IsReceivableFromRoulette());
			Assert.True(skin.IsReceivableFromRoulette());
			Assert.False(lot.IsReceivableFromRoulette());

			var broom = new BoosterReward(BoosterType.Broom, RewardType.BoosterBroom, 3);
			// Three brooms are valued at 300 coins, which is 100 for each booster.
			Assert.Equal(300, broom.GetCoinsValue());
			Assert.Equal("3x", broom.GetUITextForFriendInvitation());
			Assert.Equal("booster_broom", broom.GetUIPrefabNameSpecialOffers());
			Assert.Equal("", new CoinsReward(1).GetUIText());
			// Lives minutes are shown as hours and minutes: 90 gives 1h 30m, 120 gives 2h with no
			// zero minutes, and 45 gives minutes only.
			Assert.Equal("1h 30m", new InfiniteLivesReward(90).GetUIText());
			Assert.Equal("2h", new InfiniteLivesReward(120).GetUIText());
			Assert.Equal("45m", new InfiniteLivesReward(45).GetUIText());
			Assert.Equal("RouletteSpin_daily", new RouletteSpinReward("daily").GetUIPrefabName());
		}

		[Fact]
		public void APetSkinGivenBeforeThePetIsUnlockedAndPutOnNoPet()
		{
			FillCatalog();

			new PetSkinReward("cat", "cat_black").ReceiveReward();

			Assert.False(Game.MagicBox.GetPetSkinById("cat_black").Locked);
			// The skin is unlocked, but no pet entry is written to the save, because the cat is
			// not owned yet.
			Assert.False(Saves.Characters.ContainsKey("cat"));
		}

		[Fact]
		public void ASimplePackGivesFreshRewardsAndAWeightedPackPicksGroupsByTheirWeight()
		{
			var simple = ScriptableObject.CreateInstance<SimpleRewardPack>();
			simple.rewardsData = new List<RewardData> { new RewardData { type = RewardType.Coins, amount = 5 } };
			// Each GetRewards call builds new reward objects, so the two calls return different
			// instances.
			Assert.NotSame(simple.GetRewards().Single(), simple.GetRewards().Single());

			var weighted = ScriptableObject.CreateInstance<WeightedRewardPack>();
			// The pack's groups are set through reflection on the private _elements field.
			typeof(WeightedRewardPack).GetField("_elements", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(weighted, new[]
			{
				new WeightedRewardsData { weight = 100, rewardsData = new List<RewardData> { new RewardData { type = RewardType.Coins, amount = 1 } } },
				new WeightedRewardsData { weight = 0, rewardsData = new List<RewardData> { new RewardData { type = RewardType.Keys, amount = 1 } } },
			});
			// The group with weight 0 is never picked, so all 40 draws must give the coins group.
			var picked = Enumerable.Range(0, 40).Select(_ => weighted.GetRewards().Single().GetRewardType()).ToList();
			Assert.All(picked, type => Assert.Equal(RewardType.Coins, type));
		}

		[Fact]
		public void CurrencyStringsMapIgnoringCaseAndUnknownIsRealMoney()
		{
			Assert.Equal(CurrencyType.GameMoney, CurrencyTypeExtensions.GetCurrencyType("COINS"));
			Assert.Equal(CurrencyType.Group, CurrencyTypeExtensions.GetCurrencyType("group"));
			// Matching ignores case, and any string that is not recognised, such as "$" or "gems",
			// maps to RealMoney.
			Assert.Equal(CurrencyType.RealMoney, CurrencyTypeExtensions.GetCurrencyType("$"));
			Assert.Equal(CurrencyType.RealMoney, CurrencyTypeExtensions.GetCurrencyType("gems"));
		}

		[Fact]
		public void QueuedMailPopupsOpenOneAfterAnother()
		{
			var mails = new MailSystem();
			mails.AddMailAndOpenInQueue(mails.GetMailById("chapter1"), null, "chapter_1");
			mails.AddMailAndOpenInQueue(mails.GetMailById("welcome"), null);
			// The chapter popup opens first, and the welcome mail, shown by its keys 3, waits in
			// the queue until that popup closes.
			string screen = Run("frames 1");
			Assert.Contains("chapter_1", screen);
			Assert.DoesNotContain("keys 3", screen);

			UIMainController.Instance.GetWindow("ChapterCompletedPopup").CloseWindow();
			screen = Run("frames 1");

			Assert.DoesNotContain("chapter_1", screen);
			Assert.Contains("keys 3", screen);
		}

		[Fact]
		public void TheMailNoticeShowsWhileTheMailboxHoldsMail()
		{
			var mails = new MailSystem();
			var panel = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").notificationsPanel;
			// The notice object is read from the panel's private _mailNotification field.
			var notice = (GameObject)typeof(UINotificationsPanel).GetField("_mailNotification", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel);
			mails.AddMail("welcome");
			mails.AddMail("welcome");
			Assert.True(notice.activeSelf);

			// A single removal after two adds of the same id is enough to hide the notice.
			mails.RemoveMail("welcome");

			Assert.False(notice.activeSelf);
		}

		[Fact]
		public void OnlyAMailInTheMailboxIsClaimedUnlessItIsInstant()
		{
			var mails = new MailSystem();
			var chapter = mails.GetMailById("chapter1");
			// A mail that is not in the mailbox is not claimed, whether it was never added or was
			// added and then removed.
			mails.ClaimMail(chapter);
			Assert.Equal(0, Game.GetCoins());

			mails.AddMail("chapter1");
			mails.RemoveMail("chapter1");
			mails.ClaimMail(chapter);
			Assert.Equal(0, Game.GetCoins());

			mails.AddMail("chapter1");
			mails.ClaimMail(chapter);
			// The first claim pays the 50 coins and takes the mail out of the mailbox, so the
			// second claim adds nothing.
			mails.ClaimMail(chapter);
			Assert.Equal(50, Game.GetCoins());
			Assert.Null(mails.GetMailById("nothing"));
		}
	}
}
