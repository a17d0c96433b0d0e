/*
 * Returns smoothly drifting noise driven by Time.time, all from one shared FractalNoise that is
 * created lazily.
 */
using UnityEngine;

public class SmoothRandom
{
  private static FractalNoise s_Noise;

  public static Vector3 GetVector3(float speed)
  {
    float s = Time.time * 0.01f * speed;
    return new Vector3(Get().HybridMultifractal(s, 15.73f, 0.58f),
                       Get().HybridMultifractal(s, 63.94f, 0.58f),
                       Get().HybridMultifractal(s, 0.2f, 0.58f));
  }

  public static float Get(float speed)
  {
    float s = Time.time * 0.01f * speed;
    // The extra 0.01 makes this drift 100 times slower than GetVector3 at the same speed.
    return Get().HybridMultifractal(s * 0.01f, 15.7f, 0.65f);
  }

  private static FractalNoise Get()
  {
    if (s_Noise == null)
    {
      s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);
    }
    return s_Noise;
  }
}
