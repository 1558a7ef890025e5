// Stand-in for the Unity engine: JsonUtility, JSON over the fields that Unity's serializer keeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
	// Writes and reads public fields and [SerializeField] private fields (base class first), as Unity does:
	// primitives, strings, enums (as their number), arrays and List<T> of these, nested [Serializable]
	// classes and structs, and the engine's vector and colour structs. Properties, static, readonly,
	// [NonSerialized] fields, dictionaries and object references are left out. Fields missing from the
	// JSON keep the values the object was created with.
	public static class JsonUtility
	{
		private const int MaxDepth = 10;

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			StringBuilder sb = new StringBuilder();
			WriteObject(sb, obj, obj.GetType(), prettyPrint, 0);
			return sb.ToString();
		}

		public static T FromJson<T>(string json)
		{
			object result = FromJson(json, typeof(T));
			if (result == null) return default(T);
			return (T)result;
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (type == null) throw new ArgumentNullException("type");
			JsonDocument doc;
			try
			{
				doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
				{
					throw new ArgumentException("JSON must represent an object type.");
				}
				// Any type is created here, one derived from UnityEngine.Object included; Unity's
				// FromJson throws an ArgumentException for such a type instead.
				object target = CreateInstance(type);
				Populate(target, type, doc.RootElement, 0);
				return target;
			}
		}

		// ---------- field selection ----------

		private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		private static List<FieldInfo> SerializedFields(Type type)
		{
			lock (fieldCache)
			{
				List<FieldInfo> list;
				if (fieldCache.TryGetValue(type, out list)) return list;
				List<Type> chain = new List<Type>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
				list = new List<FieldInfo>();
				foreach (Type t in chain)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsLiteral) continue;
						if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (!f.IsPublic && f.GetCustomAttribute<SerializeField>(true) == null) continue;
						if (!IsSerializableType(f.FieldType, true)) continue;
						list.Add(f);
					}
				}
				fieldCache[type] = list;
				return list;
			}
		}

		private static bool IsEngineValueType(Type t)
		{
			return t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Quaternion) || t == typeof(Color) || t == typeof(Color32);
		}

		private static bool IsLeaf(Type t)
		{
			return t.IsPrimitive || t == typeof(string) || t.IsEnum;
		}

		private static Type ElementType(Type t)
		{
			if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		private static bool IsSerializableType(Type t, bool allowCollection)
		{
			if (t.IsPointer || t == typeof(IntPtr) || t == typeof(UIntPtr)) return false;
			if (IsLeaf(t) || IsEngineValueType(t)) return true;
			Type element = ElementType(t);
			if (element != null) return allowCollection && IsSerializableType(element, false);
			if (t.IsArray) return false;
			if (typeof(Object).IsAssignableFrom(t)) return false;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
			if (t.IsGenericTypeDefinition) return false;
			if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		// ---------- writing ----------

		private static void WriteObject(StringBuilder sb, object obj, Type type, bool pretty, int depth)
		{
			List<FieldInfo> fields = SerializedFields(type);
			if (fields.Count == 0 || depth > MaxDepth)
			{
				sb.Append("{}");
				return;
			}
			sb.Append('{');
			bool first = true;
			foreach (FieldInfo f in fields)
			{
				if (!first) sb.Append(',');
				first = false;
				NewLine(sb, pretty, depth + 1);
				WriteString(sb, f.Name);
				sb.Append(pretty ? ": " : ":");
				WriteValue(sb, obj == null ? null : f.GetValue(obj), f.FieldType, pretty, depth + 1);
			}
			NewLine(sb, pretty, depth);
			sb.Append('}');
		}

		private static void NewLine(StringBuilder sb, bool pretty, int depth)
		{
			if (!pretty) return;
			sb.Append('\n');
			sb.Append(' ', depth * 4);
		}

		private static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
		{
			if (type == typeof(string))
			{
				WriteString(sb, (string)value ?? "");
				return;
			}
			if (type.IsEnum)
			{
				sb.Append(Convert.ToInt64(value ?? Activator.CreateInstance(type), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
				return;
			}
			if (type == typeof(bool))
			{
				sb.Append((bool)value ? "true" : "false");
				return;
			}
			if (type == typeof(float))
			{
				WriteFloat(sb, (float)value);
				return;
			}
			if (type == typeof(double))
			{
				WriteDouble(sb, (double)value);
				return;
			}
			if (type == typeof(char))
			{
				sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
				return;
			}
			if (type.IsPrimitive)
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
				return;
			}
			Type element = ElementType(type);
			if (element != null)
			{
				sb.Append('[');
				IList list = value as IList;
				if (list != null && list.Count > 0 && depth <= MaxDepth)
				{
					for (int i = 0; i < list.Count; i++)
					{
						if (i > 0) sb.Append(',');
						NewLine(sb, pretty, depth + 1);
						WriteValue(sb, list[i], element, pretty, depth + 1);
					}
					NewLine(sb, pretty, depth);
				}
				sb.Append(']');
				return;
			}
			// A null nested object is written with its default values, as Unity never keeps null there.
			if (value == null && !type.IsValueType) value = CreateInstance(type);
			WriteObject(sb, value, type, pretty, depth);
		}

		private static void WriteFloat(StringBuilder sb, float f)
		{
			WriteReal(sb, f.ToString("R", CultureInfo.InvariantCulture), float.IsNaN(f) || float.IsInfinity(f));
		}

		private static void WriteDouble(StringBuilder sb, double d)
		{
			WriteReal(sb, d.ToString("R", CultureInfo.InvariantCulture), double.IsNaN(d) || double.IsInfinity(d));
		}

		// A number in its round-trip form, always with a decimal part; NaN and infinities as strings.
		private static void WriteReal(StringBuilder sb, string s, bool notFinite)
		{
			if (notFinite)
			{
				WriteString(sb, s);
				return;
			}
			sb.Append(s);
			if (s.IndexOf('.') < 0 && s.IndexOf('E') < 0) sb.Append(".0");
		}

		private static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		// ---------- reading ----------

		private static object CreateInstance(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			if (type == typeof(string)) return "";
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) return ctor.Invoke(null);
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		private static void Populate(object target, Type type, JsonElement obj, int depth)
		{
			if (depth > MaxDepth) return;
			foreach (FieldInfo f in SerializedFields(type))
			{
				JsonElement value;
				if (!TryGetProperty(obj, f, out value)) continue;
				object current = f.GetValue(target);
				bool ok;
				object read = ReadValue(f.FieldType, value, current, depth + 1, out ok);
				if (ok) f.SetValue(target, read);
			}
		}

		private static bool TryGetProperty(JsonElement obj, FieldInfo f, out JsonElement value)
		{
			if (obj.TryGetProperty(f.Name, out value)) return true;
			foreach (FormerlySerializedAsAttribute former in f.GetCustomAttributes<FormerlySerializedAsAttribute>(false))
			{
				if (obj.TryGetProperty(former.oldName, out value)) return true;
			}
			return false;
		}

		// Returns the value read; ok is false when the JSON does not fit the field, which then keeps its value.
		private static object ReadValue(Type type, JsonElement e, object current, int depth, out bool ok)
		{
			ok = true;
			if (type == typeof(string))
			{
				if (e.ValueKind == JsonValueKind.String) return e.GetString();
				if (e.ValueKind == JsonValueKind.Null) return "";
				if (e.ValueKind == JsonValueKind.Number || e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) return e.GetRawText();
				ok = false;
				return null;
			}
			if (type == typeof(bool))
			{
				if (e.ValueKind == JsonValueKind.True) return true;
				if (e.ValueKind == JsonValueKind.False) return false;
				if (e.ValueKind == JsonValueKind.Number) return e.GetDouble() != 0.0;
				ok = false;
				return null;
			}
			if (type.IsEnum)
			{
				if (e.ValueKind == JsonValueKind.Number) return Enum.ToObject(type, ReadInteger(e));
				if (e.ValueKind == JsonValueKind.String)
				{
					object parsed;
					if (Enum.TryParse(type, e.GetString(), out parsed)) return parsed;
				}
				ok = false;
				return null;
			}
			if (type == typeof(float) || type == typeof(double))
			{
				double d;
				if (e.ValueKind == JsonValueKind.Number) d = e.GetDouble();
				else if (e.ValueKind == JsonValueKind.String && double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { }
				else { ok = false; return null; }
				if (type == typeof(float)) return (float)d;
				return d;
			}
			if (type.IsPrimitive)
			{
				long l;
				if (e.ValueKind == JsonValueKind.Number) l = ReadInteger(e);
				else if (e.ValueKind == JsonValueKind.String && long.TryParse(e.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) { }
				else { ok = false; return null; }
				if (type == typeof(char)) return (char)l;
				if (type == typeof(ulong)) return unchecked((ulong)l);
				return Convert.ChangeType(unchecked(l), type, CultureInfo.InvariantCulture);
			}
			Type element = ElementType(type);
			if (element != null)
			{
				if (e.ValueKind != JsonValueKind.Array)
				{
					ok = false;
					return null;
				}
				List<object> items = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
				{
					bool itemOk;
					object fresh = element == typeof(string) ? "" : CreateDefault(element);
					object v = ReadValue(element, item, fresh, depth + 1, out itemOk);
					items.Add(itemOk ? v : fresh);
				}
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
					return array;
				}
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object v in items) list.Add(v);
				return list;
			}
			if (e.ValueKind != JsonValueKind.Object)
			{
				ok = false;
				return null;
			}
			object target = current ?? CreateInstance(type);
			Populate(target, type, e, depth);
			return target;
		}

		private static object CreateDefault(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			return CreateInstance(type);
		}

		private static long ReadInteger(JsonElement e)
		{
			long l;
			if (e.TryGetInt64(out l)) return l;
			ulong u;
			if (e.TryGetUInt64(out u)) return unchecked((long)u);
			return (long)e.GetDouble();
		}
	}
}
