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
	private static readonly Dictionary<string, MemberInfo> _members = ExtendedDataMembers.Of(typeof(T)).ToDictionary(ExtendedDataMembers.Key);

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
			ExtendedDataMembers.Set(member, item, JsonSerializer.Deserialize(ref reader, ExtendedDataMembers.TypeOf(member), options));
		}
		return item;
	}

	public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
	{
		writer.WriteStartObject();
		ExtendedDataMembers.Write(writer, value, _members.Values, options);
		writer.WriteEndObject();
	}
}//EndOfclass

/// <summary>
/// The ExtendedDataMember fields and properties of a save item: their short keys, and reading and writing them.
/// </summary>
public static class ExtendedDataMembers
{
	public static MemberInfo[] Of(Type type)
	{
		return type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.Where(m => (m is FieldInfo || m is PropertyInfo) && m.IsDefined(typeof(ExtendedDataMemberAttribute))).ToArray();
	}

	public static string Key(MemberInfo m)
	{
		return m.GetCustomAttribute<ExtendedDataMemberAttribute>().Name;
	}

	public static Type TypeOf(MemberInfo m)
	{
		return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
	}

	public static void Set(MemberInfo m, object item, object value)
	{
		if (m is FieldInfo field)
			field.SetValue(item, value);
		else
			((PropertyInfo)m).SetValue(item, value);
	}

	/// <summary>
	/// Writes each member's value under its key into the object being written.
	/// </summary>
	public static void Write(Utf8JsonWriter writer, object item, IEnumerable<MemberInfo> members, JsonSerializerOptions options)
	{
		foreach (var m in members)
		{
			writer.WritePropertyName(Key(m));
			object value = m is FieldInfo field ? field.GetValue(item) : ((PropertyInfo)m).GetValue(item);
			JsonSerializer.Serialize(writer, value, TypeOf(m), options);
		}
	}
}//EndOfclass
