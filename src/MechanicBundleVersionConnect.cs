using System;

/// <summary>
/// A match-3 mechanic and the bundle version from which it is supported.
/// </summary>
[Serializable]
public class MechanicBundleVersionConnect
{
	public string mechanic;
	public int bundleVersion;
}//EndOfclass
