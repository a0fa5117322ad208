using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Match3Engine.FUE;
using UnityEngine;

/// <summary>
/// Looks assets up in the named asset bundles, falling back to Resources. A bundle is a folder
/// under bundlesRoot, and an asset is a file in it named after the asset.
/// </summary>
public class AssetBundlesLoader : MonoSingleton<AssetBundlesLoader>
{
	public const string SettingsBundle = "settings";

	public string bundlesRoot;

	private readonly Dictionary<string, UnityEngine.Object> _cache = new Dictionary<string, UnityEngine.Object>();

	private string GetBundlePath(string bundle)
	{
		return string.IsNullOrEmpty(bundlesRoot) ? null : Path.Combine(bundlesRoot, bundle);
	}

	public bool IsAssetBundleLoaded(string bundle)
	{
		string path = GetBundlePath(bundle);
		return path != null && Directory.Exists(path);
	}

	/// <summary>
	/// The bundle's file of that name (without extension, or with the given one), searched in all the bundle's folders.
	/// </summary>
	private string FindBundleFile(string bundle, string name, string extension = null)
	{
		if (string.IsNullOrEmpty(name) || !IsAssetBundleLoaded(bundle))
		{
			return null;
		}
		string fileName = Path.GetFileName(name);
		return Directory.GetFiles(GetBundlePath(bundle), "*", SearchOption.AllDirectories)
			.Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
			.OrderBy(f => f, StringComparer.Ordinal)
			.FirstOrDefault(f => string.IsNullOrEmpty(extension)
				? string.Equals(Path.GetFileNameWithoutExtension(f), fileName, StringComparison.OrdinalIgnoreCase)
				: string.Equals(Path.GetFileName(f), fileName + "." + extension, StringComparison.OrdinalIgnoreCase));
	}

	private static T LoadFile<T>(string file) where T : UnityEngine.Object
	{
		string assetName = Path.GetFileNameWithoutExtension(file);
		UnityEngine.Object asset = null;
		if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
		{
			asset = new TextAsset(File.ReadAllBytes(file));
		}
		else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
		{
			var so = ScriptableObject.CreateInstance(typeof(T));
			JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
			asset = so;
		}
		else if (typeof(T) == typeof(Sprite))
		{
			asset = new Sprite(assetName);
		}
		else if (typeof(T) == typeof(AudioClip))
		{
			asset = new AudioClip(assetName, 0f);
		}
		if (asset != null)
		{
			asset.name = assetName;
		}
		return asset as T;
	}

	private T LoadBundleAsset<T>(string bundle, string name, string extension, bool useCache) where T : UnityEngine.Object
	{
		string key = bundle + "/" + name + "." + extension + ":" + typeof(T).Name;
		UnityEngine.Object cached;
		if (useCache && _cache.TryGetValue(key, out cached) && cached != null)
		{
			return cached as T;
		}
		string file = FindBundleFile(bundle, name, extension);
		T asset = file == null ? null : LoadFile<T>(file);
		if (useCache && asset != null)
		{
			_cache[key] = asset;
		}
		return asset;
	}

	/// <summary>
	/// The bundle's asset of that name; the settings bundle falls back to the Resources settings folder.
	/// </summary>
	public T GetBundleAssetByName<T>(string bundle, string name, bool useCache = false) where T : UnityEngine.Object
	{
		T asset = LoadBundleAsset<T>(bundle, name, null, useCache);
		return asset == null && bundle == SettingsBundle ? Resources.Load<T>(ResourceManager.SettingsFolder + name) : asset;
	}

	/// <summary>
	/// A file of the bundle's folder, else the Resources asset folder/name.
	/// </summary>
	public T GetResourceAsset<T>(string bundle, string folder, string name, string extension, bool useCache) where T : UnityEngine.Object
	{
		string path = string.IsNullOrEmpty(folder) ? name : folder + "/" + name;
		return LoadBundleAsset<T>(bundle, path, extension, useCache) ?? Resources.Load<T>(path);
	}

	/// <summary>
	/// A settings text of the bundle (the settings bundle when none is named), else the Resources file at resourcePath.
	/// </summary>
	public TextAsset GetSettingsXMLAsset(string bundle, string name, string resourcePath = null)
	{
		string assetName = string.IsNullOrEmpty(name) ? Path.GetFileName(resourcePath) : name;
		return GetBundleAssetByName<TextAsset>(bundle ?? SettingsBundle, assetName, true)
			?? Resources.Load<TextAsset>(string.IsNullOrEmpty(resourcePath) ? assetName : resourcePath);
	}

	public FUESettings GetFUESettings(string bundle = null, string name = null)
	{
		string assetName = name ?? "FUESettings";
		return GetBundleAssetByName<FUESettings>(bundle ?? SettingsBundle, assetName, true)
			?? Resources.Load<FUESettings>(ResourceManager.SettingsFolder + assetName);
	}
}//EndOfclass
