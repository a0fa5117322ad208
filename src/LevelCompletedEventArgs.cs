#pragma warning disable 649
/// <summary>
/// Модель для уровней
/// </summary>
public class LevelCompletedEventArgs : GameEventArgs
{
    public Match3LevelType type;
    public int id;
    public bool isCompleted;
}
#pragma warning restore 649
