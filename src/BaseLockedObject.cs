/// <summary>
/// An item of a catalogue, known by its id.
/// </summary>
public class BaseLockedObject
{
	public string Id { get; set; }
}//EndOfclass
