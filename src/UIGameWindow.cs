/*
 * The garden-scene HUD window: it shows counters for hearts, coins, stars and friends, the match-3
 * level, and the tournament, bank and push-reward icons, and it turns button clicks into popups
 * fetched by name from UIMainController. Changes arrive through ReceiveUIEvents, which maps each
 * UIEventType to a small refresh method. UpdateElements redraws everything at once, on window
 * creation when storage is ready and again on ProgressLoaded. Opening a popup usually hides the
 * top and bottom HUD groups, and the popup's close callback shows them again;
 * OnChildWindowStateChanged does the same for three named child windows unless a cutscene is open.
 * OpenCutScene and HideCutScene work as a pair, toggling map icons, the passers system and
 * ActionManager's cutscene flag.
 */
using Match3Engine;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using DataTypes;
using MovementEffects;
using System;
using Assets.Scripts.Characters;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Merge;
using Assets.Scripts.Roulette;

public class UIGameWindow : UIBaseWindow, ILocalize
{
	/// <summary>
	/// Optional parent for the saves-resolver window; GetContainerForWindow uses it only when it is
	/// assigned, and otherwise falls back to the base container.
	/// </summary>
	[SerializeField]
	private RectTransform _savesResolverRoot;

	public delegate void ProgressAnimationsCallBack();

	public static int LastMoneyChange;
	public static int LastKeysChange;

	public TMP_Text heartsCountTextElement;

	public TMP_Text heartsTimerTextElement;

	public TextMeshProUGUI coinsCountTextElement;

	public TextMeshProUGUI starsCounterTextElement;

	public TextMeshProUGUI frendiesCounterTextElement;

	public TMP_Text levelMatch3TextElement;

	public GameObject m3InfinityIcon;

	public UIUpdater timerUpdater;

	public UIDialogueBubble dialogueBubble;

	public UIElementBaseAnimation journalButtonAnimation;

	public UIElementBaseAnimation match3LevelButtonAnimation;

	public UIElementBaseAnimation topElementsAnimation;

	public UIBlackoutScreen blackoutScreen;

	public UINotificationsPanel notificationsPanel;

	public UIBuildingIconsContainer iconsContainer;

	public UICharacterIconsContainer characterIconsContainer;

	public UIPlantationIconsContainer plantationIconsContainer;

	public UIQuestNotification questNotification;

	[SerializeField]
	private GameObject _gpButton;

	[SerializeField]
	private GameObject _fueJournalButton;

	[SerializeField]
	private GameObject _fueMatch3Button;

	[SerializeField]
	private GameObject _magicBoxButton;

	[SerializeField]
	private GameObject _watchAdElement;

	[SerializeField]
	private UIAdsElement _watchAdElementWithTimer;

	[SerializeField]
	private GameObject _timerImg;

	[SerializeField]
	private GameObject _heartPlusImg;

    [SerializeField]
    private UINotification[] _uiNotificationElements;

	[SerializeField]
	private GameObject _goSecretBank;

	[SerializeField]
	GameObject _goPNReward;

	[SerializeField]
	private TextMeshProUGUI _secretBankCountT;

	[SerializeField]
	private GameObject _goSecretBankBG;

	[Header("M3Tournaments")]
	[SerializeField]
	private GameObject _tournamentB;

	/// <summary>
	/// _tournamentAll, _tournamentSpecial and _tournamentNoConnection are alternative tournament
	/// icons; RefreshTournamentIcon turns on one of them and turns off the others, except when
	/// M3Tournaments is null.
	/// </summary>
	[SerializeField]
	private GameObject _tournamentAll;

	[SerializeField]
	private GameObject _tournamentSpecial;

	/// <summary>
	/// One object per tournament type, indexed by the integer value of the tournament's Type.
	/// </summary>
	[SerializeField]
	private GameObject[] _tournamentSpecialSet;

	[SerializeField]
	private UIUpdater _tournamentTimer;

	[SerializeField]
	private GameObject _tournamentNoConnection;

	[SerializeField]
	private GameObject _flyTextPrefab;

	public RewardAnimController RewardAnimation;

	/// <summary>
	/// Tournament points waiting to be shown; set by SetAddedTPointsCount and cleared by
	/// PlayTPointsAnim once the fly-text has been started.
	/// </summary>
	private int _tPointsAddScore;

	[SerializeField]
	private UISpecialEventIconPlacements _specialEventPlacements;

	/// <summary>
	/// Static, so it is shared by every instance; AnimationsCompleted raises it and then clears all
	/// subscribers, so each subscription fires at most once.
	/// </summary>
	public static event ProgressAnimationsCallBack OnAnimationsCompleted;

