/// <summary>
/// Moves its window to the first sibling after creation, so it draws beneath the other windows.
/// </summary>
public class Match3PopupsRootWindow : UIBaseWindow
{
  protected override void CreateWindow()
  {
    base.CreateWindow();
    transform.SetAsFirstSibling();
  }
}
