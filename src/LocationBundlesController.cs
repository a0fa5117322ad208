using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

/// <summary>
/// Loads the asset bundles of the locations listed in the "location_bundles" settings XML, one a frame,
/// and tells how far it has got. The load succeeds when AssetBundlesLoader has every listed bundle.
/// </summary>
public class LocationBundlesController
{
	public const string CONFIG_PATH = "location_bundles";

	private readonly List<BundleLoadInfo> _bundles = new List<BundleLoadInfo>();

	private readonly List<BundleLoadInfo> _loaded = new List<BundleLoadInfo>();

	private int _processed;

	/// <summary>
	/// Reads the &lt;bundle name=".." type=".." location=".."/&gt; entries.
	/// </summary>
	public LocationBundlesController()
	{
		var xml = AssetBundlesLoader.Instance.GetSettingsXMLAsset(null, CONFIG_PATH);
		if (!xml)
		{
			return;
		}
		var reader = XmlReader.Create(new MemoryStream(xml.bytes));
		while (reader.ReadToFollowing("bundle"))
		{
			_bundles.Add(new BundleLoadInfo
			{
				bundleName = reader.GetAttribute("name"),
				bundleType = (BundleLoadInfo.BundleType)Enum.Parse(typeof(BundleLoadInfo.BundleType), reader.GetAttribute("type") ?? "Location", true),
				locationIndex = Convert.ToInt32(reader.GetAttribute("location"))
			});
		}
	}

	public void LoadAssetsToScene(Action onStart, Action<bool> onLoaded)
	{
		GameController.Instance.StartCoroutine(Load(onStart, onLoaded));
	}

	private IEnumerator Load(Action onStart, Action<bool> onLoaded)
	{
		_loaded.Clear();
		_processed = 0;
		onStart();
		foreach (var bundle in _bundles)
		{
			yield return null;
			if (AssetBundlesLoader.Instance.IsAssetBundleLoaded(bundle.bundleName))
			{
				_loaded.Add(bundle);
			}
			_processed++;
		}
		onLoaded(_loaded.Count == _bundles.Count);
	}

	public float GetProgressValue()
	{
		return _bundles.Count == 0 ? 1f : (float)_processed / _bundles.Count;
	}

	public string GetProgressString()
	{
		return Mathf.RoundToInt(GetProgressValue() * 100f) + "%";
	}

	public IEnumerable<LocationController.LoadedBundle> GetLoadedBundlesByLocationIndex()
	{
		return _loaded.OrderBy(b => b.locationIndex)
			.Select(b => new LocationController.LoadedBundle { bundleName = b.bundleName, bundleType = b.bundleType });
	}
}//EndOfclass
