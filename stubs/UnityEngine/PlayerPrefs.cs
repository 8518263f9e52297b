// Stand-in for UnityEngine.PlayerPrefs: kept in a text file (env GAME_PREFS, else PlayerPrefs.txt in the current
// directory), written through on every change, so records survive a restart without Save().
// File format: one "key<TAB>i|s<TAB>value" line per entry, with \\, \t, \n, \r escaped.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		/// <summary>
		/// Only int and string values are kept; Unity's float entries, HasKey and DeleteKey have no
		/// counterpart in this stub.
		/// </summary>
		static Dictionary<string, object> data;
		static string file;

		/// <summary>Switches to another prefs file (tests, the example) and reads it.</summary>
		public static void UseFile(string path) { file = path; data = null; }

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static void DeleteAll() { D.Clear(); Write(); }

		static void Set(string key, object value)
		{
			if (D.TryGetValue(key, out var old) && old.Equals(value)) return;
			D[key] = value;
			Write();
		}

		static Dictionary<string, object> D
		{
			get
			{
				if (data != null) return data;
				if (file == null) { string env = System.Environment.GetEnvironmentVariable("GAME_PREFS"); file = string.IsNullOrEmpty(env) ? "PlayerPrefs.txt" : env; }
				data = new Dictionary<string, object>();
				if (!File.Exists(file)) return data;
				foreach (var line in File.ReadAllLines(file, Encoding.UTF8))
				{
					var p = line.Split('\t');
					if (p.Length != 3) continue;
					string v = Unescape(p[2]);
					data[Unescape(p[0])] = p[1] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
				return data;
			}
		}
		static void Write()
		{
			var sb = new StringBuilder();
			foreach (var kv in D)
			{
				string v = kv.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : (string)kv.Value;
				sb.Append(Escape(kv.Key)).Append(kv.Value is int ? "\ti\t" : "\ts\t").Append(Escape(v)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(file));
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(file, sb.ToString(), new UTF8Encoding(false));
		}
		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
