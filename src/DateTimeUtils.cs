using System;
using System.Globalization;

/// <summary>
/// Date helpers.
/// </summary>
public static class DateTimeUtils
{
	/// <summary>
	/// A date written as the number yyyyMMdd (e.g. 20190315); DateTime.MinValue for 0 or a number that is no date.
	/// </summary>
	public static DateTime ParseIntDate(int date)
	{
		DateTime result;
		return DateTime.TryParseExact(date.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : DateTime.MinValue;
	}

	/// <summary>
	/// The current unix time in seconds: the server's once it has told it, the device's clock before.
	/// </summary>
	public static int GetCurrentTime()
	{
		if (GameServer.Instance.HasServerTime)
		{
			return GameServer.Instance.GetServerTime().value;
		}
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	/// <summary>
	/// Unix seconds of a server date ("yyyy-MM-dd HH:mm" and the like, UTC); 0, no limit, for no date.
	/// </summary>
	public static int ParceDateString(string date)
	{
		DateTime result;
		return DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result) ? DateTimeToUnixTime(result) : 0;
	}

	/// <summary>
	/// Unix seconds of a date read as UTC.
	/// </summary>
	public static int DateTimeToUnixTime(DateTime dateTime)
	{
		return (int)new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc)).ToUnixTimeSeconds();
	}
}
