using System;

/// <summary>
/// Names a subclass whose save items may stand where the base class is stored.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class SubClassAttribute : Attribute
{
	public Type Type { get; private set; }

	public SubClassAttribute(Type type)
	{
		Type = type;
	}
}//EndOfclass
