/// <summary>
/// Helpers over the localized texts.
/// </summary>
public static class LocalizationUtils
{
	/// <summary>
	/// The text of key in the form for count: "key_one" for one, "key_other" otherwise, else the
	/// key's own text; a {0} in it takes the count.
	/// </summary>
	public static string GetPluralized(string key, string sheet, int count)
	{
		string pluralKey = key + (count == 1 ? "_one" : "_other");
		string text = Language.Get(pluralKey, sheet);
		if (text == pluralKey)
		{
			text = Language.Get(key, sheet);
		}
		return text.Contains("{0}") ? string.Format(text, count) : text;
	}
}
