// Stand-in for Unity's PlayerPrefs: values kept in memory and written as JSON to
// Application.persistentDataPath/playerprefs.json on Save(); read back from there on first use.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
  public class PlayerPrefs
  {
    static Dictionary<string, JsonElement> values;
    static string loadedFrom;

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

    static Dictionary<string, JsonElement> Values
    {
      get
      {
        // A new save folder (a new install, a test) starts from what that folder holds.
        if (values == null || loadedFrom != FilePath)
        {
          loadedFrom = FilePath;
          values = File.Exists(loadedFrom)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
            : new Dictionary<string, JsonElement>();
        }
        return values;
      }
    }

    public static bool HasKey(string key) { return Values.ContainsKey(key); }

    public static int GetInt(string key, int defaultValue = 0)
    {
      JsonElement v;
      return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
    }

    public static string GetString(string key, string defaultValue = "")
    {
      JsonElement v;
      return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
    }

    public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }

    public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }

    public static void DeleteKey(string key) { Values.Remove(key); }

    public static void Save()
    {
      Directory.CreateDirectory(Application.persistentDataPath);
      File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    /// <summary>Host: forgets what is in memory, as a quit does (unsaved values are lost).</summary>
    public static void Unload() { values = null; }
  }
}
