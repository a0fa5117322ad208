/// <summary>
/// Asset that lists per-pack assets; an index past the end returns the first pack.
/// </summary>
public class CombinedSpecialOfferSO : SpecialOfferSO
{
    public SpecialOfferSO[] packs;

    public SpecialOfferSO GetPackSO(int index)
    {
        if (index < packs.Length)
        {
            return packs[index];
        }
        return packs[0];
    }
}
