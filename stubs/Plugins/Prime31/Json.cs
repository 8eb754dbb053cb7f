// Stands in for Prime31's JSON kit: Json.encode and Json.decode, over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Prime31
{
	/// <summary>
	/// encode writes dictionaries and hashtables as objects, lists and arrays as arrays, strings, numbers, bools and
	/// null as themselves, and any other class by its public fields. decode reads objects into JsonObject and arrays
	/// into JsonArray (whole numbers as long, others as double); decode&lt;T&gt; fills T: typed dictionaries and lists,
	/// arrays, primitives and plain classes by their public fields.
	/// </summary>
	public static class Json
	{
		private static readonly JsonDocumentOptions m_ReadOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		//-------------------------------------------------------------------------------------
		public static string encode(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(writer, obj, 0);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		//-------------------------------------------------------------------------------------
		public static object decode(string json)
		{
			using (JsonDocument document = JsonDocument.Parse(json, m_ReadOptions))
			{
				return ToObject(document.RootElement);
			}
		}

		//-------------------------------------------------------------------------------------
		public static T decode<T>(string json, string rootElement = null)
		{
			using (JsonDocument document = JsonDocument.Parse(json, m_ReadOptions))
			{
				JsonElement element = document.RootElement;
				if (!string.IsNullOrEmpty(rootElement))
				{
					element = element.GetProperty(rootElement);
				}
				return (T)ToType(element, typeof(T));
			}
		}

		//-------------------------------------------------------------------------------------
		private static void Write(Utf8JsonWriter writer, object obj, int depth)
		{
			if (depth > 64)
			{
				throw new InvalidOperationException("Json.encode: nesting too deep (a cycle?)");
			}

			switch (obj)
			{
				case null: writer.WriteNullValue(); return;
				case string s: writer.WriteStringValue(s); return;
				case char c: writer.WriteStringValue(c.ToString()); return;
				case bool b: writer.WriteBooleanValue(b); return;
				case Enum e: writer.WriteNumberValue(Convert.ToInt64(e, CultureInfo.InvariantCulture)); return;
				case int i: writer.WriteNumberValue(i); return;
				case long l: writer.WriteNumberValue(l); return;
				case short sh: writer.WriteNumberValue(sh); return;
				case byte by: writer.WriteNumberValue(by); return;
				case sbyte sb: writer.WriteNumberValue(sb); return;
				case ushort us: writer.WriteNumberValue(us); return;
				case uint ui: writer.WriteNumberValue(ui); return;
				case ulong ul: writer.WriteNumberValue(ul); return;
				case float f: WriteFloat(writer, f); return;
				case double d: WriteDouble(writer, d); return;
				case decimal m: writer.WriteNumberValue(m); return;
				case DateTime dt: writer.WriteStringValue(dt.ToString("o", CultureInfo.InvariantCulture)); return;
			}

			IDictionary dictionary = obj as IDictionary;
			if (dictionary != null)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in dictionary)
				{
					writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					Write(writer, entry.Value, depth + 1);
				}
				writer.WriteEndObject();
				return;
			}

			IEnumerable list = obj as IEnumerable;
			if (list != null)
			{
				writer.WriteStartArray();
				foreach (object item in list)
				{
					Write(writer, item, depth + 1);
				}
				writer.WriteEndArray();
				return;
			}

			// a plain class: its public fields
			writer.WriteStartObject();
			foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				writer.WritePropertyName(field.Name);
				Write(writer, field.GetValue(obj), depth + 1);
			}
			writer.WriteEndObject();
		}

		private static void WriteFloat(Utf8JsonWriter writer, float f)
		{
			if (float.IsNaN(f) || float.IsInfinity(f))
			{
				writer.WriteNullValue();
			}
			else
			{
				writer.WriteNumberValue(f);
			}
		}

		private static void WriteDouble(Utf8JsonWriter writer, double d)
		{
			if (double.IsNaN(d) || double.IsInfinity(d))
			{
				writer.WriteNullValue();
			}
			else
			{
				writer.WriteNumberValue(d);
			}
		}

		//-------------------------------------------------------------------------------------
		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
				{
					JsonObject obj = new JsonObject();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						obj[property.Name] = ToObject(property.Value);
					}
					return obj;
				}
				case JsonValueKind.Array:
				{
					JsonArray array = new JsonArray();
					foreach (JsonElement item in element.EnumerateArray())
					{
						array.Add(ToObject(item));
					}
					return array;
				}
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Number:
				{
					long l;
					if (element.TryGetInt64(out l))
					{
						return l;
					}
					return element.GetDouble();
				}
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		//-------------------------------------------------------------------------------------
		private static object ToType(JsonElement element, Type type)
		{
			if (type == typeof(object))
			{
				return ToObject(element);
			}

			if (element.ValueKind == JsonValueKind.Null || element.ValueKind == JsonValueKind.Undefined)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}

			if (type == typeof(string))
			{
				// a string as itself; anything else as its JSON text
				return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
			}

			Type nullable = Nullable.GetUnderlyingType(type);
			if (nullable != null)
			{
				return ToType(element, nullable);
			}

			if (type.IsEnum)
			{
				if (element.ValueKind == JsonValueKind.String)
				{
					return Enum.Parse(type, element.GetString(), true);
				}
				return Enum.ToObject(type, element.GetInt64());
			}

			if (type.IsPrimitive || type == typeof(decimal))
			{
				object value = ToObject(element);
				if (type == typeof(bool) && value is string)
				{
					return bool.Parse((string)value);
				}
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}

			if (type.IsArray)
			{
				Type itemType = type.GetElementType();
				List<object> items = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					items.Add(ToType(item, itemType));
				}
				Array array = Array.CreateInstance(itemType, items.Count);
				for (int i = 0; i < items.Count; ++i)
				{
					array.SetValue(items[i], i);
				}
				return array;
			}

			if (typeof(IDictionary).IsAssignableFrom(type))
			{
				IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
				Type valueType = ValueTypeOf(type);
				foreach (JsonProperty property in element.EnumerateObject())
				{
					dictionary[property.Name] = ToType(property.Value, valueType);
				}
				return dictionary;
			}

			if (typeof(IList).IsAssignableFrom(type))
			{
				IList list = (IList)Activator.CreateInstance(type);
				Type itemType = ItemTypeOf(type);
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(ToType(item, itemType));
				}
				return list;
			}

			// a plain class: its public fields by name
			object instance = Activator.CreateInstance(type);
			foreach (JsonProperty property in element.EnumerateObject())
			{
				FieldInfo field = type.GetField(property.Name, BindingFlags.Public | BindingFlags.Instance);
				if (field != null)
				{
					field.SetValue(instance, ToType(property.Value, field.FieldType));
				}
			}
			return instance;
		}

		private static Type ValueTypeOf(Type dictionaryType)
		{
			for (Type t = dictionaryType; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
				{
					return t.GetGenericArguments()[1];
				}
			}
			return typeof(object);
		}

		private static Type ItemTypeOf(Type listType)
		{
			for (Type t = listType; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					return t.GetGenericArguments()[0];
				}
			}
			return typeof(object);
		}
	}
}
