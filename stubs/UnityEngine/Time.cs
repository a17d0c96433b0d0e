// Stand-ins for UnityEngine.Time, Random, Screen, GUI and Handheld. Time follows the simulated
// frames, never the wall clock; Random starts from a fixed seed, so a run repeats.
namespace UnityEngine
{
  public class Time
  {
    public static float deltaTime { get; private set; } = Engine.FrameTime;
    public static float time { get; private set; }
    public static float realtimeSinceStartup { get { return time; } }

    internal static void Reset() { time = 0; }
    internal static void Advance(float dt) { deltaTime = dt; time += dt; }
  }

  public sealed class Random
  {
    public const int Seed = 12345;
    static System.Random rng = new System.Random(Seed);

    internal static void Reset() { rng = new System.Random(Seed); }

    public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    public static float value { get { return (float)rng.NextDouble(); } }
  }

  public sealed class Screen
  {
    public static int width { get { return 720; } }
    public static int height { get { return 1280; } }
    public static bool fullScreen { get; set; }
  }

  public class GUI
  {
    public static void Label(Rect position, string text) { }
  }

  public class Handheld
  {
    public static void StopActivityIndicator() { }
  }
}
