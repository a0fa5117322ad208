/// <summary>
/// A central table of string identifiers: window and popup names, notification keys and
/// quest-availability names, plus the reference pixels per unit used for sprite pivots. Some values
/// appear in more than one group; "Journal", "Wardrobe" and "MagicBox" are both window names and
/// notification keys, so a value alone doesn't tell which group it came from.
/// </summary>
public class UIConstants
{
	/// <summary>
	/// UIImageWithAnchor.SetSprite divides it by a sprite's pixels per unit to scale the pivot.
	/// </summary>
	public const int REFERENCE_PIXELS_PER_UNIT = 100;
	
	public const string WINDOW_UI_ROOT = "UIRoot";

	public const string WINDOW_SCENE_LOADING_SCREEN = "SceneLoadingScreen";

	public const string WINDOW_BUNDLES_LOADING_SCREEN = "BundlesLoadingScreen";

	public const string WINDOW_START_SCREEN = "StartScreen";

	public const string WINDOW_GAME_FUE = "GameFUE";

	public const string WINDOW_GAME_INFO = "GameInfo";

	public const string WINDOW_QUIT_GAME = "QuitGame";

	public const string WINDOW_GAME_UI = "GameUI";

	public const string WINDOW_MATCH3_GAME_UI = "Match3Window";

	public const string WINDOW_MATCH3_ROOT = "Match3PopupsRoot";

	public const string WINDOW_MAIN_MENU_PANEL = "MainMenuPanel";

	public const string WINDOW_JOURNAL = "Journal";

	public const string WINDOW_WARDROBE = "Wardrobe";

	public const string WINDOW_MAGICBOX = "MagicBox";

	public const string WINDOW_STARTMATCH3 = "Match3StartWindow";

	public const string WINDOW_CHARACTER_DIALOGUE = "CharacterDialogue";

	public const string WINDOW_CUSTOMIZE_BUILDING = "CustomizeBuilding";

	public const string WINDOW_PREVIEW_PURCHASE = "PreviewPurchase";

	public const string WINDOW_FULLSCREEN_EFFECT = "FullscreenEffect";

	/// <summary>
	/// The Obsolete attribute has error set to true, so any reference to this constant fails to
	/// compile; the attribute names WINDOW_TASK_FOR_LEVEL_ADVANCED as the replacement.
	/// </summary>
	[System.Obsolete("Use WINDOW_TASK_FOR_LEVEL_ADVANCED instead", true)]
	public const string WINDOW_TASK_FOR_LEVEL = "TasksForLevel";

	public const string WINDOW_TASK_FOR_LEVEL_ADVANCED = "TasksForLevelAdvanced";

	public const string WINDOW_TASK_PANEL = "TaskPanel";

	public const string WINDOW_COMPLETE_LEVEL = "LevelComplete";

	public const string WINDOW_NOT_ENOUGH_KEYS = "NotEnoughKeys";

	public const string WINDOW_OUT_OF_MOVES = "OutOfMoves";

	public const string WINDOW_LIZARD_RUN_AWAY = "LizardRunAway";

	public const string WINDOW_TIME_UP = "TimeUp";

	public const string WINDOW_QUIT_MATCH3 = "QuitMatch3PopUp";

	public const string WINDOW_TRY_LEVEL_AGAIN = "TryLevelAgain";

	public const string WINDOW_BUY_BOOSTER = "BuyBooster";

	public const string WINDOW_BOOSTER_INFO = "BoosterInfoPopup";

	public const string WINDOW_SETTINGS = "Settings";

	public const string WINDOW_BOOSTER_UNLOCKED = "BoosterUnlocked";

	public const string WINDOW_FACEBOOK_BACKGROUND = "BackForFb";

	public const string WINDOW_WAIT_BACKGROUND = "WaitBackground";

	public const string WINDOW_PET_REWARD = "PetRewardPopup";

	public const string WINDOW_CONFIRM_PURCHASE = "ConfirmPurchasePopUp";

	public const string WINDOW_SKIN_CUSTOMIZE = "SkinCustomizePopUp";

	public const string WINDOW_DAILY_BONUS = "DailyBonus";

	/// <summary>
	/// Like WINDOW_TASK_FOR_LEVEL, any reference to this constant is a compile error, and the
	/// attribute points to the same replacement.
	/// </summary>
	[System.Obsolete("Use WINDOW_TASK_FOR_LEVEL_ADVANCED instead", true)]
	public const string WINDOW_TASK_FOR_SEQ_LEVEL = "SeqLevelTasks";

	public const string WINDOW_COMPLETE_SEQUENCE = "SequenceComplete";

	public const string WINDOW_COMPLETE_SEQ_LEVEL = "SeqLevelComplete";

	public const string WINDOW_TOURNAMENT_RATING = "TournamentRating";

	public const string WINDOW_OUT_OF_MOVES_SEQ_LEVEL = "SeqLevelOutOfMoves";

	public const string WINDOW_TIME_UP_SEQ_LEVEL = "SeqLevelTimeUp";

	public const string WINDOW_TRY_SEQUENCE_AGAIN = "TrySequenceAgain";

	public const string POPUP_DEFAULT = "DefaultPopup";

	public const string POPUP_BANK = "BankPopup";

	public const string POPUP_USER_INPUT = "UserInput";

	public const string POPUP_LIVES = "LivesPopup";

	public const string POPUP_MORE_LIVES = "GetMoreLives";

	public const string POPUP_SEND_LIVES = "SendLivesPopup";

	public const string POPUP_ASK_LIVES = "AskLivesPopup";

	public const string POPUP_INVITE = "InvitePopup";

