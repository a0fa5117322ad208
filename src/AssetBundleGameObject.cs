using System;
using UnityEngine;

/// <summary>
/// A GameObject asset (a window or icon prefab) kept in an asset bundle, named by the bundle and its path there.
/// </summary>
[Serializable]
public class AssetBundleGameObject
{
	public string bundleName;
	public string assetPath;

	/// <summary>
	/// The prefab from its bundle, else from Resources; null when neither holds it.
	/// </summary>
	public GameObject GetSource()
	{
		return AssetBundlesLoader.Instance.GetResourceAsset<GameObject>(bundleName, null, assetPath, null, true);
	}
}//EndOfclass
