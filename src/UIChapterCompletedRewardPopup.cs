using TMPro;
using UnityEngine;

/// <summary>
/// The mail popup that rewards a completed chapter and names the chapter.
/// </summary>
public class UIChapterCompletedRewardPopup : UIBaseMailPopup
{
	[SerializeField]
	private TMP_Text _chapterText;

	public void SetData(string chapterId)
	{
		_chapterText.text = chapterId;
	}
}//EndOfclass
