// Part of the Unity engine stand-in: seeded random numbers, so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		internal static System.Random rng = new System.Random(1);

		public static int Range(int min, int max) { return rng.Next(min, max); }
	}
}
