// The host's main scene: the game's objects, prefabs and windows made in code, as the editor's scene and prefabs hold them,
// and the asset bundles' root from GAME_BUNDLES.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core;
using Core.InputModule.GameHandlers;
using Match3Engine;
using UnityEngine;
using static Example.Wiring;

namespace Example
{
	public static class GameScene
	{
		static readonly (string name, Type type)[] Windows =
		{
			("GameUI", typeof(UIGameWindow)), ("Match3Window", typeof(UIMatch3Window)), ("Match3PopupsRoot", typeof(Match3PopupsRootWindow)),
			("TasksForLevelAdvanced", typeof(UIMatch3TaskAdvancedWindow)), ("TaskPanel", typeof(UITaskPanelWindow)),
			("LevelComplete", typeof(UILevelCompleteWindow)), ("OutOfMoves", typeof(UIOutOfMovesWindow)), ("BuyBooster", typeof(UIBuyBoosterWindow)),
			("BankPopup", typeof(UIBankPopup)), ("GetMoreLives", typeof(UIMoreLivesPopUp)), ("LivesPopup", typeof(UILivesPopup)),
			("GameInfo", typeof(UIGameInfoWindow)), ("Match3Alice", typeof(UIMatch3AliceWindow)), ("Match3FUEAnimationPopUp", typeof(UIMatch3FUEAnimationWindow)),
			("ShareMotivationPopup", typeof(UIPopupWindow)), ("TournamentStart1", typeof(UIPopupWindow)), ("QuitGame", typeof(UIBaseWindow)),
			("BoosterUnlocked", typeof(UIBoosterUnlockedWindow)),
			("SceneLoadingScreen", typeof(UISceneLoadingScreen)), ("BundlesLoadingScreen", typeof(UIBaseWindow)), ("SpecialOfferPopup", typeof(UISpecialOfferPopup)),
			("LostConnection", typeof(UILostConnectionPopup)), ("PNReward", typeof(UIPNRewardPopup)), ("Settings", typeof(UISettingsWindow)),
			("Invitation", typeof(UIInvitationWindow)), ("Journal", typeof(UIQuestJournalWindow)), ("Wardrobe", typeof(UIWardrobeWindow)),
			("CustomizeBuilding", typeof(UICustomizeBuildingWindow)), ("PreviewPurchase", typeof(UICustomizeBuildingWindow)),
			("CharacterDialogue", typeof(Assets.Scripts.Cutscene.UICharacterDialogueWindow)), ("TournamentRating", typeof(UIBaseWindow)), ("DetailRewardPopUp", typeof(DetailRewardPopUp)),
			("FacebookSignIn", typeof(UIBaseWindow)), ("FollowUs", typeof(UIBaseWindow)), ("AskForPushes", typeof(UISimplePopupWindow)), ("RateUs", typeof(UIRateUsPopUp)),
		};

