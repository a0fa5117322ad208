using UnityEngine;

/// <summary>
/// Shows how the level's mechanics work, one animated page per mechanic.
/// </summary>
public class UIMatch3FUEAnimationWindow : UIBaseWindow
{
	public GameObject[] levelMechanicPages;

	public int GetLevelMechanicsCountToShow()
	{
		var count = 0;
		if (levelMechanicPages != null)
		{
			foreach (var page in levelMechanicPages)
			{
				if (page != null)
					count++;
			}
		}
		return count;
	}
}//EndOfclass
