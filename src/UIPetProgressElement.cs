using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One segment of a pet progress bar: exactly one of three shapes is shown. It also holds a pet
/// icon.
/// </summary>
public class UIPetProgressElement : MonoBehaviour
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

	public Image PetSprite;

	/// <summary>
	/// Tints every Image under all three shapes, inactive ones included, with green at alpha 150 of
	/// 255. Changing shape later keeps the tint. Nothing here restores the original colours.
	/// </summary>
	public void SetColor()
	{
		Image[] componentsInChildren = BottomElement.GetComponentsInChildren<Image>(true);
		if (componentsInChildren.Length > 0)
		{
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].color = new Color32(90, 253, 84, 150);
			}
		}
		Image[] componentsInChildren2 = TopElement.GetComponentsInChildren<Image>(true);
		if (componentsInChildren2.Length > 0)
		{
			for (int j = 0; j < componentsInChildren2.Length; j++)
			{
				componentsInChildren2[j].color = new Color32(90, 253, 84, 150);
			}
		}
		Image[] componentsInChildren3 = CenterElement.GetComponentsInChildren<Image>(true);
		if (componentsInChildren3.Length > 0)
		{
			for (int k = 0; k < componentsInChildren3.Length; k++)
			{
				componentsInChildren3[k].color = new Color32(90, 253, 84, 150);
			}
		}
	}

	public void SetPetSprite(Sprite img)
	{
		PetSprite.sprite = img;
	}

	/// <summary>
	/// Writes to all three shapes, inactive ones included, so switching shape later keeps the text.
	/// </summary>
	public void SetTextValue(string text)
	{
		TMPro.TMP_Text[] componentsInChildren = BottomElement.GetComponentsInChildren<TMPro.TMP_Text>(true);

		if (componentsInChildren.Length > 0)
		{
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].text = text;
			}
		}
		TMPro.TMP_Text[] componentsInChildren2 = TopElement.GetComponentsInChildren<TMPro.TMP_Text>(true);
		if (componentsInChildren2.Length > 0)
		{
			for (int j = 0; j < componentsInChildren2.Length; j++)
			{
				componentsInChildren2[j].text = text;
			}
		}
		TMPro.TMP_Text[] componentsInChildren3 = CenterElement.GetComponentsInChildren<TMPro.TMP_Text>(true);
		if (componentsInChildren3.Length > 0)
		{
			for (int k = 0; k < componentsInChildren3.Length; k++)
			{
				componentsInChildren3[k].text = text;
			}
		}
	}

	/// <summary>
	/// All shapes are hidden first, so at most one stays active. A value outside the enum leaves
	/// all three hidden.
	/// </summary>
	public void SetElementType(PrElementType type)
	{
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

	/// <summary>
	/// Passing is shown only by the tint; the text and shape stay as they are.
	/// </summary>
	public void ChangeStatusToPassed()
	{
		SetColor();
	}
}
