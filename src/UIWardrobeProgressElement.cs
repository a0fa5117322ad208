/*
 * A progress marker with three alternative visuals: bottom, top and center. SetElementType
 * activates only the chosen one. SetTextValue and SetColor write into all three, including
 * inactive children, so switching the type keeps the text and tint already set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWardrobeProgressElement : MonoBehaviour
{
	public enum PrElementType
	{
		Bottom,
		Top,
		Center
	}

	public GameObject BottomElement;

	public GameObject TopElement;

	public GameObject CenterElement;

	public void SetColor()
	{
		// True includes inactive children, so the variants that aren't shown are tinted as well.
		Image[] bottomImages = BottomElement.GetComponentsInChildren<Image>(true);
		if (bottomImages.Length > 0)
		{
			for (int i = 0; i < bottomImages.Length; i++)
			{
				// Green with alpha 150 out of 255, about 59% opacity.
				bottomImages[i].color = new Color32(90, 253, 84, 150);
			}
		}
		Image[] topImages = TopElement.GetComponentsInChildren<Image>(true);
		if (topImages.Length > 0)
		{
			for (int j = 0; j < topImages.Length; j++)
			{
				topImages[j].color = new Color32(90, 253, 84, 150);
			}
		}
		Image[] centerImages = CenterElement.GetComponentsInChildren<Image>(true);
		if (centerImages.Length > 0)
		{
			for (int k = 0; k < centerImages.Length; k++)
			{
				centerImages[k].color = new Color32(90, 253, 84, 150);
			}
		}
	}

	public void SetTextValue(string text)
	{
		// Inactive children are included, so every variant carries the same text.
		TMPro.TMP_Text[] bottomTexts = BottomElement.GetComponentsInChildren<TMPro.TMP_Text>(true);
		if (bottomTexts.Length > 0)
		{
			for (int i = 0; i < bottomTexts.Length; i++)
			{
				bottomTexts[i].text = text;
			}
		}
		TMPro.TMP_Text[] topTexts = TopElement.GetComponentsInChildren<TMPro.TMP_Text>(true);
		if (topTexts.Length > 0)
		{
			for (int j = 0; j < topTexts.Length; j++)
			{
				topTexts[j].text = text;
			}
		}
		TMPro.TMP_Text[] centerTexts = CenterElement.GetComponentsInChildren<TMPro.TMP_Text>(true);
		if (centerTexts.Length > 0)
		{
			for (int k = 0; k < centerTexts.Length; k++)
			{
				centerTexts[k].text = text;
			}
		}
	}

	public void SetElementType(PrElementType type)
	{
		// Hiding all three first leaves only the requested variant active.
		DisableElements();
		switch (type)
		{
		case PrElementType.Bottom:
			BottomElement.SetActive(true);
			break;
		case PrElementType.Center:
			CenterElement.SetActive(true);
			break;
		case PrElementType.Top:
			TopElement.SetActive(true);
			break;
		}
	}

	private void DisableElements()
	{
		BottomElement.SetActive(false);
		CenterElement.SetActive(false);
		TopElement.SetActive(false);
	}

	public void ChangeStatusToPassed()
	{
		// In this code, passed status is only the green tint from SetColor.
		SetColor();
	}
}
