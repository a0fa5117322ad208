/// <summary>
/// A piece of a journal photo, unlocked by winning a level that has a photo goal.
/// </summary>
public class PhotoFragment
{
	public int Id;
	public bool Unlocked;
}
