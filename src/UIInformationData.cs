/*
 * A ScriptableObject asset that holds an information type plus title and text IDs. The getters
 * return the stored IDs as they are, not resolved text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "UIInformationData", menuName = "Scriptable Objects/UIInformationData")]
public class UIInformationData : ScriptableObject
{
	public InformationType informType;

	public string titleID;

	public string textID;

	public string GetTitle()
	{
		return titleID;
	}

	public string GetContent()
	{
		return textID;
	}

	public InformationType GetInformationType()
	{
		return informType;
	}
}
