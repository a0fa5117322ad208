using System;

/// <summary>
/// The daily challenges: special levels the server offers for a day.
/// </summary>
public class DailyChallengeSystem
{
	[Flags]
	public enum FUEsStep
	{
		None = 0,
		WonDc = 1
	}

	/// <summary>
	/// Refreshes the challenges' state. No challenge is held until the server offers one, so there
	/// is nothing to refresh yet.
	/// </summary>
	public void UpdateChallangesInfo()
	{
	}

	public System.Collections.Generic.List<DailyChallenge> challenges = new System.Collections.Generic.List<DailyChallenge>();

	/// <summary>The id of the challenge being played; null when none is.</summary>
	public string playingChallengeId;

	public DailyChallenge GetDailyChallengeById(string id)
	{
		return challenges.Find(x => x.Id == id);
	}

	public DailyChallenge GetCurrentPlayingChallenge()
	{
		return GetDailyChallengeById(playingChallengeId);
	}
}//EndOfclass
