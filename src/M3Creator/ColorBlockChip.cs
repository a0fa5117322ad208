namespace M3Creator
{
    /// <summary>
    /// The coloured block: its "block" layers are its own attribute, so it carries no abilities.
    /// </summary>
    public class ColorBlockChip : BaseChip
    {
    }
}
