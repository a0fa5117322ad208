/// <summary>
/// Special event with no behaviour of its own beyond SpecialEventItem.
/// </summary>
public class RemindersEventItem : SpecialEventItem
{
}
