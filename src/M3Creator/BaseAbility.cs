namespace M3Creator
{
    /// <summary>
    /// An ability (rope, ice, snail...). One that sits on a chip goes onto the cell's chip when there is one.
    /// </summary>
    public class BaseAbility : BaseTile
    {
        public bool onChip;
    }
}
