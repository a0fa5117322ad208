/// <summary>
/// A sector of a roulette, the one a spin stopped on in the chest report.
/// </summary>
public class RouletteSector
{
}//EndOfclass
