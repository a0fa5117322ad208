/*
 * Builds TextMesh Pro rich-text strings by putting a color tag in front of each text part.
 */
using System.Collections.Generic;
using TMPro;

public static class UITextMultyColor
{
	public const string COLOR_WHITE_KEY = "#FFFFFF";

	public const string COLOR_BROWN_KEY = "#C15A3C";

	public const string COLOR_RED_KEY = "#FF0000";

	public const string COLOR_LIGHT_RED_KEY = "#FE4B06";

	public static string GetStringWithColorKeys(KeyValuePair<string, string> firstPartData, KeyValuePair<string, string> secondPartData)
	{
		// Each pair holds the text as Key and the color as Value. For example, ("Hi",
		// COLOR_RED_KEY) and ("there", COLOR_WHITE_KEY) give
		// "<color=#FF0000>Hi<color=#FFFFFF>there", with no closing tags.
		return GetTagFromColor(firstPartData.Value) + firstPartData.Key + GetTagFromColor(secondPartData.Value) + secondPartData.Key;
	}

	public static string GetTagFromColor(string color)
	{
		// Replace swaps the word key in the template for the given color string.
		return "<color=key>".Replace("key", color);
	}
}
