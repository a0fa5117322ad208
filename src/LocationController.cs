/*
 * Keeps the location's buildings and shadow groups. Constructing it reads the buildings XML config
 * into two maps of the same Building objects, one keyed by name and one by save id.
 * LoadLocationAssets pauses actions, shows a loading screen and starts bundle loading. When
 * loading ends, OnAssetsLoad links scene building and plantation objects to their entries by name,
 * hides the screen, resumes actions, raises the game's location-loaded event and refreshes scene
 * variants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using UnityEngine;

public class LocationController
{
    public const string CONFIG_PATH = "buildings";

    /// <summary>
    /// Both maps hold the same Building instances and are filled together in ReadConfig.
    /// </summary>
    private readonly Dictionary<string, Building> _buildings = new Dictionary<string, Building>();
    private readonly Dictionary<string, LocationShadows> _locationShadows = new Dictionary<string, LocationShadows>();
    private readonly Dictionary<int, Building> _buildingsMapper = new Dictionary<int, Building>();

	/// <summary>
	/// Found on the first UpdateVariants call and reused afterwards, so variant components added
	/// later are not picked up.
	/// </summary>
	private SceneVariantComponent[] _variants;

    private LocationBundlesController _bundlesController;

    public bool IsApplied { get; set; }

    public LocationController()
    {
        // The config is read before the bundle controller exists; ReadConfig does not need it.
        Initialize();
        _bundlesController = new LocationBundlesController();
    }

    public Dictionary<string, Building> GetBuildings()
    {
        return _buildings;
    }

    public Building GetBuildingByName(string nameId)
    {
        // Unknown names give null rather than throwing.
        return _buildings.ContainsKey(nameId)
            ? _buildings[nameId] : null;
    }

    public Building GetBuildingBySaveID(int sid)
    {
        Building result;
        return _buildingsMapper.TryGetValue(sid, out result) ? result : null;
    }

    public void ProgressBuilding(string buildingName, string skinName)
    {
        var building = GetBuildingByName(buildingName);
        if (building != null)
            building.StepProgress(skinName);

        // Saves even when the name is unknown and nothing changed.
        StorageController.Instance.SaveAll();
    }

    public void Initialize()
    {
        // Calling this again rereads the config: existing entries are kept and their ReadXml runs
        // again on the new data.
        ReadConfig(CONFIG_PATH);
    }

    public void LinkBuildings()
    {
        // Scene objects whose buildingName has no config entry are skipped.
        var buildingGOs = UnityEngine.Object.FindObjectsOfType<BuildingGameObject>();
        foreach (var go in buildingGOs)
        {
            if (_buildings.ContainsKey(go.buildingName))
            {
                var building = _buildings[go.buildingName];
                building.SetGameObject(go);
            }
        }
        var plantations = UnityEngine.Object.FindObjectsOfType<Plantation>();
        foreach (var go in plantations)
        {
            if (_buildings.ContainsKey(go.buildingName))
            {
                var building = _buildings[go.buildingName];
                building.SetGameObject(go);
            }
        }
    }

    public void LoadLocationAssets()
    {
        if (ResourceManager.GetGeneralSettings().DebugMode) 
            Debug.LogWarning("Start load location bundles");
        
        // Actions stay paused until OnAssetsLoad runs.
        ActionManager.Instance.Pause(true);
        _bundlesController.LoadAssetsToScene(OnAssetsStartLoad, OnAssetsLoad);
    }

    public string GetLoadingProgressString()
    {
        return _bundlesController.GetProgressString();
    }

    public float GetLoadingProgressValue()
    {
        return _bundlesController.GetProgressValue();
    }

    public IEnumerable<LoadedBundle> GetLoadedBundlesByLocationIndex()
    {
        return _bundlesController.GetLoadedBundlesByLocationIndex();
    }

    public void UnloadAllLocationBundles()
    {
    }

	public void UpdateVariants()
	{
		if (_variants == null)
		{
			_variants = UnityEngine.Object.FindObjectsOfType<SceneVariantComponent>();
		}
		for (int i = 0; i < _variants.Length; i++)
		{
			_variants[i].UpdateSceneVariant();
		}
	}

    #region Получение актива

    private void UpdateBuildingByProgress()
    {
    }
    #endregion
    #region Assets loader events

    private void OnAssetsStartLoad()
    {
        ShowLoadingScreen();
    }
	
    private void OnAssetsLoad(bool value)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
            Debug.LogWarningFormat("Location bundles loaded (result: {0})", value);

        // The rest runs whatever the result; IsApplied is the only record of a failed load.
        IsApplied = value;

        // Linking happens after loading so objects brought in by the bundles are found.
        LinkBuildings();
        HideLoadingScreen();
        ActionManager.Instance.Pause(false);

        GameController.Instance.OnLocationAssetsLoad?.Invoke();
		
		UpdateVariants();
    }

    private void ShowLoadingScreen()
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
            Debug.LogWarning("Location bundles - show loading screen");

        // When the scene loading screen is not showing, the separate bundles screen is opened
        // instead; HideLoadingScreen checks the same visibility to close the matching one.
        var loadingScreen = UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen");
        if (!loadingScreen.IsWindowVisible())
        {
            UIMainController.Instance.GetWindow("BundlesLoadingScreen").OpenWindow();
        }
        
        loadingScreen.ChangeLoadingMode(UISceneLoadingScreen.LoadingMode.Locations);
    }
	
    private void HideLoadingScreen()
    {
        var loadingScreen = UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen");
        if (!loadingScreen.IsWindowVisible())
        {
            UIMainController.Instance.GetWindow("BundlesLoadingScreen").CloseWindow();
        }
        else
        {
            UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen").CloseWindow();
        }

        loadingScreen.ChangeLoadingMode(UISceneLoadingScreen.LoadingMode.Default);
    }
	
    #endregion
    #region Read-Write utilities

    /// <summary>
    /// Чтение из xml конфига
    /// </summary>
    public bool ReadConfig(string path)
    {
        var configXml = AssetBundlesLoader.Instance.GetSettingsXMLAsset(null, CONFIG_PATH);

        // A missing asset is logged and false returned, leaving both maps unchanged.
        if (!configXml)
        {
            Debug.Log("Problem loading Location XML");
            return false;
        }

        var stream = new MemoryStream(configXml.bytes);
        var xmlReader = XmlReader.Create(stream);
        xmlReader.MoveToContent();

        // Visits every building element in document order, at any depth.
        while (xmlReader.ReadToFollowing("building"))
        {
            if (xmlReader.NodeType == XmlNodeType.Element)
            {
                var name = xmlReader.GetAttribute("name");
                // A missing sid attribute converts to 0; a non-numeric one throws FormatException.
                var sid = Convert.ToInt32(xmlReader.GetAttribute("sid"));

                // A repeated name reuses its existing Building, so ReadXml runs once per element
                // with that name; a new name whose sid is already mapped makes Dictionary.Add
                // throw ArgumentException.
                if (!_buildings.ContainsKey(name))
                {
                    var building = new Building
                    {
                        buildingName = name,
                        saveId = sid
                    };
                    _buildings.Add(name, building);
                    _buildingsMapper.Add(sid, building);
                }

                // ReadSubtree limits the building's reader to this element and its children.
                _buildings[name].ReadXml(xmlReader.ReadSubtree());
            }
        }

        return true;
    }
	#endregion
    #region Shadows

    public void AddLocationShadow(LocationShadows location)
    {
        // Registering a name again replaces the earlier shadows object.
        if (!_locationShadows.ContainsKey(location.locationName))
        {
            _locationShadows.Add(location.locationName, location);
        }
        else
        {
            _locationShadows[location.locationName] = location;
        }
    }

    public void ChangeLocationShadow(string locationName, bool inShadow)
    {
        // Unknown location names are ignored.
        if (_locationShadows.ContainsKey(locationName))
        {
            if (inShadow)
            {
                _locationShadows[locationName].ChangeSpritesColorInTime();
            }
            else
            {
                _locationShadows[locationName].RestoreToWhiteInTime();
            }
        }
    }
    #endregion

    public struct LoadedBundle
    {
        public string bundleName;
        public BundleLoadInfo.BundleType bundleType;
    }
}
