// Stands in for LitJson's JsonMapper: JSON text to objects and back, over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LitJson
{
	public static class JsonMapper
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		// Fills a new T; public fields and settable properties, static ones too, by exact name.
		public static T ToObject<T>(string json)
		{
			using (var doc = JsonDocument.Parse(json))
				return (T)Read(doc.RootElement, typeof(T));
		}

		static object Read(JsonElement e, Type t)
		{
			if (e.ValueKind == JsonValueKind.Null)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			t = Nullable.GetUnderlyingType(t) ?? t;
			bool isText = e.ValueKind == JsonValueKind.String;
			if (t == typeof(string))
				return isText ? e.GetString() : e.GetRawText();
			if (t == typeof(bool))
				return isText ? bool.Parse(e.GetString()) : e.GetBoolean();
			if (t.IsPrimitive || t == typeof(decimal))
			{
				string s = isText ? e.GetString().Trim() : e.GetRawText();
				if (t == typeof(float) || t == typeof(double))
					return Convert.ChangeType(double.Parse(s, NumberStyles.Float, Inv), t, Inv);
				return Convert.ChangeType(decimal.Parse(s, NumberStyles.Float, Inv), t, Inv);
			}
			if (t.IsArray)
			{
				var items = (IList)Read(e, typeof(List<>).MakeGenericType(t.GetElementType()));
				var array = Array.CreateInstance(t.GetElementType(), items.Count);
				items.CopyTo(array, 0);
				return array;
			}
			if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType)
			{
				if (e.ValueKind != JsonValueKind.Array)
					throw new JsonException("Expected a JSON array for " + t);
				var list = (IList)Activator.CreateInstance(t);
				Type itemType = t.GetGenericArguments()[0];
				foreach (var item in e.EnumerateArray())
					list.Add(Read(item, itemType));
				return list;
			}
			if (e.ValueKind != JsonValueKind.Object)
				throw new JsonException("Expected a JSON object for " + t);
			if (typeof(IDictionary).IsAssignableFrom(t) && t.IsGenericType)
			{
				var dict = (IDictionary)Activator.CreateInstance(t);
				Type[] args = t.GetGenericArguments();
				foreach (var p in e.EnumerateObject())
					dict[Convert.ChangeType(p.Name, args[0], Inv)] = Read(p.Value, args[1]);
				return dict;
			}
			object obj = Activator.CreateInstance(t, true);
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
			foreach (var p in e.EnumerateObject())
			{
				FieldInfo f = t.GetField(p.Name, flags);
				if (f != null && !f.IsInitOnly && !f.IsLiteral)
				{
					f.SetValue(obj, Read(p.Value, f.FieldType));
					continue;
				}
				foreach (PropertyInfo prop in t.GetProperties(flags))
					if (prop.Name == p.Name && prop.GetSetMethod() != null && prop.GetIndexParameters().Length == 0)
					{
						prop.SetValue(obj, Read(p.Value, prop.PropertyType));
						break;
					}
			}
			return obj;
		}

		// Public instance fields and readable properties, lists and dictionaries; non-ASCII kept as is.
		public static string ToJson(object obj)
		{
			var stream = new MemoryStream();
			using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(w, obj);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static void Write(Utf8JsonWriter w, object obj)
		{
			switch (obj)
			{
				case null: w.WriteNullValue(); return;
				case string s: w.WriteStringValue(s); return;
				case bool b: w.WriteBooleanValue(b); return;
				case float f: w.WriteNumberValue(f); return;
				case double d: w.WriteNumberValue(d); return;
				case decimal m: w.WriteNumberValue(m); return;
				case ulong u: w.WriteNumberValue(u); return;
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry entry in dict)
					{
						w.WritePropertyName(Convert.ToString(entry.Key, Inv));
						Write(w, entry.Value);
					}
					w.WriteEndObject();
					return;
				case IEnumerable items:
					w.WriteStartArray();
					foreach (object item in items)
						Write(w, item);
					w.WriteEndArray();
					return;
			}
			Type t = obj.GetType();
			if (t.IsPrimitive)
			{
				w.WriteNumberValue(Convert.ToInt64(obj, Inv));
				return;
			}
			w.WriteStartObject();
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				w.WritePropertyName(f.Name);
				Write(w, f.GetValue(obj));
			}
			foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				if (p.GetGetMethod() != null && p.GetIndexParameters().Length == 0)
				{
					w.WritePropertyName(p.Name);
					Write(w, p.GetValue(obj));
				}
			w.WriteEndObject();
		}
	}
}
