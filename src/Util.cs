using UnityEngine;

public static class Util
{
	/// <summary>
	/// 0xAARRGGBB; a value whose top byte is 0 is an opaque 0xRRGGBB.
	/// </summary>
	public static Color Color(uint c)
	{
		return g.Int2Color((c >> 24) == 0 ? c | 0xFF000000 : c);
	}

	/// <summary>
	/// A whole number from min to max, both included.
	/// </summary>
	public static int Rand(int min, int max)
	{
		return Random.Range(min, max + 1);
	}

	public static float Rand(float min, float max)
	{
		return Random.Range(min, max);
	}

	/// <summary>
	/// True with the chance p, from 0 (never) to 1 (always).
	/// </summary>
	public static bool Rate(float p)
	{
		return Random.value < p;
	}

	/// <summary>
	/// The sum of n throws of a die with the given number of sides.
	/// </summary>
	public static int Dice(int n, int sides)
	{
		int sum = 0;
		for (int i = 0; i < n; i++) sum += Random.Range(1, sides + 1);
		return sum;
	}

	/// <summary>
	/// An index chosen with a chance in proportion to its weight.
	/// </summary>
	public static int RateList(float[] weights)
	{
		float total = 0;
		foreach (float w in weights) total += w;
		float r = Random.Range(0f, total);
		for (int i = 0; i < weights.Length; i++) {
			r -= weights[i];
			if (r < 0) return i;
		}
		return weights.Length - 1;
	}

	public static int RateList(int[] weights)
	{
		return RateList(System.Array.ConvertAll(weights, w => (float)w));
	}

	public static int[] StringToIntArray(string s)
	{
		return System.Array.ConvertAll(s.Split(','), int.Parse);
	}

	public static float Limit(float v, float min, float max)
	{
		return Mathf.Clamp(v, min, max);
	}
}

public static class Vector
{
	public static Vector3 Set(float x, float y, float z)
	{
		return new Vector3(x, y, z);
	}
}
