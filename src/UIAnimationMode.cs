/// <summary>
/// Declares one UI animation mode, Default, as the enum's only value.
/// </summary>
public enum UIAnimationMode
{
	Default
}
