// Stand-in for Unity's PlayerPrefs: ints and strings by key, in memory, loaded from and saved to a file that the
// host names, one "key<TAB>i|s<TAB>value" line each.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string path;
		
		/// <summary>
		/// Forgets every key, then reads the file at filePath where there is one. Save writes there.
		/// </summary>
		public static void Load(string filePath)
		{
			values.Clear();
			path = filePath;
			if (!File.Exists(path))
				return;
			
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts[1] == "i")
				{
					values[parts[0]] = int.Parse(parts[2]);
				}
				else
				{
					values[parts[0]] = parts[2];
				}
			}
		}
		
		public static void Save()
		{
			if (path == null)
				return;
			
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in values)
			{
				lines.Add(pair.Key + "\t" + (pair.Value is int ? "i" : "s") + "\t" + pair.Value);
			}
			File.WriteAllLines(path, lines);
		}
		
		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}
		
		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}
		
		public static string GetString(string key, string defaultValue)
		{
			object value;
			return values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}
		
		public static void SetString(string key, string value)
		{
			values[key] = value;
		}
		
		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}
		
		public static void DeleteKey(string key)
		{
			values.Remove(key);
		}
	}
}