	public GameObject MagicBoxButton => _magicBoxButton;
	public GameObject GoSecretBank => _goSecretBank;

	public Transform StarAnimationEndPoint;

	/// <summary>
	/// Counters are filled here only when storage is already loaded; otherwise the later
	/// ProgressLoaded event triggers the full refresh.
	/// </summary>
	protected override void CreateWindow()
	{
		base.CreateWindow();
		if (StorageController.HasInstance && StorageController.Instance.isReady)
		{
			UpdateElements();
		}
	}

	public override void TryCloseWindowByEscapeButton()
	{
		UIMainController.Instance.ShowQuitGameWindow();
	}

	//Receive events
	public override void ReceiveUIEvents (UIEventsArgs args)
	{
		// Each event refreshes only the HUD part it affects. The FrendiesUpdated, CoinsUpdated and
		// AvailableRoulettesUpdated cases require args to be UIEventsValueChangedArgs, because
		// with any other type the as-cast yields null and reading NewValue throws.
		switch (args.eventType)
		{
		case UIEventType.AdsUpdated:
                UpdateAdElements();
			break;
		case UIEventType.ChallengeUpdated:
                GameController.Instance.DailyChallenges.UpdateChallangesInfo();
			break;
        case UIEventType.MessagesCounterUpdated:
                notificationsPanel.UpdateHeartsNotifications();
                break;
		case UIEventType.GameEventStarted:
		case UIEventType.GameEventCompleted:
                UpdateFUEElements();
			break;
		case UIEventType.MailAdded:
                notificationsPanel.OnMailAdded();
			break;
		case UIEventType.MailRemoved:
                notificationsPanel.OnMailRemoved(args as UIEventsMailsArgs);
			break;
		case UIEventType.MagicBoxUpdated:
			UpdateMagicBoxButtonState();
			break;
        case UIEventType.UINotificationsUpdated:
                UpdateUINotifications();
            break;
		case UIEventType.FrendiesUpdated:
                UpdateFrendiesCount((args as UIEventsValueChangedArgs).NewValue);
			break;
		case UIEventType.CoinsUpdated:
                UpdateCoinsCount((args as UIEventsValueChangedArgs).NewValue);
			break;
		case UIEventType.HeartsUpdated:
			UpdateHeartsCount();
			break;
		case UIEventType.StarsUpdated:
			UpdateStarsCount();
			break;
		case UIEventType.ProgressLoaded:
			// Loaded progress triggers a full redraw through OnProgressLoaded, which also shows
			// the HUD and map icons.
			OnProgressLoaded(new GameEventArgs());
			notificationsPanel.UpdateHeartsNotifications();
			break;
        case UIEventType.RouletteUpdated:
                UpdateSecretBank();
            notificationsPanel.UpdateHeartsNotifications();
            break;
        case UIEventType.PNRewardUpdated:
                UpdatePNRewardButton();
            break;
        case UIEventType.Match3LevelUpdated:
            UpdateLevelMatch3();
            break;
        case UIEventType.TournamentUpdated:
            UpdateTournamentState();
            RefreshTournamentIcon();
            break;
        case UIEventType.ConnectionStatusChanged:
            RefreshTournamentIcon();
            break;
        case UIEventType.UpdateFrendiesIcon:
            UpdateFrendiesItemUI();
            break;
       case UIEventType.AvailableRoulettesUpdated:
                OnSecretChestUpdateCount((args as UIEventsValueChangedArgs).NewValue);
                notificationsPanel.UpdateHeartsNotifications();
                break;
        case UIEventType.ProductPurchased:
                UpdateCoinsCount();
                break;
        case UIEventType.SpecialEventsUpdated:
                // SpecialEventsUpdated falls through, so both events refresh the special-event
                // icon placements.
                case UIEventType.QuestCompleted:
                        UpdatePlacements();
                        break;
                }
	}

	/// <summary>
	/// Handler for child window activation\deactivation
	/// </summary>
	/// <param name="w">changed child window</param>

	public override void OnChildWindowStateChanged (UIBaseWindow w)
	{
		UpdateFUEElements();
		// The bank popup is matched by its GameObject name, while MagicBox and TournamentRating
		// are matched by nameId.
		if ("BankPopup".Equals(w.gameObject.name) || "MagicBox".Equals(w.nameId) || "TournamentRating".Equals(w.nameId))
		{
			if (w.IsWindowVisible())
			{
				HideBottomElements(UIAnimationMode.Default);
				HideTopElements(UIAnimationMode.Default);
			}
			else
			{
				// While a cutscene is open, the HUD stays hidden when one of these windows closes,
				// because OpenCutScene hid it on purpose. It also stays hidden when no
				// ActionManager exists.
				if (ActionManager.HasInstance && !ActionManager.Instance.IsCutSceneOpen)
				{
					ShowBottomElements();
					ShowTopElements();
				}
			}
		}
	}

