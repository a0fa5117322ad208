using TMPro;

/// <summary>
/// A short notice about a level, such as "available from level N": the text of the key in the
/// Match3 sheet with the level number put in.
/// </summary>
public class UISimpleInfoPopUp : UIBaseWindow
{
	public TMP_Text textElement;

	public void SetData(int level, string localizationKey)
	{
		textElement.text = string.Format(Language.Get(localizationKey, "Match3"), level);
	}
}//EndOfclass
