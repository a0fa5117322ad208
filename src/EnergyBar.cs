using UnityEngine;

/// <summary>
/// The energy (score) bar: a fill from 0 to 1; when full a rainbow leaves it for the board and the
/// bar refreshes. While the x3 mark is on, the next explosion's tournament points are tripled.
/// </summary>
public class EnergyBar : MonoBehaviour
{
	public RectTransform fill;
	public GameObject rainbow;
	public GameObject filledEffect;
	public GameObject x3Mark;
	public ParticleSystem bubblesPS;

	private float _value;
	private bool _x3ScoreActive;

	public float Value
	{
		get { return _value; }
		set
		{
			_value = Mathf.Clamp01(value);
			if (fill != null)
				fill.localScale = new Vector3(_value, 1f, 1f);
		}
	}

	public bool IsX3ScoreActive
	{
		get { return _x3ScoreActive; }
		set
		{
			_x3ScoreActive = value;
			if (x3Mark != null)
				x3Mark.SetActive(value);
		}
	}

	public void SetX3Score(bool active)
	{
		IsX3ScoreActive = active;
	}

	public void PlayFilledAnim()
	{
		if (filledEffect != null)
			filledEffect.SetActive(true);
	}

	public void StopFilledAnim()
	{
		if (filledEffect != null)
			filledEffect.SetActive(false);
	}

	public void HideRainbow()
	{
		rainbow.SetActive(false);
	}

	/// <summary>
	/// Where the rainbow that leaves the bar starts.
	/// </summary>
	public Vector3 GetChipBornPos()
	{
		return rainbow.transform.position;
	}

	/// <summary>
	/// The spent bar starts empty again with a new rainbow in it.
	/// </summary>
	public void PlayRefreshAnim()
	{
		Value = 0f;
		rainbow.SetActive(true);
	}
}//EndOfclass
