using UnityEngine;

/// <summary>
/// A level that an A/B test plays instead of the default one.
/// </summary>
public class ABLevelData
{
	public class LevelAsset
	{
		public TextAsset asset;
	}

	public LevelAsset asset = new LevelAsset();
}
