/// <summary>
/// A piece that names its own sounds (appear, click, match, crush, move).
/// </summary>
public interface IAudioFX
{
}//EndOfinterface
