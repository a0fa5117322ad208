using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Localized texts. A sheet is a JSON object of key to text in Resources/Localization/&lt;sheet&gt;;
/// a key the sheet lacks reads as the key itself.
/// </summary>
public static class Language
{
	private static readonly Dictionary<string, Dictionary<string, string>> _sheets = new Dictionary<string, Dictionary<string, string>>();

	public static string Get(string key, string sheet)
	{
		Dictionary<string, string> texts;
		if (!_sheets.TryGetValue(sheet, out texts))
		{
			var asset = Resources.Load<TextAsset>("Localization/" + sheet);
			texts = asset != null ? JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text) : new Dictionary<string, string>();
			_sheets[sheet] = texts;
		}
		string text;
		return texts.TryGetValue(key, out text) ? text : key;
	}
}//EndOfclass
