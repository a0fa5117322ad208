/*
 * Each public method packs an event name and its key/value pairs into a call to the static Track.
 * Track feeds those pairs to one lazily built composite sender and then sends the event. The
 * delayed part of that sender calls back into SendToAppsFlyer, which flattens the event into a
 * single text. Completed levels and purchases also go straight to the AppsFlyer component, which
 * Start starts. If no instance exists yet, events are dropped rather than queued.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Match3Engine;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's analytics events. Each goes to BackOffice and, through the delayed sender, to AppsFlyer's custom events;
/// levels reached and purchases go to AppsFlyer's own events.
/// </summary>
public class AnalyticsController : MonoSingleton<AnalyticsController>
{
	/// <summary>
	/// The tutorial funnel: which level and which tutorial steps the player reached.
	/// </summary>
	public class TutorialStepsTracker
	{
		/// <summary>
		/// The tracker holds no reference to the controller; it reaches the singleton through the
		/// static Track, so it reports nothing until an instance exists.
		/// </summary>
		public void OnLevelStart(int level)
		{
			Track("tutorial_level_start", "level", level);
		}

		public void OnCustomEvent(string name, int step)
		{
			Track("tutorial_custom", "name", name, "step", step);
		}
	}

	public readonly TutorialStepsTracker TutorialSteps = new TutorialStepsTracker();

	[SerializeField]
	private AppsFlyerAnalytics _appsFlyer;

	private IAnalyticsCustomEventsSender _sender;

	private IAnalyticsCustomEventsSender Sender
	{
		get
		{
			// The sender is built on the first event, so the general settings' debug mode is read
			// then, not at startup. Track depends on this one shared instance: it adds all of an
			// event's parameters first and only then calls Send.
			return _sender ?? (_sender = new CompositeEventSender(
				new BoEventSender(ResourceManager.GetGeneralSettings().DebugMode),
				new AnalyticsDelayedEventSender(SendToAppsFlyer)));
		}
	}

	private void Start()
	{
		_appsFlyer.StartAppsFlyer();
	}

	/// <summary>
	/// The parameters come as key, value, key, value...; numbers and flags (as 1 or 0) go as numbers, the rest as text.
	/// </summary>
	private static void Track(string eventName, params object[] keysAndValues)
	{
		// A call made before the singleton exists, or after it is gone, returns without sending
		// anything.
		if (!HasInstance)
		{
			return;
		}
		var sender = Instance.Sender;
		// Stepping by two and stopping at i + 1 drops a trailing key that has no value; for
		// example ("a", 1, "b") sends only a = 1.
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			// Every even position must hold a string, or this cast throws.
			string key = (string)keysAndValues[i];
			// Types are matched in order. Anything unmatched, including enums such as BoosterType,
			// goes to the default case and is sent as its ToString text (for example "Broom").
			switch (keysAndValues[i + 1])
			{
				case int n:
					sender.AddParam(key, n);
					break;
				case bool b:
					sender.AddParam(key, b ? 1 : 0);
					break;
				// A float is widened so that floats and doubles reach the same double overload.
				case float f:
					sender.AddParam(key, (double)f);
					break;
				case double d:
					sender.AddParam(key, d);
					break;
				default:
					// A null value stays null instead of becoming the text "null".
					sender.AddParam(key, keysAndValues[i + 1] == null ? null : keysAndValues[i + 1].ToString());
					break;
			}
		}
		sender.Send(eventName);
	}

	private void SendToAppsFlyer(AnalyticsDelayedEvent e)
	{
		var values = new List<string>();
		// The three dictionaries may be null and are joined in the order ints, floats, strings.
		// For example, level = 5 and price = 1.5 become "level=5;price=1.5".
		if (e.DictInts != null) values.AddRange(e.DictInts.Select(p => p.Key + "=" + p.Value));
		// The invariant culture keeps the decimal point a dot whatever the device's locale.
		if (e.DictFloats != null) values.AddRange(e.DictFloats.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
		if (e.DictStrings != null) values.AddRange(e.DictStrings.Select(p => p.Key + "=" + p.Value));
		_appsFlyer.TrackCustomEvent(e.EventName, string.Join(";", values));
	}

	public void TrackMemoryWarningReceived()
	{
		Track("memory_warning");
	}

	public void TrackSpecialOfferPurchase(SpecialOffer offer)
	{
		Track("special_offer_purchase", "offer_id", offer.Id, "price", offer.GetLocalizedNewPriceText(), "rewards", offer.RewardsList.GetAnalyticsName());
	}

	public void TrackPurchase(Product product)
	{
		// The decimal price is cast so that it hits the double case rather than being sent as
		// text.
		Track("purchase", "product_id", product.definition.id, "price", (double)product.metadata.localizedPrice, "currency", product.metadata.isoCurrencyCode);
		_appsFlyer.TrackPurchase(product);
	}

	public void TrackNewFriendsInvited(int oldAmount, int newAmount)
	{
		Track("friends_invited", "old", oldAmount, "new", newAmount);
	}

	public void TrackReward(RewardsList rewards, string source, string category)
	{
		Track("reward", "rewards", rewards.GetFullAnalyticsName(), "source", source, "category", category);
	}

	public void TrackChallangePetUnlocked(string petId)
	{
		Track("pet_unlocked", "pet_id", petId);
	}

	public void TrackChallangeSkinUnlocked(string skinId)
	{
		Track("skin_unlocked", "skin_id", skinId);
	}

	public void TrackCustomizeLocation(ShopElement element, SourceParameters source, int price)
	{
		Track("customize_location", "item_id", element.Id, "source_id", source.sourceId, "source_type", source.sourceTypeId, "price", price);
	}

	public void TrackUsePowerUp(int level, BoosterType type, int count, bool isChallenge)
	{
		// The booster type is sent as its name, and the challenge flag as 1 or 0.
		Track("use_powerup", "level", level, "type", type, "count", count, "challenge", isChallenge);
	}

	public void TrackUseTurnsRefill(int packageIndex, int price)
	{
		Track("turns_refill", "package", packageIndex, "price", price);
	}

	public void TrackUseReturnLizard(int price)
	{
		Track("return_lizard", "price", price);
	}

	public void TrackTournamentTutorialSequence(int sequence)
	{
		Track("tournament_tutorial", "sequence", sequence);
	}

	public void SendMatch3FUE(string mechanicName, int step, bool done)
	{
		Track("match3_fue", "mechanic", mechanicName, "step", step, "done", done);
	}

	public void SendMoveAfterMatch3FUE(string fueKey)
	{
		Track("match3_fue_move", "fue_key", fueKey);
	}

	public void TrackLevelStart(int level, LevelStartAnalyticsData data, ABLevelData abLevelData)
	{
		Track("level_start", "level", level, "level_version", data.levelVersion, "source", AnalyticsUtils.GetLevelSourceTypeId(), "challenge_id", data.challengeId,
			"boosts_before_level", data.BoostUsageBeforeLevel());
	}

	public void TrackLevelCompleted(int level, LevelEndAnalyticsData data, ABLevelData abLevelData)
	{
		TrackLevelEnd("level_complete", level, data);
		// Only a completed level is also reported to AppsFlyer as an achieved level; a failed
		// level goes only through Track.
		_appsFlyer.TrackLevelAchieved(level);
	}

	public void TrackLevelFailed(int level, LevelEndAnalyticsData data, ABLevelData abLevelData)
	{
		TrackLevelEnd("level_fail", level, data);
	}

	/// <summary>
	/// The shared builder keeps the completion and fail events' parameter sets identical, differing
	/// only in the event name.
	/// </summary>
	private static void TrackLevelEnd(string eventName, int level, LevelEndAnalyticsData d)
	{
		int typeId;
		d.GetBackOfficeTypeId(out typeId);
		Track(eventName, "level", level, "level_version", d.levelVersion, "level_type", d.GetLevelType(), "type_id", typeId, "challenge_id", d.GetLevelTypeId(),
			"success", d.isSuccess, "duration", d.durationSeconds, "moves_left", d.movesLeft, "moves_spent", d.movesSpent, "add_moves_spent", d.addMovesSpent,
			"tries", d.tries, "near_win", d.isNearWin, "boosts_before_level", d.BoostUsageBeforeLevel(), "boosts_on_level", d.BoostUsageOnLevel(),
			"refills", d.refillCount, "coins_spent", d.coinsSpent, "coins_earned", d.coinsEarned, "keys_earned", d.keysEarned, "deposits", d.depositsCount,
			"gross", d.gross, "depositor", d.isDepositor, "ad_views", d.rewardedVideoViews, "losing_streak", d.losingStreak, "mechanics", d.mechString,
			"coins", d.balance.GetCoins());
	}

	public void TrackTournamentScore(int level, LevelEndAnalyticsData data, ABLevelData abLevelData, M3Tournaments.ScoreData scoreData)
	{
		Track("tournament_score", "level", level, "score", scoreData.scoreReceived);
	}

}//EndOfclass
