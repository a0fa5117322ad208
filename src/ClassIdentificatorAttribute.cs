using System;

/// <summary>
/// The number a save item's class is stored under, so that the right subclass is read back.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ClassIdentificatorAttribute : Attribute
{
	public int Id { get; private set; }

	public ClassIdentificatorAttribute(int id)
	{
		Id = id;
	}
}//EndOfclass
