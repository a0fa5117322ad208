/*
 * Loads the game's settings assets from Resources and caches each one in a static field. Each
 * getter returns its cached asset, or calls LoadSettings on the first call and stores the result.
 * LoadSettings falls back to a new default instance when no asset exists, so the getters never
 * hand back null. GetResource loads any other resource by path without caching and returns null
 * when it is missing.
 */
using UnityEngine;

/// <summary>
/// The game's settings assets and resources, read from Resources.
/// </summary>
public static class ResourceManager
{
	public const string SettingsFolder = "Settings/";

	private static GeneralSettings _generalSettings;
	private static GameSettings _gameSettings;
	private static TournamentSettings _tournamentSettings;
	private static AnalyticsSettings _analyticsSettings;

	public static GeneralSettings GetGeneralSettings()
	{
		// The assignment expression yields the loaded asset, so the first call both caches and
		// returns it; later calls read the field directly.
		return _generalSettings ?? (_generalSettings = LoadSettings<GeneralSettings>());
	}

	public static GameSettings GetGameSettings()
	{
		return _gameSettings ?? (_gameSettings = LoadSettings<GameSettings>());
	}

	public static TournamentSettings GetTournamentSettings()
	{
		return _tournamentSettings ?? (_tournamentSettings = LoadSettings<TournamentSettings>());
	}

	public static AnalyticsSettings GetAnalyticsSettings()
	{
		return _analyticsSettings ?? (_analyticsSettings = LoadSettings<AnalyticsSettings>());
	}

	private static JournalSettings _journalSettings;

	public static JournalSettings GetJournalSettings()
	{
		return _journalSettings ?? (_journalSettings = LoadSettings<JournalSettings>());
	}

	private static SocialSettings _socialSettings;

	public static SocialSettings GetSocialSettings()
	{
		return _socialSettings ?? (_socialSettings = LoadSettings<SocialSettings>());
	}

	private static RouletteItemsCollections _rouletteItemsCollections;

	public static RouletteItemsCollections GetRouletteItemsCollections()
	{
		return _rouletteItemsCollections ?? (_rouletteItemsCollections = LoadSettings<RouletteItemsCollections>());
	}

	/// <summary>
	/// The settings asset named after its type, or its defaults when the asset is missing.
	/// </summary>
	private static T LoadSettings<T>() where T : ScriptableObject
	{
		// The asset must sit at "Settings/" plus the type's class name, e.g.
		// "Settings/GameSettings" for GameSettings.
		T settings = Resources.Load<T>(SettingsFolder + typeof(T).Name);
		if (settings == null)
		{
			Debug.LogError("[ResourceManager] No settings asset " + SettingsFolder + typeof(T).Name);
			settings = ScriptableObject.CreateInstance<T>();
		}
		return settings;
	}

	/// <summary>
	/// A resource by its path, or by a folder and a name within it.
	/// </summary>
	public static T GetResource<T>(string path, string name = null) where T : Object
	{
		// For example, path "Icons/" and name "coin" give "Icons/coin": trailing slashes are
		// trimmed so none doubles, and a null or empty name uses the path as it is.
		string fullPath = string.IsNullOrEmpty(name) ? path : path.TrimEnd('/') + "/" + name;
		T resource = Resources.Load<T>(fullPath);
		if (resource == null)
		{
			Debug.LogError("[ResourceManager] No resource " + fullPath);
		}
		return resource;
	}
}
