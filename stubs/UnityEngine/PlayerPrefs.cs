// A plain stand-in for the Unity engine's scripting API: PlayerPrefs, kept in a plain text file whose
// path is the UNITY_PLAYERPREFS environment setting (default PlayerPrefs.txt in the current folder).
// One line a value: type letter (i, f, s), key and value, tab-separated, with \\, \t, \n and \r escaped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> dValues;

		private static string FilePath { get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt"; } }

		private static Dictionary<string, object> Values
		{
			get
			{
				if (dValues == null)
				{
					Load();
				}
				return dValues;
			}
		}

		internal static void Load()
		{
			dValues = new Dictionary<string, object>();
			if (!File.Exists(FilePath))
			{
				return;
			}
			foreach (string szLine in File.ReadAllLines(FilePath, Encoding.UTF8))
			{
				string[] aParts = szLine.Split('\t');
				if (aParts.Length != 3)
				{
					continue;
				}
				string szKey = Unescape(aParts[1]);
				string szValue = Unescape(aParts[2]);
				int nValue;
				float fValue;
				if (aParts[0] == "i" && int.TryParse(szValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue))
				{
					dValues[szKey] = nValue;
				}
				else if (aParts[0] == "f" && float.TryParse(szValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
				{
					dValues[szKey] = fValue;
				}
				else if (aParts[0] == "s")
				{
					dValues[szKey] = szValue;
				}
			}
		}

		/// <summary>
		/// Only this call writes the file; Unity also saves the prefs by itself when the
		/// application quits, which this stub does not do, so values set without Save are lost at
		/// exit.
		/// </summary>
		public static void Save()
		{
			StringBuilder sbText = new StringBuilder();
			foreach (KeyValuePair<string, object> kvPref in Values)
			{
				string szType = kvPref.Value is int ? "i" : kvPref.Value is float ? "f" : "s";
				string szValue = kvPref.Value is float ? ((float)kvPref.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kvPref.Value, CultureInfo.InvariantCulture);
				sbText.Append(szType).Append('\t').Append(Escape(kvPref.Key)).Append('\t').Append(Escape(szValue)).Append('\n');
			}
			File.WriteAllText(FilePath, sbText.ToString(), new UTF8Encoding(false));
		}

		private static string Escape(string szText)
		{
			return szText.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string szText)
		{
			StringBuilder sbText = new StringBuilder();
			for (int i = 0; i < szText.Length; ++i)
			{
				char cChar = szText[i];
				if (cChar == '\\' && i + 1 < szText.Length)
				{
					char cNext = szText[++i];
					cChar = cNext == 't' ? '\t' : cNext == 'n' ? '\n' : cNext == 'r' ? '\r' : cNext;
				}
				sbText.Append(cChar);
			}
			return sbText.ToString();
		}

		// A value of another type than asked for counts as missing.
		private static T Get<T>(string szKey, T tDefault)
		{
			object oValue;
			return Values.TryGetValue(szKey, out oValue) && oValue is T ? (T)oValue : tDefault;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
	}
}
