using UnityEngine;

public static class GameEngineMath
{
	// True with the given chance in percent.
	public static bool GetRandomBool(int percent)
	{
		return Random.Range(0, 100) < percent;
	}

	// Maps value from the range sourceMin..sourceMax onto min..max.
	public static float ScaleValueWithSource(float value, float sourceMin, float sourceMax, float min, float max)
	{
		return min + (value - sourceMin) / (sourceMax - sourceMin) * (max - min);
	}
}
