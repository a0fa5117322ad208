using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the sibling Image from an asset bundle, falling back to "uibundle" when no bundle name is
/// set.
/// </summary>
[RequireComponent(typeof(Image))]
public class UISpriteLoader : MonoBehaviour
{
	[SerializeField]
	private string _bundleName;

	[SerializeField]
	private string _spriteName;

	[SerializeField]
	private bool _useCache;

	private bool _loaded;

	private void Awake()
	{
		LoadSprite();
	}

	public void LoadSprite()
	{
		// Once a sprite is assigned, later calls do nothing.
		if (_loaded)
		{
			return;
		}

		if (!string.IsNullOrEmpty(_spriteName))
		{
			string text = (string.IsNullOrEmpty(_bundleName) ? "uibundle" : _bundleName);
			Image component = GetComponent<Image>();
			// If the bundle is not loaded yet, _loaded stays false and a later LoadSprite call can
			// retry. Awake makes only the first attempt.
			if (MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded(text))
			{
				_loaded = true;
				component.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<Sprite>(text, _spriteName, _useCache);
			}
		}
	}
}