		/// <summary>
		/// Builds the main scene and wakes it: the services, the match-3 singletons, the windows and the prefabs.
		/// </summary>
		public static void Build()
		{
			GameObject camera = Make("Main Camera", null, typeof(Camera));
			camera.tag = "MainCamera";
			camera.GetComponent<Camera>().orthographic = true;
			camera.GetComponent<Camera>().orthographicSize = 5f;
			camera.SetActive(true);

			Make("Storage", null, typeof(StorageController)).SetActive(true);
			GameObject ui = Make("UI", null, typeof(UIMainController));
			Transform windowsRoot = ui.GetComponent<UIMainController>().windowsRoot;
			foreach (var (name, type) in Windows)
			{
				Make(name, windowsRoot, type);
			}
			MainScreen.Build(windowsRoot);
			MetaScene.Build(windowsRoot);
			BadgesAndInvites.Build(windowsRoot);
			Prefabs();
			MailPrefabs.Build();
			SpecialEventsScene.Build(windowsRoot);
			ui.SetActive(true);

			GameObject services = Make("Services", null, typeof(AssetBundlesLoader), typeof(AnalyticsController), typeof(Achievements), typeof(ActionManager),
				typeof(SceneLoader), typeof(SocialController), typeof(AudioManager));
			services.GetComponent<AssetBundlesLoader>().bundlesRoot = Environment.GetEnvironmentVariable("GAME_BUNDLES");
			services.SetActive(true);
			Make("Location", null, typeof(LocationAssetsHolder)).SetActive(true);
			Make("Game", null, typeof(GameController)).SetActive(true);
			GameObject match3 = new GameObject("Match3Scene");
			match3.SetActive(false);
			GameObject field = Make("Match3", null, typeof(FieldAssistant), typeof(SessionAssistant), typeof(AnimationAssistant), typeof(AudioAssistant),
				typeof(ControlAssistant), typeof(BoostManager), typeof(LevelLoadController));
			field.GetComponent<LevelLoadController>().match3GameObject = match3;
			field.SetActive(true);
			GameObject fieldCamera = Make("FieldCamera", null, typeof(FieldCamera));
			fieldCamera.GetComponent<FieldCamera>().camera.orthographic = true;
			fieldCamera.GetComponent<FieldCamera>().camera.orthographicSize = 5f;
			fieldCamera.SetActive(true);
			HudScene.Build(Make("HUD", null, typeof(HUDController)), windowsRoot).SetActive(true);

			Button(windowsRoot.Find("TasksForLevelAdvanced"), "Play", () => Window<UIMatch3TaskAdvancedWindow>("TasksForLevelAdvanced").OnPlayButtonClick());
			Button(windowsRoot.Find("LevelComplete"), "Continue", () => Window<UILevelCompleteWindow>("LevelComplete").OnContinueButtonClick());
			Button(windowsRoot.Find("OutOfMoves"), "BuyMoves", () => Window<UIOutOfMovesWindow>("OutOfMoves").OnBuyMovesButtonClick());
			Button(windowsRoot.Find("OutOfMoves"), "GiveUp", () => Window<UIOutOfMovesWindow>("OutOfMoves").OnGiveUpButtonClick());
			Window<UIGameWindow>("GameUI").OpenWindow();
		}

		static T Window<T>(string name) where T : UIBaseWindow
		{
			return UIMainController.Instance.GetWindow<T>(name);
		}

