using UnityEngine;

/// <summary>
/// Plays the interface sounds: the clip of a type is Resources "Audio/UI/&lt;type&gt;".
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
	[SerializeField]
	private AudioSource _uiSource;

	public void PlayDefaultUISound(AudioClipType type)
	{
		if (_uiSource == null || _uiSource.mute)
			return;
		var clip = Resources.Load<AudioClip>("Audio/UI/" + type);
		if (clip != null)
		{
			_uiSource.PlayOneShot(clip);
		}
	}
}//EndOfclass
