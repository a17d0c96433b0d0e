// Stand-in for Unity's Application: the save folder comes from GAME_DATA_DIR when set (tests use a
// fresh one), else a folder under the user's home.
using System;
using System.IO;

namespace UnityEngine
{
  public class Application
  {
    public static int targetFrameRate { get; set; }
    /// <summary>Host: set once the game has asked to quit.</summary>
    public static bool HasQuit { get; private set; }

    public static void Quit() { HasQuit = true; }

    public static string persistentDataPath
    {
      get
      {
        var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        if (string.IsNullOrEmpty(dir))
          dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "crush-block");
        return dir;
      }
    }
  }
}
