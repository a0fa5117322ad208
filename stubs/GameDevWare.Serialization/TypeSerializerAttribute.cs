// Headless stand-in for GameDevWare.Serialization's TypeSerializerAttribute: System.Text.Json does the work, so the named serializer is a JsonConverter.
using System;
using System.Text.Json.Serialization;

namespace GameDevWare.Serialization
{
	/// <summary>
	/// Names the serializer that writes and reads the type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class TypeSerializerAttribute : JsonConverterAttribute
	{
		public TypeSerializerAttribute(Type serializerType) : base(serializerType)
		{
		}
	}
}
