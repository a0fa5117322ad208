using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Stores a save item of T or of one of T's SubClass types as an object of its class id (under "t") and its
/// ExtendedDataMember fields and properties under their short keys; reads back an item of the class of that id.
/// </summary>
public class SubClassSerializer<T> : JsonConverter<T> where T : class
{
	private const string ClassKey = "t";

	private static readonly Type[] _types = new[] { typeof(T) }.Concat(typeof(T).GetCustomAttributes<SubClassAttribute>().Select(a => a.Type)).ToArray();

	private static int ClassId(Type type)
	{
		var id = type.GetCustomAttribute<ClassIdentificatorAttribute>(false);
		return id != null ? id.Id : 0;
	}

	public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		using (var doc = JsonDocument.ParseValue(ref reader))
		{
			JsonElement root = doc.RootElement;
			if (root.ValueKind != JsonValueKind.Object)
				return null;
			int id = root.TryGetProperty(ClassKey, out var idElement) ? idElement.GetInt32() : 0;
			// A class id that none of the types has gives no item.
			Type type = _types.FirstOrDefault(x => ClassId(x) == id && !x.IsAbstract);
			if (type == null)
				return null;
			var item = (T)Activator.CreateInstance(type);
			foreach (var member in ExtendedDataMembers.Of(type))
			{
				if (root.TryGetProperty(ExtendedDataMembers.Key(member), out var value))
					ExtendedDataMembers.Set(member, item, value.Deserialize(ExtendedDataMembers.TypeOf(member), options));
			}
			return item;
		}
	}

	public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
	{
		writer.WriteStartObject();
		writer.WriteNumber(ClassKey, ClassId(value.GetType()));
		ExtendedDataMembers.Write(writer, value, ExtendedDataMembers.Of(value.GetType()), options);
		writer.WriteEndObject();
	}
}//EndOfclass
