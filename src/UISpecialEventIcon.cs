using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The places on the main screen where special-event icons stand.
/// </summary>
public enum UISpecialEventIconAnchor
{
	Left,
	Right
}

/// <summary>
/// A special event's icon on the main screen: it shows its part's text and opens the event when clicked.
/// </summary>
public class UISpecialEventIcon : MonoBehaviour
{
	[SerializeField]
	private TMP_Text _text;
	[SerializeField]
	private Button _button;

	public IconPart Part { get; private set; }

	private void Awake()
	{
		_button.onClick.AddListener(OnClick);
	}

	public void Init(IconPart part)
	{
		Part = part;
		UpdateView();
	}

	public void UpdateView()
	{
		_text.text = Part.GetIconLocalizedText();
	}

	public void OnClick()
	{
		Part.OnIconClick();
		UpdateView();
	}
}//EndOfclass