	public const string POPUP_FB_LOGIN = "FacebookSignIn";

	public const string POPUP_REQUESTS = "LivesInboxPopup";

	public const string POPUP_LIVES_FULL = "LivesFullPopup";

	public const string POPUP_RECEIVE_KEYS = "ReceiveKeys";

	public const string POPUP_LOST_CONNECTION = "LostConnection";

	public const string POPUP_SUCCESS = "SuccessPopup";

	public const string POPUP_CHANGE_SKIN = "ChangeSkin";

	public const string POPUP_GET_FB_ID = "CopyId";

	public const string POPUP_FUE = "FUE";

	public const string POPUP_SAVES_RESOLVER = "SavesResolverWindow";

	public const string POPUP_MATCH3_ALICE = "Match3Alice";

	public const string POPUP_RATE_US = "RateUs";

	public const string POPUP_FOLLOW_US = "FollowUs";

	public const string POPUP_RECOMMENDED_UPDATED = "RecommendedUpdate";

	public const string POPUP_FORCED_UPDATED = "ForcedUpdate";

	public const string POPUP_INVITE_FRIENDS = "InviteFriends";

	public const string POPUP_FRENDIES = "Frendies";

	public const string POPUP_THANKS_FOR_PURCHASE = "ThankForPurchase";

	public const string POPUP_DAILY_CHALLENGES = "DailyChallengesPopup";

	public const string POPUP_CHALLENGE_PROGRESS = "ChallengeProgressPopup";

	public const string POPUP_CHALLENGE_REWARD = "ChallengeRewardPopup";

	public const string POPUP_REWARDED_VIDEO = "RewardedVideo";

	public const string POPUP_FB_LOGIN_REQUIRED = "FBLoginRequired";

	public const string POPUP_RESOLVE_CONFIRMATION = "ResolveConfirmation";

	public const string POPUP_REWARD_RECEIVED = "RewardReceived";

	public const string POPUP_GAME_UPDATED = "GameUpdated";

	public const string POPUP_MATCH3_FUE = "Match3FUE";

	public const string POPUP_INFORMATION = "InformationPopup";

	public const string POPUP_SHARE_MOTIVATION = "ShareMotivationPopup";

	public const string POPUP_FINISH_TOURNAMENT = "FinishTournamentPopUp";

	public const string POPUP_TOURNAMENT_INFO = "TournamentInfoPopUp";

	public const string POPUP_LEVEL_FEEDBACK = "LevelFeedback";

	public const string POPUP_ASK_FOR_PUSHES = "AskForPushes";

	public const string POPUP_TOURNAMENT_FUE = "TournamentFUE";

	public const string POPUP_TOURNAMENT_REWARD = "TournamentReward";

	public const string POPUP_TOURNAMENT_START_1 = "TournamentStart1";

	public const string POPUP_TOURNAMENT_START_2 = "TournamentStart2";

	public const string POPUP_TOURNAMENT_NOT_AVAILABLE = "TournamentNotAvailable";

	public const string WINDOW_PURCHASE_ANIMATION = "ReceivePurchaseAnimationWindow";

	public const string POPUP_ROULETTE = "Roulette";

	public const string POPUP_ROULETTE_REWARD = "RouletteReward";

	public const string POPUP_PN_REWARD = "PNReward";

	public const string POPUP_TOURNAMENT_RESULT = "TournamentResult";

	public const string POPUP_TOURNAMENT_FUE_RESULT = "FUETournamentResult";

	public const string WINDOW_WAITING = "Waiting";

	public const string POPUP_CRAFTED_BOSTERS = "CraftedBoosters";

	public const string POPUP_MATCH3_FUE_ANIMATION = "Match3FUEAnimationPopUp";

	public const string POPUP_DETAIL_REWARD = "DetailRewardPopUp";

	/// <summary>
	/// Notification keys are compared with UINotification.Key and with the notifier keys in
	/// UINotificationLoader. The loader repeats these strings as literals, so changing a value here
	/// does not change the loader. Journal has no notifier of its own; its badge lights when any
	/// notifier whose parent key is Journal is available.
	/// </summary>
	public const string UI_NOTIFICATION_KEY_JOURNAL = "Journal";

	public const string UI_NOTIFICATION_KEY_QUESTS = "Quests";

	public const string UI_NOTIFICATION_KEY_STORY_PHOTOS = "StoryPhotos";

	public const string UI_NOTIFICATION_KEY_HISTORICAL_PHOTOS = "HistoricalPhotos";

	public const string UI_NOTIFICATION_KEY_FRIENDS = "Friends";

	public const string UI_NOTIFICATION_KEY_SHOP = "Shop";

	/// <summary>
	/// Among the loaded notifiers, MagicBox is the parent key of the Wardrobe notifier only.
	/// </summary>
	public const string UI_NOTIFICATION_KEY_MAGIC_BOX = "MagicBox";

	public const string UI_NOTIFICATION_KEY_WARDROBE = "Wardrobe";

	/// <summary>
	/// No loaded notifier uses Pets or SuperGarden as its key or parent key, so UpdateNotifier
	/// always hides a badge with either key.
	/// </summary>
	public const string UI_NOTIFICATION_KEY_PETS = "Pets";

	public const string UI_NOTIFICATION_KEY_SUPER_GARDEN = "SuperGarden";

	public const string UI_NO_MAIN_QUESTS = "NoQuestsAvailable";

	public const string UI_SIDE_QUEST_AVAILABLE = "SideQuestsAvailable";

	public const string UI_FRENDIES_QUEST_AVAILABLE = "FrendiesQuestsAvailable";

	public const string POPUP_INVITE_LINK_COPIED = "InviteLinkCopied";
}
