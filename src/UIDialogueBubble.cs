using UnityEngine;

/// <summary>
/// A character's speech bubble over the garden.
/// </summary>
public class UIDialogueBubble : MonoBehaviour
{
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}//EndOfclass
