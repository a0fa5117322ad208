/*
 * Fills the sibling Image with a named sprite from an asset bundle during Awake. When no bundle
 * name is set, it uses uibundle.
 */
using UnityEngine;
using UnityEngine.UI;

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
		if (_loaded)
		{
			return;
		}

		// An empty sprite name means nothing is loaded.
		if (!string.IsNullOrEmpty(_spriteName))
		{
			string bundleName = string.IsNullOrEmpty(_bundleName) ? "uibundle" : _bundleName;
			Image image = GetComponent<Image>();
			// If the bundle is not loaded yet, _loaded stays false so a later LoadSprite call can
			// try again; after a success, further calls do nothing.
			if (AssetBundlesLoader.Instance.IsAssetBundleLoaded(bundleName))
			{
				_loaded = true;
				image.sprite = AssetBundlesLoader.Instance.GetBundleAssetByName<Sprite>(bundleName, _spriteName, _useCache);
			}
		}
	}
}
