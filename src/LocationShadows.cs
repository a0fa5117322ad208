using DG.Tweening;
using UnityEngine;

/// <summary>
/// The sprites of one location, faded to the shadow colour while the location is in shadow and back to
/// white when it comes out. It hands itself to the locations when it starts.
/// </summary>
public class LocationShadows : MonoBehaviour
{
	public string locationName;

	public Color shadowColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	public float duration = 0.5f;

	private void Start()
	{
		GameController.Instance.Locations.AddLocationShadow(this);
	}

	public void ChangeSpritesColorInTime()
	{
		FadeTo(shadowColor);
	}

	public void RestoreToWhiteInTime()
	{
		FadeTo(Color.white);
	}

	private void FadeTo(Color color)
	{
		foreach (var sprite in GetComponentsInChildren<SpriteRenderer>(true))
		{
			sprite.DOKill();
			sprite.DOColor(color, duration);
		}
	}
}//EndOfclass
