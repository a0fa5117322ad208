/// <summary>
/// The interface sounds, each loaded by its name from Resources.
/// </summary>
public enum AudioClipType
{
	DefaultClick
}
