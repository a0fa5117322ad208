/// <summary>
/// A roulette of the secret chest, as the chest report names it.
/// </summary>
public class Roulette
{
}//EndOfclass
