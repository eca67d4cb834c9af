using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// セーブデータ: key and value pairs kept in one file under persistentDataPath.
/// </summary>
public static class Memorizer
{
	public static Dictionary<string, string> list = new Dictionary<string, string>();

	static string FilePath
	{
		get { return Application.persistentDataPath + "/savedata.json"; }
	}

	public static void Load()
	{
		list = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
	}

	/// <summary>
	/// セーブ
	/// </summary>
	/// <param name="isLog">Also writes the saved data to the log.</param>
	public static void Save(bool isLog)
	{
		string json = JsonSerializer.Serialize(list);
		File.WriteAllText(FilePath, json);
		if(isLog) Debug.Log("Memorizer: " + json);
	}

	public static void SetString(string key, string value)
	{
		list[key] = value;
	}

	public static string GetString(string key)
	{
		string value;
		return list.TryGetValue(key, out value) ? value : string.Empty;
	}

	public static bool HasKey(string key)
	{
		return list.ContainsKey(key);
	}
}
