// Stand-in for the SecPlayerPrefs plug-in: typed player preferences kept in one plain JSON file (prefs.json) in the folder named by GAME_DATA_DIR.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace SecPlayerPrefs
{
	/// <summary>
	/// Keeps every key in a dictionary that is loaded from the JSON file of the current data folder
	/// and reloaded whenever that folder changes. Each set or delete rewrites the whole file at
	/// once: the entries go to a temporary file, which is then moved over the real one. A key read
	/// as a different type from the one it was stored with gives 0, 0, an empty string or false.
	/// </summary>
	public static class SecurePlayerPrefs
	{
		const string DataDirVariable = "GAME_DATA_DIR";
		const string FileName = "prefs.json";

		enum PrefType { Int, Float, String, Bool }

		struct Entry
		{
			public PrefType type;
			public int intValue;
			public float floatValue;
			public string stringValue;
			public bool boolValue;
		}

		static Dictionary<string, Entry> entries;
		static string loadedDir;

		/// <summary>The folder the keys are kept in: GAME_DATA_DIR, else a folder GameData beside the program.</summary>
		public static string DataDirectory
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable(DataDirVariable);
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(AppContext.BaseDirectory, "GameData");
				return Path.GetFullPath(dir);
			}
		}

		public static string FilePath { get { return Path.Combine(DataDirectory, FileName); } }

		public static bool HasKey(string key)
		{
			return Entries.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			Entry e;
			return Entries.TryGetValue(key, out e) && e.type == PrefType.Int ? e.intValue : 0;
		}

		public static float GetFloat(string key)
		{
			Entry e;
			return Entries.TryGetValue(key, out e) && e.type == PrefType.Float ? e.floatValue : 0f;
		}

		public static string GetString(string key)
		{
			Entry e;
			return Entries.TryGetValue(key, out e) && e.type == PrefType.String ? e.stringValue : "";
		}

		public static bool GetBool(string key)
		{
			Entry e;
			return Entries.TryGetValue(key, out e) && e.type == PrefType.Bool && e.boolValue;
		}

		public static void SetInt(string key, int value)
		{
			Put(key, new Entry { type = PrefType.Int, intValue = value });
		}

		public static void SetFloat(string key, float value)
		{
			Put(key, new Entry { type = PrefType.Float, floatValue = value });
		}

		public static void SetString(string key, string value)
		{
			Put(key, new Entry { type = PrefType.String, stringValue = value ?? "" });
		}

		public static void SetBool(string key, bool value)
		{
			Put(key, new Entry { type = PrefType.Bool, boolValue = value });
		}

		public static void DeleteKey(string key)
		{
			if (Entries.Remove(key))
				Write();
		}

		public static void DeleteAll()
		{
			Entries.Clear();
			Write();
		}

		static void Put(string key, Entry entry)
		{
			if (key == null)
				throw new ArgumentNullException(nameof(key));
			Entries[key] = entry;
			Write();
		}

		/// <summary>The keys of the current folder, (re)loaded when the folder changes.</summary>
		static Dictionary<string, Entry> Entries
		{
			get
			{
				string dir = DataDirectory;
				if (entries == null || loadedDir != dir)
				{
					loadedDir = dir;
					entries = Load(Path.Combine(dir, FileName));
				}
				return entries;
			}
		}

		static Dictionary<string, Entry> Load(string path)
		{
			var result = new Dictionary<string, Entry>();
			if (!File.Exists(path))
				return result;
			string json = File.ReadAllText(path, Encoding.UTF8);
			if (json.Trim().Length == 0)
				return result;
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				foreach (JsonProperty prop in doc.RootElement.EnumerateObject())
				{
					JsonElement value = prop.Value.GetProperty("value");
					Entry e = new Entry();
					switch (prop.Value.GetProperty("type").GetString())
					{
						case "int": e.type = PrefType.Int; e.intValue = value.GetInt32(); break;
						case "float": e.type = PrefType.Float; e.floatValue = value.GetSingle(); break;
						case "string": e.type = PrefType.String; e.stringValue = value.GetString(); break;
						case "bool": e.type = PrefType.Bool; e.boolValue = value.GetBoolean(); break;
						default: continue;
					}
					result[prop.Name] = e;
				}
			}
			return result;
		}

		static void Write()
		{
			Directory.CreateDirectory(loadedDir);
			string path = Path.Combine(loadedDir, FileName);
			string tmp = path + ".tmp";
			using (var stream = new FileStream(tmp, FileMode.Create, FileAccess.Write))
			using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
			{
				writer.WriteStartObject();
				foreach (KeyValuePair<string, Entry> pair in entries)
				{
					writer.WriteStartObject(pair.Key);
					switch (pair.Value.type)
					{
						case PrefType.Int: writer.WriteString("type", "int"); writer.WriteNumber("value", pair.Value.intValue); break;
						case PrefType.Float: writer.WriteString("type", "float"); WriteFloat(writer, pair.Value.floatValue); break;
						case PrefType.String: writer.WriteString("type", "string"); writer.WriteString("value", pair.Value.stringValue); break;
						case PrefType.Bool: writer.WriteString("type", "bool"); writer.WriteBoolean("value", pair.Value.boolValue); break;
					}
					writer.WriteEndObject();
				}
				writer.WriteEndObject();
			}
			File.Move(tmp, path, true);
		}

		static void WriteFloat(Utf8JsonWriter writer, float value)
		{
			// JSON has no NaN or infinity; such a value is kept as 0.
			if (float.IsNaN(value) || float.IsInfinity(value))
				value = 0f;
			writer.WriteNumber("value", value);
		}
	}
}
