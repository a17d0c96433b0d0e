// Stand-in for the maker's DataContainer<T>: the game's static data, read once from
// Resources/Data/Root<postfix>.bytes with DataBuilder, with each object's save record attached
// from PlayerPrefs (JSON under the object's key).
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class DataContainer<T> where T : class
{
  static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
  static string postfix = "A";
  static T data;

  static DataContainer() { Engine.Resetting += Reset; }

  /// <summary>Chooses the data file (Director: "A" or "B") before the first read.</summary>
  public static void SetPostfix(string value) { postfix = value; }

  public static string Postfix { get { return postfix; } }

  public static T Data
  {
    get
    {
      if (data == null)
      {
        var asset = Resources.Load<TextAsset>("Data/Root" + postfix);
        if (asset == null)
          throw new FileNotFoundException("no Resources/Data/Root" + postfix + ".bytes");
        using (var stream = new MemoryStream(asset.bytes))
          data = (T)new DataBuilder().Deserialize(stream, null, typeof(T));
        Attach(data);
      }
      return data;
    }
  }

  /// <summary>Drops the loaded data, as a new start of the program does (Engine.Reset).</summary>
  public static void Reset() { data = null; }

  /// <summary>Saves a record under its key (the data objects' SaveContext).</summary>
  public static void SaveRecord(string key, object record)
  {
    PlayerPrefs.SetString(key, JsonSerializer.Serialize(record, record.GetType(), json));
    PlayerPrefs.Save();
  }

  // Walks the data: each object with a `record` field gets the record saved under its `key`, or a
  // new one (whose initializers hold a new player's values).
  static void Attach(object obj)
  {
    if (obj is Array array && !array.GetType().GetElementType().IsPrimitive)
    {
      foreach (var item in array)
        Attach(item);
      return;
    }
    if (obj == null || obj.GetType().Namespace != typeof(T).Namespace)
      return;
    foreach (var field in obj.GetType().GetFields())
    {
      if (field.Name != "record")
      {
        Attach(field.GetValue(obj));
        continue;
      }
      var key = (string)obj.GetType().GetField("key").GetValue(obj);
      var saved = PlayerPrefs.GetString(key, null);
      field.SetValue(obj, saved == null
        ? Activator.CreateInstance(field.FieldType)
        : JsonSerializer.Deserialize(saved, field.FieldType, json));
    }
  }
}
