using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Stores a save item as an object of its ExtendedDataMember fields and properties under their short
/// keys; on reading, keys it does not know are skipped and missing ones keep their defaults.
/// </summary>
public class ExtendedSaveItemSerializer<T> : JsonConverter<T> where T : class, new()
{
	private static readonly Dictionary<string, MemberInfo> _members = typeof(T)
		.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
		.Where(m => (m is FieldInfo || m is PropertyInfo) && m.IsDefined(typeof(ExtendedDataMemberAttribute)))
		.ToDictionary(m => m.GetCustomAttribute<ExtendedDataMemberAttribute>().Name);

	private static Type MemberType(MemberInfo m)
	{
		return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
	}

	public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		if (reader.TokenType == JsonTokenType.Null)
			return null;
		var item = new T();
		while (reader.Read() && reader.TokenType == JsonTokenType.PropertyName)
		{
			string key = reader.GetString();
			reader.Read();
			if (!_members.TryGetValue(key, out var member))
			{
				reader.Skip();
				continue;
			}
			object value = JsonSerializer.Deserialize(ref reader, MemberType(member), options);
			if (member is FieldInfo field)
				field.SetValue(item, value);
			else
				((PropertyInfo)member).SetValue(item, value);
		}
		return item;
	}

	public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
	{
		writer.WriteStartObject();
		foreach (var pair in _members)
		{
			writer.WritePropertyName(pair.Key);
			object member = pair.Value is FieldInfo field ? field.GetValue(value) : ((PropertyInfo)pair.Value).GetValue(value);
			JsonSerializer.Serialize(writer, member, MemberType(pair.Value), options);
		}
		writer.WriteEndObject();
	}
}//EndOfclass
