// Stand-in for UnityEngine.PlayerPrefs (the Unity engine is not on these machines): keys kept in a file
// under the persistent data path, written on every change, so a stopped program keeps its state.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath
		{
			get { return Path.Combine(Host.PersistentDataPath, "PlayerPrefs.txt"); }
		}

		// One "kind key=value" line a key (kind i, f or s); values are escaped.
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int eq = line.IndexOf('=');
							values[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
						}
					}
				}
				return values;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("=", "\\e");
		}

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 'n' ? '\n' : c == 'e' ? '=' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}

		internal static void Unload()
		{
			values = null;
		}

		static void Set(string kind, string key, string value)
		{
			Values[kind + " " + key] = value;
			Values.Remove((kind == "i" ? "f" : "i") + " " + key);
			Values.Remove((kind == "s" ? "f" : "s") + " " + key);
			Save();
		}

		static string Get(string kind, string key)
		{
			string value;
			return Values.TryGetValue(kind + " " + key, out value) ? value : null;
		}

		public static void SetInt(string key, int value)
		{
			Set("i", key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get("i", key);
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			Set("f", key, value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get("f", key);
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetString(string key, string value)
		{
			Set("s", key, value);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get("s", key) ?? defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Get("i", key) != null || Get("f", key) != null || Get("s", key) != null;
		}

		public static void DeleteKey(string key)
		{
			Values.Remove("i " + key);
			Values.Remove("f " + key);
			Values.Remove("s " + key);
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		/// <summary>
		/// Every call writes all keys again and replaces the whole text file. Unity instead keeps
		/// prefs in a per-platform store, such as the registry on Windows or a plist on macOS.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Host.PersistentDataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values)
			{
				lines.Add(Escape(kv.Key) + "=" + Escape(kv.Value));
			}
			File.WriteAllLines(FilePath, lines);
		}
	}
}
