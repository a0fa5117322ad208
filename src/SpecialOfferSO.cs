using UnityEngine;

/// <summary>
/// The visuals of a special offer.
/// </summary>
public class SpecialOfferSO : ScriptableObject
{
}//EndOfclass
