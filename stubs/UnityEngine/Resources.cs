// Stands in for the Unity engine: Resources and TextAsset. Text files under the output's Resources folders load as TextAssets;
// anything else (the art is not here) loads as a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Looks up text files with the listed extensions in every Resources folder below the program's
	/// base directory. They are indexed once, by lower-case path without its extension, and on a
	/// clash the first folder in ordinal order wins. Any other request gets a blank placeholder,
	/// and results are kept for each type and path until Reset.
	/// </summary>
	public class TextAsset : Object
	{
		internal string m_text = "";
		public string text
		{
			get { return m_text; }
		}
	}

	public static class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv" };

		// Lower-case path below a Resources folder, without extension -> the file.
		static Dictionary<string, string> s_index;
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
			{
				return null;
			}
			string key = Normalize(path);
			string cacheKey = systemTypeInstance.FullName + "|" + key;
			Object result;
			if (s_loaded.TryGetValue(cacheKey, out result) && result)
			{
				return result;
			}
			string file;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Index.TryGetValue(key, out file))
			{
				result = LoadText(file);
			}
			else
			{
				// Unity returns null when no asset is at the path, but this stub makes a
				// placeholder of the asked type instead.
				result = CreatePlaceholder(systemTypeInstance, LastPart(path));
			}
			if (result != null)
			{
				s_loaded[cacheKey] = result;
			}
			return result;
		}

		// Every text file of the folder when TextAssets are asked; no art is here, so no other kind is found.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			if (path != null && typeof(T).IsAssignableFrom(typeof(TextAsset)))
			{
				string folder = Normalize(path);
				string prefix = folder.Length > 0 ? folder + "/" : "";
				List<string> keys = new List<string>(Index.Keys);
				keys.Sort(StringComparer.Ordinal);
				foreach (string key in keys)
				{
					if (key.StartsWith(prefix, StringComparison.Ordinal) && key.IndexOf('/', prefix.Length) < 0)
					{
						list.Add((T)Load(key, typeof(T)));
					}
				}
			}
			return list.ToArray();
		}

		public static Object GetBuiltinResource(Type type, string path)
		{
			string cacheKey = "builtin|" + type.FullName + "|" + path;
			Object result;
			if (!s_loaded.TryGetValue(cacheKey, out result) || !result)
			{
				result = CreatePlaceholder(type, Path.GetFileNameWithoutExtension(path ?? ""));
				s_loaded[cacheKey] = result;
			}
			return result;
		}

		static string Normalize(string path)
		{
			return path.Replace('\\', '/').Trim('/').ToLowerInvariant();
		}

		static string LastPart(string path)
		{
			string p = path.Replace('\\', '/').TrimEnd('/');
			int slash = p.LastIndexOf('/');
			return slash >= 0 ? p.Substring(slash + 1) : p;
		}

		static Dictionary<string, string> Index
		{
			get
			{
				if (s_index == null)
				{
					s_index = BuildIndex();
				}
				return s_index;
			}
		}

		static Dictionary<string, string> BuildIndex()
		{
			Dictionary<string, string> index = new Dictionary<string, string>();
			string baseDir = AppContext.BaseDirectory;
			if (!Directory.Exists(baseDir))
			{
				return index;
			}
			List<string> roots = new List<string>();
			foreach (string dir in Directory.EnumerateDirectories(baseDir, "*", SearchOption.AllDirectories))
			{
				if (string.Equals(Path.GetFileName(dir), "Resources", StringComparison.OrdinalIgnoreCase))
				{
					roots.Add(dir);
				}
			}
			roots.Sort(StringComparer.Ordinal);
			foreach (string root in roots)
			{
				foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
				{
					string ext = Path.GetExtension(file).ToLowerInvariant();
					if (Array.IndexOf(s_textExtensions, ext) < 0)
					{
						continue;
					}
					string relative = Path.GetRelativePath(root, file);
					string key = Normalize(relative.Substring(0, relative.Length - ext.Length));
					if (!index.ContainsKey(key))
					{
						index[key] = file;
					}
				}
			}
			return index;
		}

		static TextAsset LoadText(string file)
		{
			TextAsset asset = new TextAsset();
			asset.name = Path.GetFileNameWithoutExtension(file);
			using (StreamReader reader = new StreamReader(file, Encoding.UTF8, true))
			{
				asset.m_text = reader.ReadToEnd();
			}
			return asset;
		}

		// A blank asset of the type; a GameObject (or a component's GameObject) stays out of the scene, as a prefab does.
		static Object CreatePlaceholder(Type type, string name)
		{
			if (type == typeof(GameObject))
			{
				return new GameObject(name, false);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract)
				{
					return null;
				}
				GameObject prefab = new GameObject(name, false);
				return prefab.AddComponent(type);
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
			{
				return null;
			}
			Object result;
			try
			{
				result = (Object)Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				result = (Object)RuntimeHelpers.GetUninitializedObject(type);
			}
			result.name = name;
			return result;
		}

		internal static void Reset()
		{
			s_loaded.Clear();
		}
	}
}
