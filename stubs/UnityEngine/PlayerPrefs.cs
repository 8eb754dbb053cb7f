// Stands in for the Unity engine: PlayerPrefs, kept in a plain text file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Keeps int, float and string values in a dictionary that is read on first use from a text
	/// file under the persistent data path. Unlike Unity, which keeps changes in memory until Save
	/// or quit, each change here rewrites the whole file at once, through a temporary file.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";

		// Each key holds an int, a float or a string; the file has one "type<TAB>key<TAB>value" line a key, escaped.
		static Dictionary<string, object> s_values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					Load();
				}
				return s_values;
			}
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		public static bool HasKey(string key)
		{
			return key != null && Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (key != null && Values.Remove(key))
			{
				Save();
			}
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return key != null && Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object value;
			return key != null && Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			return key != null && Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		static void Set(string key, object value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			object old;
			if (Values.TryGetValue(key, out old) && old.Equals(value))
			{
				return;
			}
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			if (s_values == null)
			{
				return;
			}
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in s_values)
			{
				string type;
				string text;
				if (kv.Value is int)
				{
					type = "int";
					text = ((int)kv.Value).ToString(CultureInfo.InvariantCulture);
				}
				else if (kv.Value is float)
				{
					type = "float";
					text = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture);
				}
				else
				{
					type = "string";
					text = (string)kv.Value;
				}
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			string path = FilePath;
			string temp = path + ".tmp";
			File.WriteAllText(temp, sb.ToString(), Encoding.UTF8);
			File.Move(temp, path, true);
		}

		static void Load()
		{
			s_values = new Dictionary<string, object>();
			string path = FilePath;
			if (!File.Exists(path))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Unescape(parts[1]);
				string text = Unescape(parts[2]);
				switch (parts[0])
				{
					case "int":
						int i;
						if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
						{
							s_values[key] = i;
						}
						break;
					case "float":
						float f;
						if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
						{
							s_values[key] = f;
						}
						break;
					case "string":
						s_values[key] = text;
						break;
				}
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		// Forgets what is in memory: the next use reads the file again.
		internal static void Unload()
		{
			s_values = null;
		}
	}
}
