/// <summary>
/// Payload of a UI event that UIMainController.NotifyActiveWindows hands to every open window.
/// </summary>
public class UIEventsArgs
{
	public UIEventType eventType;
}//EndOfclass

/// <summary>
/// A UI event that carries the new value of a counter (coins, frendies, roulettes).
/// </summary>
public class UIEventsValueChangedArgs : UIEventsArgs
{
	public int NewValue;
}//EndOfclass

/// <summary>
/// A UI event about one mail.
/// </summary>
public class UIEventsMailsArgs : UIEventsArgs
{
	public string MailId;
}//EndOfclass