	public override RectTransform GetContainerForWindow (UIBaseWindow w)
	{
		if(_savesResolverRoot != null && "SavesResolverWindow".Equals(w.nameId))
		{
			return _savesResolverRoot;
		}
		return base.GetContainerForWindow (w);
	}

	#region Public methods

	//onClick handler for hearts button element
	public void OnHeartsButtonClick()
	{
		// At or above maxHearts the lives info popup opens; below it, the get-more-lives window
		// opens. For example, with maxHearts 5, 5 hearts opens LivesPopup and 4 opens
		// GetMoreLives.
		if (GameController.Instance.GetHearts() >= ResourceManager.GetGameSettings().maxHearts)
        {
            var window= UIMainController.Instance.GetWindow<UILivesPopup>("LivesPopup");
            window.OpenPopup(x => { });
		}
		else
		{
            var window= UIMainController.Instance.GetWindow<UIMoreLivesPopUp>("GetMoreLives");
            window.OpenWindow();
		}
	}

	//onClick handler for coin button element
	public void OnCoinsButtonClick()
	{
		var window = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
	    window.OpenPopup(x => { });
		window.OnOffersTabClick();
		window.HideHUDAndShowOnClose();
        // The source pair tags where the bank was opened from; the secret chest button passes
        // "secret_chest" instead.
        window.SetSource("default", "coins_button");
    }

    public void OnSecretChestUpdateCount(int count)
    {
        // The badge is optional, so a missing background object skips the update entirely.
        if (_goSecretBankBG == null)
            return;

        // A count of zero or less hides the badge; a count of 3 shows it with the text "3".
        if(count < 1)
        {
            _goSecretBankBG.SetActive(false);
        }
        else
        {
            _goSecretBankBG.SetActive(true);
            _secretBankCountT.text = count.ToString();
        }
    }

    public void OnSecretChestButtonClick()
    {
        var window = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
        window.OpenPopup(x => { });
        window.SetSource("default", "secret_chest");
        window.HideHUDAndShowOnClose();
    }

    public void OnPNButtonClick()
    {
        RewardsList rl;
        // TryReceiveReward fills rl only for use on success. An empty token and a missing reward
        // end silently, a connection error shows the lost-connection popup, and any other result
        // opens the reward popup with rl.
        var res = GameController.Instance.PN.TryReceiveReward(out rl);
        if (res == PNGetRewardResult.TokenIsEmpty)
            return;

        if(res == PNGetRewardResult.ConnectionError)
        {
            var lostConnectionWindow = UIMainController.Instance.GetWindow<UILostConnectionPopup>("LostConnection");
            lostConnectionWindow.OpenPopupActionRequireNetwork(x => { });
            return;
        }

        if (res == PNGetRewardResult.RewardNotFound)
        {
            return;
        }

        var window = UIMainController.Instance.GetWindow<UIPNRewardPopup>("PNReward");
        window.SetData(rl);
        window.OpenWindow();
    }

	//onclick handler for stars element, opens match3 if possible
	public void OnStarsButtonClick()
	{
		OnStartMatch3ButtonClick();
	}

	//onclick handler for settings button element, opens settings window
	public void OnSettingsButtonClick()
	{
	    var window = UIMainController.Instance.GetWindow<UISettingsWindow>("Settings");
	    window.OpenWindow();
		HideBottomElements();
	}


    public void OnGpButtonClick()
    {
        // Uses Unity's Social API to show achievements once authenticated; otherwise this click
        // only starts authentication, and the achievements UI is not opened afterwards.
        if (SocialServices.SocialServicesPlatform.IsAuthenticated())
        {
            Social.Active.ShowAchievementsUI();
        }
        else
        {
			SocialServices.SocialServicesPlatform.Authenticate(true);
        }
    }

	//onclick handler for invite friends buttone lelemnt, calls native invitation dialog
	public void OnInviteFriendsButtonClick()
	{
        SocialController.Instance.FriendsPlatform.TryOpenInviteFriends(InvitationType.MainScene);
	}

	//onClick handler for frendies button element
	public void OnFrendiesButtonClick()
    {
        var window = UIMainController.Instance.GetWindow<UIInvitationWindow>("Invitation");
        window.OpenWindow();
    }
        
