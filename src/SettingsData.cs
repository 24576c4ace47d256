using UnityEngine;
using System.IO;
using Newtonsoft.Json.Linq;

/// <summary>
/// The stored remote settings: settings.json in the data folder, one flat object, read on each call.
/// </summary>
public static class SettingsData
{
	/// <summary>
	/// The value as text; def when the file or key is missing.
	/// </summary>
	public static string GetDefault(string key, string def = null)
	{
		string path = Path.Combine(Application.persistentDataPath, "settings.json");
		if (!File.Exists(path))
		{
			return def;
		}

		string value = (string)JObject.Parse(File.ReadAllText(path))[key];
		return value ?? def;
	}

	public static int GetDefaultInt(string key, int def)
	{
		int value;
		return int.TryParse(GetDefault(key), out value) ? value : def;
	}

	public static bool GetDefaultBool(string key, bool def)
	{
		string value = GetDefault(key);
		if (value == null)
		{
			return def;
		}
		return value == "1" || value.ToLower() == "true";
	}
}
