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
}
