using System;
using Match3Engine;

/// <summary>
/// Which kind of match-3 level was played: the sequence mode and, for a daily challenge, its key.
/// </summary>
[Serializable]
public class Match3LevelType
{
	public LevelSequenceMod sequenceMode;
	public string key;

	/// <summary>
	/// A filter matches a level of its mode; a filter with a key matches only that key.
	/// </summary>
	public bool CheckFilter(Match3LevelType type)
	{
		return type != null && type.sequenceMode == sequenceMode && (string.IsNullOrEmpty(key) || key == type.key);
	}
}
