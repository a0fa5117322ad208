namespace M3Creator
{
    /// <summary>
    /// A substrate under the chip (rabbit hole, stream, leaf, border...).
    /// </summary>
    public class BaseSubstrate : BaseTile
    {
    }
}