		/// <summary>
		/// The prefabs that ContentAssistant and PoolManager hand out.
		/// </summary>
		static void Prefabs()
		{
			GameObject content = Make("Content", null, typeof(ContentAssistant), typeof(PoolManager));
			var items = content.GetComponent<ContentAssistant>().cItems;
			void Item(GameObject prefab) => items.Add(new ContentAssistant.ContentAssistantItem { item = prefab });

			GameObject slot = Prefab("SlotEmpty", typeof(Slot), typeof(SlotGravity), typeof(SlotGenerator), typeof(BoxCollider2D), typeof(SpriteRenderer));
			slot.GetComponent<BoxCollider2D>().size = new Vector2(0.7f, 0.7f);
			Item(slot);
			GameObject border = Prefab("FieldBorder", typeof(FieldBorder), typeof(BorderedTile));
			BorderedTile tile = border.GetComponent<BorderedTile>();
			tile.borders = new SpriteRenderer[4];
			for (int i = 0; i < 4; i++)
			{
				tile.borders[i] = new GameObject("Border" + i).AddComponent<SpriteRenderer>();
				tile.borders[i].transform.SetParent(border.transform, false);
			}
			Sprite[] Sprites(string name) => Enumerable.Range(0, 16).Select(i => new Sprite(name + i)).ToArray();
			tile.ltBorderSprites = Sprites("lt");
			tile.lbBorderSprites = Sprites("lb");
			tile.rtBorderSprites = Sprites("rt");
			tile.rbBorderSprites = Sprites("rb");
			Item(border);
			Item(Prefab("MatchEffect", typeof(ParticleEffectBase)));
			Item(Chip<Empty>("EmptyChip", 20, "_lockMatch", "_lockGravity"));
			// The editor's ids: bombPower 6, 7 and 8 (radius 4, 5 and the rocket bomb) are 26, 27 and 28.
			for (int r = 0; r <= 5; r++)
			{
				GameObject bomb = Chip<Bomb>("Bomb_R" + r, r < 4 ? 21 + r : 22 + r);
				bomb.GetComponent<Bomb>().Radius = r;
				bomb.GetComponent<Bomb>().powerup = Match3Engine.Chip.PowerupType.Bomb;
				Item(bomb);
			}
			GameObject rocket = Chip<BombRocket>("Bomb_Rocket", 28);
			rocket.GetComponent<BombRocket>().powerup = Match3Engine.Chip.PowerupType.Bomb;
			Item(rocket);
			GameObject rainbow = Chip<Rainbow>("Rainbow", 25);
			rainbow.AddComponent<Animator>();
			Item(rainbow);

			PoolManager pools = content.GetComponent<PoolManager>();
			pools.Berry_Prototypes = new List<GameObject>();
			foreach (int id in new[] { 0, 1, 2, 3, 4, 5, 10 })
			{
				pools.Berry_Prototypes.Add(Chip<Berry>("Berry" + id, id));
			}
			pools.CollectChip_Prototypes = new List<GameObject>();
			foreach (int id in new[] { 0, 1, 2, 3, 4, 5, 6, 8, 9, 10, 12, 13, 15, 16, 17, 21, 22, 23, 24, 25, 26, 27, 29, 40, 41, 42, 43, 44, 45, 46, 47, 50, 51, 52, 55, 56, 301 })
			{
				pools.CollectChip_Prototypes.Add(Effect(typeof(EffectBase), "CollectChip_" + id));
			}
			foreach (FieldInfo f in typeof(PoolManager).GetFields())
			{
				PropertyInfo pool = typeof(PoolManager).GetProperty(f.Name.Replace("_Prototypes", "_Pools").Replace("_Prototype", "_Pool"));
				if (pool == null || f.Name == "Berry_Prototypes" || f.Name == "CollectChip_Prototypes") continue;
				Type type = pool.PropertyType.IsGenericType ? pool.PropertyType.GetGenericArguments()[^1] : null;
				type = type != null && type.IsGenericType ? type.GetGenericArguments()[0] : type;
				if (f.FieldType == typeof(GameObject))
				{
					f.SetValue(pools, Effect(type, f.Name));
				}
				else if (f.FieldType == typeof(GameObject[]) || f.FieldType == typeof(List<GameObject>))
				{
					var list = new List<GameObject>();
					for (int i = 0; i < 8; i++) list.Add(Effect(type, f.Name + i));
					f.SetValue(pools, f.FieldType.IsArray ? list.ToArray() : list);
				}
				else if (f.FieldType == typeof(List<PoolPrototype>))
				{
					var list = new List<PoolPrototype>();
					foreach (string name in new[] { "r0line", "r0row", "r0", "r1", "r2", "r3", "r4", "r5", "r6", "diag" })
						list.Add(new PoolPrototype { name = name, prototype = Effect(type, "BombCrush_" + name) });
					f.SetValue(pools, list);
				}
			}
			PiecePrefabs.Build(content.GetComponent<ContentAssistant>(), pools);
			content.SetActive(true);
		}

		static GameObject Chip<T>(string name, int id, params string[] flags) where T : Chip
		{
			GameObject go = Prefab(name, typeof(T), typeof(SpriteRenderer));
			T chip = go.GetComponent<T>();
			chip.id = id;
			foreach (string flag in flags)
			{
				typeof(Match3Engine.Core.Ability.AbilityRoot).GetField(flag, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chip, true);
			}
			return go;
		}

		static GameObject Effect(Type type, string name)
		{
			GameObject go = Prefab(name, type, typeof(SimpleFlyAnimation), typeof(SpriteRenderer));
			GameObject inner = new GameObject("Sprite");
			inner.transform.SetParent(go.transform, false);
			inner.AddComponent<SpriteRenderer>();
			return go;
		}
	}
}
