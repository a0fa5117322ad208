using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the list of mechanic to bundle version connections.
/// </summary>
[CreateAssetMenu(fileName = "M3MechanicsCompability", menuName = "Scriptable Objects/M3MechanicsCompability")]
public class M3MechanicsCompability : ScriptableObject
{
    /// <summary>
    /// Entries are edited on the asset made through the CreateAssetMenu entry above.
    /// </summary>
    public List<MechanicBundleVersionConnect> list;
}
