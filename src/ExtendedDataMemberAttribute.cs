using System;

public enum DataMemberSerializationOptions
{
	None,
	ExplicitUse
}

/// <summary>
/// The short key a save item's field or property is stored under.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ExtendedDataMemberAttribute : Attribute
{
	public string Name { get; private set; }

	public ExtendedDataMemberAttribute(string name, DataMemberSerializationOptions options = DataMemberSerializationOptions.None)
	{
		Name = name;
	}
}//EndOfclass
