/// <summary>
/// Window of the characters' clothes.
/// </summary>
public class UIWardrobeWindow : UIBaseWindow
{
}//EndOfclass
