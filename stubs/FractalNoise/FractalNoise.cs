// Stand-in for the FractalNoise helper script: Musgrave's hybrid multifractal over 2D gradient
// (Perlin) noise, with H, lacunarity and a fractional octave count.
using System;

public class FractalNoise
{
  readonly float[] exponents;
  readonly float lacunarity, octaves;
  static readonly int[] perm = MakePermutation();

  public FractalNoise(float inH, float inLacunarity, float inOctaves)
  {
    lacunarity = inLacunarity;
    octaves = inOctaves;
    exponents = new float[(int)inOctaves + 1];
    for (int i = 0; i < exponents.Length; i++) exponents[i] = (float)Math.Pow(lacunarity, -i * inH);
  }

  public float HybridMultifractal(float x, float y, float offset)
  {
    float result = (Noise(x, y) + offset) * exponents[0];
    float weight = result;
    x *= lacunarity; y *= lacunarity;
    int i = 1;
    for (; i < (int)octaves; i++)
    {
      if (weight > 1f) weight = 1f;
      float signal = (Noise(x, y) + offset) * exponents[i];
      result += weight * signal;
      weight *= signal;
      x *= lacunarity; y *= lacunarity;
    }
    float remainder = octaves - (int)octaves;
    if (remainder > 0) result += remainder * Noise(x, y) * exponents[i];
    return result;
  }

  static int[] MakePermutation()
  {
    var p = new int[512];
    var rng = new System.Random(0);
    var basis = new int[256];
    for (int i = 0; i < 256; i++) basis[i] = i;
    for (int i = 255; i > 0; i--) { int j = rng.Next(i + 1); int t = basis[i]; basis[i] = basis[j]; basis[j] = t; }
    for (int i = 0; i < 512; i++) p[i] = basis[i & 255];
    return p;
  }

  static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }
  static float Lerp(float a, float b, float t) { return a + t * (b - a); }

  static float Grad(int hash, float x, float y)
  {
    int h = hash & 7;
    float u = h < 4 ? x : y, v = h < 4 ? y : x;
    return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? 2 * v : -2 * v);
  }

  /// <summary>2D gradient noise, about -1..1.</summary>
  static float Noise(float x, float y)
  {
    int xi = (int)Math.Floor(x) & 255, yi = (int)Math.Floor(y) & 255;
    x -= (float)Math.Floor(x); y -= (float)Math.Floor(y);
    float u = Fade(x), v = Fade(y);
    int a = perm[xi] + yi, b = perm[xi + 1] + yi;
    return 0.5f * Lerp(Lerp(Grad(perm[a], x, y), Grad(perm[b], x - 1, y), u),
                       Lerp(Grad(perm[a + 1], x, y - 1), Grad(perm[b + 1], x - 1, y - 1), u), v);
  }
}
