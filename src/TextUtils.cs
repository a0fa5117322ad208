using System;

public static class TextUtils
{
	/// <summary>
	/// A duration as a countdown: "2d 03:04:05" with days, "03:04:05" with hours, else "04:05".
	/// A negative duration reads as zero.
	/// </summary>
	public static string SecondsToText(int seconds)
	{
		var ts = TimeSpan.FromSeconds(Math.Max(0, seconds));
		if (ts.Days > 0)
			return string.Format("{0}d {1:00}:{2:00}:{3:00}", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
		if (ts.Hours > 0)
			return string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
		return string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
	}
}//EndOfclass
