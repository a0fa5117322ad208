// Headless stand-in for the UniClipboard plug-in: the text goes to the engine's clipboard (GUIUtility.systemCopyBuffer), as in the editor, and to the log.
using UnityEngine;

public class UniClipboard
{
	public static void SetText(string str)
	{
		GUIUtility.systemCopyBuffer = str;
		Debug.Log("[UniClipboard] " + str);
	}
}
