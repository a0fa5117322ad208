// Headless stand-in for the NativeShare plug-in: there is no share sheet, so Share() writes what it was given to the log.
using UnityEngine;

public class NativeShare
{
	string _text;
	string _url;

	public NativeShare SetText(string text)
	{
		_text = text;
		return this;
	}

	public NativeShare SetUrl(string url)
	{
		_url = url;
		return this;
	}

	public void Share()
	{
		Debug.Log("[NativeShare] text: " + _text + " | url: " + _url);
	}
}