    public void OnStartMatch3ButtonClick()
    {
        // The parameterless overload, used by buttons and by OnStarsButtonClick, queues the tasks
        // popup instead of opening it directly.
        OnStartMatch3ButtonClick(true);
    }

	public void OnStartMatch3ButtonClick(bool inQueue)
	{
	    // Clicks are ignored while ActionManager is running an action.
	    if (ActionManager.Instance.IsRunning)
	        return;

		// The tournament start popup takes priority over every other branch until the
		// TournamentLevelCompleted FUE flag is set, which closing it does.
		if(GameController.Instance.IsUserReadyForTournaments() && FueUtils.CheckFUEFlags(StorageController.Instance.Progress.FUE, ProgressData.FUEFlags.None, ProgressData.FUEFlags.TournamentLevelCompleted))
		{
		    var tournamentStart1 = UIMainController.Instance.GetWindow<UIPopupWindow>("TournamentStart1");
		    tournamentStart1.OpenPopup(x => { StorageController.Instance.Progress.FUE |= ProgressData.FUEFlags.TournamentLevelCompleted; ShowBottomElements();ShowTopElements(); });
        }
        else if(GameController.Instance.GetMatch3Level() > ResourceManager.GetGameSettings().playableLevelsLimit && !GameController.Instance.IsRestrictedPopUpShownOneTime)
		{
            GameController.Instance.IsRestrictedPopUpShownOneTime = true;
            // Redrawn right after setting the flag, so the level label switches to the infinity
            // icon at once.
            UpdateLevelMatch3();

             var gameinfo = UIMainController.Instance.GetWindow<UIGameInfoWindow>("GameInfo");
             gameinfo.SetData("Levels_restriction_popup2", true);
             gameinfo.OpenPopup(x => { ShowBottomElements();ShowTopElements(); });
        }
		else if(GameController.Instance.IsRestrictedPopUpShownOneTime)
        {
            // Infinity mode runs with an empty level sequence.
            LevelLoadController.Instance.SetLevelSequence(LevelSequenceMod.InfinityMode,new int[0]);
            
            // The match starts if hearts remain, or if hearts cannot currently be subtracted (the
            // state UpdateHeartsCount shows with the no-loss timer).
            if (GameController.Instance.GetHearts() > 0 || !GameController.Instance.CanSubstractHeart())
            {
                SceneLoader.Instance.TryStartMatch3();
            }
            else
            {
                var moreLives = UIMainController.Instance.GetWindow<UIMoreLivesPopUp>("GetMoreLives");
                // The HUD is restored however the popup closes, but the match starts only on an
                // Accepted result.
                moreLives.OpenPopup(x =>
                {
                    ShowBottomElements();
                    ShowTopElements();
                    if (x.CallbackType == PopupCallbackType.Accepted)
                    {
                        SceneLoader.Instance.TryStartMatch3();
                    }
                });
            }
        }
		else if (inQueue)
		{
			// The tasks popup is deferred to the garden event queue at Highest priority. The level
			// sequence is reset and the HUD hidden inside the callback, when the window actually
			// opens.
			GameController.Instance.GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UIBaseWindow>(
			"TasksForLevelAdvanced", 
			(w)=>
                    {
                        LevelLoadController.Instance.SetLevelSequence(LevelSequenceMod.None,new int[0]);
                        w.OpenWindow();
					HideBottomElements();
					HideTopElements();
				}, GameEventsPriority.Highest));
			// Returning here skips the immediate HUD hide below, because the queued callback does
			// it later.
			return;
		}
		else
		{
			LevelLoadController.Instance.SetLevelSequence(LevelSequenceMod.None, new int[0]);
            var window = UIMainController.Instance.GetWindow("TasksForLevelAdvanced");
            window.OpenWindow();
        }
        // Runs for the tournament, restriction, infinity and direct branches; the popup callbacks
        // in the first three show the HUD again.
        HideBottomElements();
        HideTopElements();


    }

    public void ShowDefaultPanel()
    {
        // Calls the base SwitchChildWindow with no argument and then shows both HUD groups; the
        // customize windows' close callbacks rely on this to restore the screen.
        SwitchChildWindow();
        ShowHUD();
    }

	public void OpenCutScene(bool isParentQuest)
	{
	    // Besides hiding the HUD, this hides map icons, pauses passers and sets IsCutSceneOpen,
	    // which stops OnChildWindowStateChanged from showing the HUD again.
	    var charDialogueWnd = UIMainController.Instance.GetWindow<UICharacterDialogueWindow>("CharacterDialogue");
        charDialogueWnd.OpenCutScene(isParentQuest);
		HideBottomElements();
		HideTopElements();
		ShowHideIcons(false);
	    TurnOffSystems(true);
        ActionManager.Instance.IsCutSceneOpen = true;
	}

	public void HideCutScene()
	{
		// Undoes the icon, passers and flag changes of OpenCutScene, but leaves the HUD groups
		// hidden for the caller to restore.
		ShowHideIcons(true);
        TurnOffSystems(false);
        ActionManager.Instance.IsCutSceneOpen = false;
    }

	public void OpenCustomizeBuildingWindow(Building building, Action<PopupCallbackParameters> callback, bool freeCustomization = false, string questId = null, BuildingSkinOption selectedSkin = null, SourceParameters? sourceParams = null)
	{
		// The wrapper runs the caller's callback first and then restores the default panel, so the
		// callback sees the screen as it was while the window was open.
		UIMainController.Instance.GetWindow<UICustomizeBuildingWindow>("CustomizeBuilding").OpenForBuildingsChoose(
			building,
			x =>
			        {
						callback(x);
						ShowDefaultPanel();
					},
			freeCustomization,
			questId, selectedSkin, null, sourceParams);
	}

	public void OpenCustomizePetWindow(AnimalSkinCollectionElement petChar, Action<PopupCallbackParameters> callback, bool freeCustomization = false, string questId = null, AnimalSkinCollectionElement selectedSkin = null)
	{
		UIMainController.Instance.GetWindow<UICustomizeBuildingWindow>("CustomizeBuilding").OpenAnimalChoose(
			petChar,
			x =>
			{
				callback(x);
				ShowDefaultPanel();
			}, freeCustomization, questId, selectedSkin);
	}

	public void OpenCustomizePetWindowForPurchase(Action<PopupCallbackParameters> callback, bool freeCustomization = false, string questId = null, AnimalSkinCollectionElement selectedSkin = null)
	{
		var wnd = UIMainController.Instance.GetWindow<UICustomizeBuildingWindow>("PreviewPurchase");
		// Goes through OnCustomizeWindowClosed, which keeps the same order: caller callback, then
		// default panel.
		wnd.OpenAnimalPurchase((x) => { OnCustomizeWindowClosed(callback, x);}, selectedSkin, freeCustomization, questId);
	}

	void OnCustomizeWindowClosed(Action<PopupCallbackParameters> callback, PopupCallbackParameters x)
	{
		callback(x);
		ShowDefaultPanel();
	}

	public void OpenCustomizeBuildingWindowForPurchase(Action<PopupCallbackParameters> callback, BuildingCollectionElementBase lot)
	{
		var wnd = UIMainController.Instance.GetWindow<UICustomizeBuildingWindow>("PreviewPurchase");
		// The building purchase preview shares the PreviewPurchase window with pet purchase and
		// uses the same close order.
		wnd.OpenForBuildingPurchase((x) => { callback(x); ShowDefaultPanel(); }, lot);
	}

	/// open journal method
	public void OpenJournal()
	{
	    // Ignored while an action is running; ForceOpenJournal below skips this check and does not
	    // switch to the quests tab.
	    if (ActionManager.Instance.IsRunning)
	        return;

		HideBottomElements();
		HideTopElements();

        var window = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
        window.OpenWindow();
		window.OpenQuestsTab(true);
	}
    
    public void ForceOpenJournal()
    {
        HideBottomElements();
        HideTopElements();
        var window = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
        window.OpenWindow();
    }

	public void ForceOpenMagicBox()
	{
        Debug.LogError("MAGIC BOX HAS BEEN DISABLED");
    }

	//open magic box method
	public void OpenMagicBox()
	{
        Debug.LogError("MAGIC BOX HAS BEEN DISABLED");
	}

	//open wardrobe method
	public void OpenWardrobe()
	{
        HideBottomElements();
		HideTopElements();
	    var window = UIMainController.Instance.GetWindow<UIWardrobeWindow>("Wardrobe");
	    window.OpenWindow();
	}
	#endregion
	#region ILocalize implementation

	/// <summary>
	/// Handler for locale switch
	/// </summary>
	public void OnLanguageSwitch ()
	{
		// Only the hearts display is redrawn, because the "HUD.HeartsFull" text is the only
		// localized string this window sets itself.
		UpdateHeartsCount ();
	}

	#endregion

	public void ShowHUD()
	{
		ShowBottomElements();
		ShowTopElements();
	}


	public void HideHUD(UIAnimationMode animMode = UIAnimationMode.Default)
	{
		HideBottomElements(animMode);
		HideTopElements(animMode);
	}

	public void UpdateFUEElements()
	{
		// Arrows are recalculated only while this window is visible; otherwise their state is left
		// unchanged.
		if (IsWindowVisible())
		{
			ShowFUETutorialArrows();
		}
	}

	#region Tournament

    public void OpenTournamentRating()
    {
        GameController.Instance.M3Tournaments.OnTournamentAction();
    }

    private void UpdateTournamentState()
    {
        // Shows or hides the tournament button as a whole, separately from which icon
        // RefreshTournamentIcon picks inside it.
        var showT = GameController.Instance.IsTournamentEnabled();
        _tournamentB.SetActive(showT);
    }

    protected virtual void AnimationsCompleted()
    {
        if (OnAnimationsCompleted != null)
            OnAnimationsCompleted();
        OnAnimationsCompleted = null;
    }


    private void RefreshTournamentIcon()
    {
        // A user not yet ready for tournaments sees the generic icon and never the offline one.
        if (!GameController.Instance.IsUserReadyForTournaments())
        {
            _tournamentAll.SetActive(true);
            _tournamentSpecial.SetActive(false);
            _tournamentNoConnection.SetActive(false);
            return;
        }

        if (!GameServer.Instance.IsOnline())
        {
            _tournamentNoConnection.SetActive(true);
            _tournamentSpecial.SetActive(false);
            _tournamentAll.SetActive(false);
            return;
        }
        // From here on the user is online, so the no-connection icon is always off.
        _tournamentNoConnection.SetActive(false);

        if (GameController.Instance.M3Tournaments != null)
        {
            // The first-ending tournament decides the special icon and the countdown; with none
            // found, the generic icon returns and the timer is hidden.
            var tour = GameController.Instance.M3Tournaments.GetFirstEndingTournament(true);
            if (tour == null)
            {
                _tournamentSpecial.SetActive(false);
                _tournamentAll.SetActive(true);
                _tournamentTimer.gameObject.SetActive(false);
                return;
            }

            _tournamentAll.SetActive(false);
            _tournamentSpecial.SetActive(true);
            for (int i = 0; i < _tournamentSpecialSet.Length; i++)
            {
                // Only the child whose index equals the type's integer value is active; for
                // example, a type worth 2 activates element 2 and hides the rest, and a value
                // outside the array leaves all of them hidden.
                _tournamentSpecialSet[i].SetActive(i == (int)tour.Type);
            }
            var timerT = _tournamentTimer.GetComponentInChildren<TextMeshProUGUI>();
            // The updater calls this closure repeatedly, so the remaining time is recomputed from
            // server time on every tick.
            _tournamentTimer.StartUpdater(() => UpdateTournamentTimer(timerT, tour.EndTournamentTime));
            _tournamentTimer.gameObject.SetActive(true);
        }

    }

    public void SetAddedTPointsCount(int count)
    {
        _tPointsAddScore = count;
    }

    public int GetAddedTPointsCount()
    {
        return _tPointsAddScore;
    }

    public void PlayTPointsAnim()
    {
        // Plays only when points are pending; calling it again without a new SetAddedTPointsCount
        // does nothing, because the count is reset below.
        if (_tPointsAddScore > 0)
        {
            Vector3 canvasScale = UIMainController.Instance.GetUICanvas().GetComponent<RectTransform>().localScale;
            RectTransform addbtnRT = _tournamentAll.GetComponent<RectTransform>();
            UIFlyingAnimParams flyAnimParams = new UIFlyingAnimParams
            {
                startPoint = addbtnRT.position + new Vector3(0f, 0.5f, 0f),
                endPoint = addbtnRT.position,
                flyingAnimType = FlyingElementAnimType.tPointsAdded
            };

            // The shared prefab's text is set before it is handed to the animation; for example,
            // 15 pending points show "+15".
            _flyTextPrefab.GetComponentInChildren<TextMeshProUGUI>().text = "+" + _tPointsAddScore.ToString();
            _tPointsAddScore = 0;
            RewardAnimation.PlayAnimation(flyAnimParams, _flyTextPrefab);
        }
    }

    private void UpdateTournamentTimer(TextMeshProUGUI timerT, int endTournamentTime)
    {
        // Remaining seconds are end time minus server time; for example, 1000 − 940 = 60. Once the
        // result drops below 1, the updater stops and the generic icon replaces the special one.
        var leftSeconds = endTournamentTime - GameServer.Instance.GetServerTime().value;
        timerT.text = TextUtils.SecondsToText(leftSeconds);
        if (leftSeconds < 1)
        {
            _tournamentTimer.StopUpdater();
            _tournamentSpecial.SetActive(false);
            _tournamentAll.SetActive(true);
        }
    }
    #endregion

    /// <summary>
    /// Full redraw that pulls every value from GameController instead of from event arguments; used
    /// on creation and on ProgressLoaded.
    /// </summary>
    public void UpdateElements()
	{
		UpdateHeartsCount();
		UpdateCoinsCount();
        UpdateFrendiesCount();
        UpdateStarsCount();
        UpdateLevelMatch3();
		UpdateMagicBoxButtonState();
        UpdateAdElements();
        UpdateUINotifications();
        UpdateSecretBank();
        UpdatePNRewardButton();
        UpdateTournamentState();
        RefreshTournamentIcon();
	    UpdatePlacements();
	}

    private void UpdatePlacements()
    {
        _specialEventPlacements.UpdateIcons();
    }

    void UpdateSecretBank()
    {
        if (_goSecretBank != null)
        {
            // The bank icon appears only when a roulette exists and reports itself enabled.
            _goSecretBank.SetActive(GameController.Instance.Roulette != null && GameController.Instance.Roulette.IsRouletteEnabled());
        }
    }

    private void UpdatePNRewardButton()
    {
        _goPNReward.SetActive(GameController.Instance.PN != null && GameController.Instance.PN.IsPNReward());
    }

    private void UpdateLevelMatch3()
    {
        // Until the restriction popup has been shown, the label shows the level number;
        // afterwards, the infinity icon replaces it and the text is emptied.
        if (!GameController.Instance.IsRestrictedPopUpShownOneTime)
        {
            m3InfinityIcon.SetActive(false);
            levelMatch3TextElement.text = GameController.Instance.GetMatch3Level().ToString();
        }
        else
        {
            m3InfinityIcon.SetActive(true);
            levelMatch3TextElement.text = string.Empty;
        }

    }

	/// <summary>
	/// Updates the hearts count.
	/// </summary>
	public void UpdateHeartsCount()
	{
		GameController gc = GameController.Instance;
		// Does nothing until storage is ready, which covers calls from focus changes or a language
		// switch during loading.
		if(!StorageController.HasInstance || !StorageController.Instance.isReady)
		{
			return;
		}

		// When hearts can be subtracted, the count is shown with either a recovery countdown or
		// the full text. When they cannot, the count is blank and the timer counts down the
		// no-loss period instead.
		bool heartsActive = gc.CanSubstractHeart();
		if (heartsActive)
		{
			//set counter
			heartsCountTextElement.text = gc.GetHearts().ToString();
			//set timer
			if(!gc.IsHeartsLimitReached())
			{
				// The lambda is re-evaluated on every updater tick, so the countdown stays current
				// without further calls.
				timerUpdater.StartUpdater(() => heartsTimerTextElement.text = GetHeartRecoveryTimeLeftString());
			}
			else
			{
				timerUpdater.StopUpdater();
				heartsTimerTextElement.text = Language.Get("HUD.HeartsFull", "Common");
			}
		}
		
		else
		{
			heartsCountTextElement.text = string.Empty;
			timerUpdater.StartUpdater(() => heartsTimerTextElement.text = GetTimeLeftNotLoseHeartsString());
		}
		//switch icons
		_heartPlusImg.SetActive(heartsActive);
		_timerImg.SetActive(!heartsActive);
	}

    /// <summary>
    /// Refreshes count of UI notifications
    /// </summary>
    private void UpdateUINotifications()
    {
        for (int i = 0; i < _uiNotificationElements.Length; ++i)
        {
            _uiNotificationElements[i].UpdateGameObject();
        }
    }

	//get time left to add life
	private string GetHeartRecoveryTimeLeftString()
	{
		// Shows only minutes and seconds: 125 seconds gives "02:05", and 3725 seconds (1 h 2 min 5
		// s) also gives "02:05", because hours are not included.
		var ts = new TimeSpan(0, 0, GameController.Instance.GetHeartRecoveryTimeLeft());
		return string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
	}

	//get time left to not lose hearts
	private string GetTimeLeftNotLoseHeartsString()
	{
		var ts = new TimeSpan(0, 0, GameController.Instance.GetTimeLeftNotLoseHearts());
		// Hours appear only when present: 3725 seconds gives "1:02:05", and 125 gives "02:05".
		return ts.Hours > 0 ? string.Format("{0:0}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds) : string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
	}

	//add coins by moving them to the current state
	private void UpdateCoinsCount()
	{
		// Reads the current balance; the CoinsUpdated event path instead passes the new value
		// directly to the overload below.
		UpdateCoinsCount(GameController.Instance.GetCoins());
	}
    
	//add coins by moving them to the current state
	private void UpdateCoinsCount(int amount)
	{
		coinsCountTextElement.text = amount.ToString();
	}

    private void UpdateFrendiesCount()
    {
        UpdateFrendiesCount(GameController.Instance.GetFrendies());
    }
    
	private void UpdateFrendiesCount(int amount)
	{
		frendiesCounterTextElement.text = amount.ToString();
	}

	/// <summary>
	/// Updates count on UI
	/// </summary>
	private void UpdateStarsCount()
	{
		starsCounterTextElement.text = GameController.Instance.GetStars().ToString();
	}

	//update elements for Ads system
	private void UpdateAdElements()
	{
        _watchAdElementWithTimer.UpdateElement();
	}

	//update frendies icon
	private void UpdateFrendiesItemUI()
	{
    }

	//update magic box button state
	private void UpdateMagicBoxButtonState()
	{
		_magicBoxButton.SetActive(false);
	}

	public void ShowHideIcons(bool show)
	{
		// Only the character and plantation icon roots are toggled; the building iconsContainer is
		// not touched here.
		characterIconsContainer.iconsRoot.gameObject.SetActive(show);
		plantationIconsContainer.iconsRoot.gameObject.SetActive(show);
	}

    public void TurnOffSystems(bool pause)
    {
        // Pausing passers is tied to cutscenes: true on open, false on hide.
        PassersController.Instance.PauseSystem(pause);
    }

	//on progress loaded, show HUD, update stats
	private void OnProgressLoaded(GameEventArgs args)
	{
		ShowHUD();
		ShowHideIcons(true);
        UpdateElements();
    }

	//hide bottom elements
	public void HideBottomElements(UIAnimationMode animMode = UIAnimationMode.Default)
	{
		// Besides animating the two buttons out, this hides the notifications panel and both FUE
		// arrows and kills the default reward animation.
		journalButtonAnimation.HideElement(animMode);
		match3LevelButtonAnimation.HideElement(animMode);
		notificationsPanel.gameObject.SetActive(false);
		HideFUETutorialArrows();
        RewardAnimation.KillDefaultAnimation(true);
    }

	//show bottom elements
	public void ShowBottomElements()
	{
		journalButtonAnimation.ShowElement(UIAnimationMode.Default);
		match3LevelButtonAnimation.ShowElement(UIAnimationMode.Default);
		notificationsPanel.gameObject.SetActive(true);
		// Arrows are not forced on; ShowFUETutorialArrows decides from the FUE state.
		ShowFUETutorialArrows();
	}

	public bool IsBottomElementsAnimationEnd()
	{
		// True only when neither bottom button is still animating.
		return !journalButtonAnimation.IsAnimationPlaying() && !match3LevelButtonAnimation.IsAnimationPlaying();
	}

	private void ShowFUETutorialArrows()
	{
	    // Skipped until the game has started; once it has, the two arrows are mutually exclusive,
	    // and both are off in match-3 mode or while any child window is open.
	    if (!GameController.HasInstance || !GameController.Instance.GameStarted)
	        return;

		var showNeedKeys = GameController.Instance.FUE.ShouldShowNeedKeysFUE();
        var anyWindowOpened = IsAnyChildWindowOpened();

        _fueMatch3Button.SetActive(!GameController.Instance.isMatch3Mode && showNeedKeys && !anyWindowOpened);
        // The journal arrow shows only when the need-keys arrow does not and a quest is ready to
        // complete.
        _fueJournalButton.SetActive(!GameController.Instance.isMatch3Mode && !showNeedKeys && !anyWindowOpened
                                    && GameController.Instance.FUE.ShouldShowCompleteQuestFUE());
	}

	private void HideFUETutorialArrows()
	{
		_fueJournalButton.SetActive(false);
		_fueMatch3Button.SetActive(false);
    }

	//hide top elements
	public void HideTopElements(UIAnimationMode animMode = UIAnimationMode.Default)
	{
		topElementsAnimation.HideElement(animMode);
		// The _gpButton is hidden and shown together with the top group, without an animation.
		_gpButton.SetActive(false);
    }


    //show top HUD elements
    private void ShowTopElements()
	{
		topElementsAnimation.ShowElement(UIAnimationMode.Default);
		_gpButton.SetActive(true);
	}

	private void OnApplicationFocus(bool status)
	{
		// Focus events before the game starts are ignored, and losing focus does nothing.
		if (!GameController.Instance.GameStarted)
			return;

		if (status)
		{
			// Infinite-hearts state is re-checked before the counter is redrawn, so the display
			// reflects that check.
			GameController.Instance.CheckReliableInfinityHearts();
			UpdateHeartsCount();
		}
	}
}
