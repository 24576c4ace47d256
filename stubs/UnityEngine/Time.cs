// Part of the Unity engine stand-in: frame time, a fixed 0.02 s a frame so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return 0.02f; } }
		public static float time { get; internal set; }
		internal static int frameCount;
	}
}
