using UnityEngine;

/// <summary>
/// Build configuration: the environment and the debug switches.
/// </summary>
public class GeneralSettings : ScriptableObject
{
	public enum Environment
	{
		Development,
		Production
	}

	public Environment environment = Environment.Production;
	public bool DebugMode;
	public bool enableM3ForceFinishButton;
}
