// Stand-in for the Unity engine: Resources.Load and TextAsset, reading the data files of a Resources folder on disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes;
		}

		// The file decoded as UTF-8 (a byte order mark is dropped).
		public string text
		{
			get
			{
				int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
			}
		}

		public byte[] bytes
		{
			get { return (byte[])m_Bytes.Clone(); }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		// The extensions Unity imports as text assets.
		private static readonly string[] TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };

		private static string directory = Path.Combine(AppContext.BaseDirectory, "Resources");
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// The folder that plays the part of the project's Resources folders.
		public static string Directory
		{
			get { return directory; }
			set
			{
				directory = value;
				loaded.Clear();
			}
		}

		// Loads the asset at path (relative to the Resources folder, without extension); null when there is none.
		public static Object Load(string path)
		{
			return LoadAsset(path);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = LoadAsset(path);
			if (asset != null && systemTypeInstance != null && !systemTypeInstance.IsInstanceOfType(asset)) return null;
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			return LoadAsset(path) as T;
		}

		private static Object LoadAsset(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string relative = path.Replace('\\', '/').TrimStart('/');
			string key = relative.ToLowerInvariant();
			Object asset;
			if (loaded.TryGetValue(key, out asset)) return asset;
			string file = FindFile(relative);
			if (file == null) return null;
			asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			loaded[key] = asset;
			return asset;
		}

		private static string FindFile(string relative)
		{
			string baseName = Path.Combine(directory, relative.Replace('/', Path.DirectorySeparatorChar));
			string folder = Path.GetDirectoryName(baseName);
			if (folder == null || !System.IO.Directory.Exists(folder)) return null;
			foreach (string ext in TextExtensions)
			{
				string candidate = baseName + ext;
				if (File.Exists(candidate)) return candidate;
			}
			// Unity matches names without regard to case on the platforms the game ships on.
			string wanted = Path.GetFileName(baseName);
			foreach (string candidate in System.IO.Directory.GetFiles(folder))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(candidate), wanted, StringComparison.OrdinalIgnoreCase)) continue;
				if (Array.IndexOf(TextExtensions, Path.GetExtension(candidate).ToLowerInvariant()) >= 0) return candidate;
			}
			return null;
		}
	}
}
