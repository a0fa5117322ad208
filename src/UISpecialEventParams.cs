/// <summary>
/// A request to open a special event's window: the key of the place that asks for it.
/// </summary>
public class UISpecialEventParams
{
	public string invokerKey;
}
