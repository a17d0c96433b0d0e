// Stand-in for Unity's Resources and TextAsset: Load<TextAsset>(path) reads Resources/<path>.bytes
// (or .txt) from the project's Resources folder, copied beside the program when it is built.
using System;
using System.IO;

namespace UnityEngine
{
  public class TextAsset : Object
  {
    public byte[] bytes { get; private set; }
    public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

    public TextAsset(byte[] bytes) { this.bytes = bytes; }
  }

  public class Resources
  {
    public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

    public static T Load<T>(string path) where T : Object
    {
      foreach (var ext in new[] { ".bytes", ".txt" })
      {
        var file = Path.Combine(Folder, path + ext);
        if (File.Exists(file) && typeof(T).IsAssignableFrom(typeof(TextAsset)))
          return (T)(Object)new TextAsset(File.ReadAllBytes(file));
      }
      return null;
    }
  }
}
