using System;
using System.Collections.Generic;
using Match3Engine;
using UnityEngine;

/// <summary>
/// The back-office type ids of level kinds: by sequence mode, optionally narrowed to a challenge.
/// </summary>
public class AnalyticsSettings : ScriptableObject
{
	[Serializable]
	public class LevelTypeId
	{
		public LevelSequenceMod sequenceMode;
		public string challengeId;
		public int typeId;
	}

	public List<LevelTypeId> levelTypeIds = new List<LevelTypeId>();

	/// <summary>
	/// An entry for this challenge wins over the mode's entry without a challenge id.
	/// </summary>
	public bool TryGetTypeId(LevelSequenceMod sequenceMode, string challengeId, out int value)
	{
		var entry = levelTypeIds.Find(x => x.sequenceMode == sequenceMode && !string.IsNullOrEmpty(challengeId) && x.challengeId == challengeId)
			?? levelTypeIds.Find(x => x.sequenceMode == sequenceMode && string.IsNullOrEmpty(x.challengeId));
		value = entry == null ? 0 : entry.typeId;
		return entry != null;
	}
}
