// Stand-in for the game engine (UnityEngine): PlayerPrefs kept in a JSON file under persistentDataPath, and JsonUtility.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
		static Dictionary<string, object> Data
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
						prefs[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
				return prefs;
			}
		}

		public static int GetInt(string key) => Data.TryGetValue(key, out object v) && v is int i ? i : 0;
		public static string GetString(string key) => Data.TryGetValue(key, out object v) && v is string s ? s : "";
		// Every change goes to the file at once, so progress survives a restart.
		public static void SetInt(string key, int value) { Data[key] = value; Save(); }
		public static void SetString(string key, string value) { Data[key] = value; Save(); }
		public static void DeleteAll() { Data.Clear(); Save(); }
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
		internal static void Reset() => prefs = null;
	}

	public static class JsonUtility
	{
		/// <summary>
		/// System.Text.Json also reads public properties and skips private fields marked
		/// [SerializeField], unlike Unity's JsonUtility, which uses only public and
		/// [SerializeField] fields.
		/// </summary>
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
		public static string ToJson(object obj, bool prettyPrint) =>
			JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true, WriteIndented = prettyPrint });
	}
}
