// Part of the Unity engine stand-in: frame time, a fixed 0.02 s a frame so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return 0.02f; } }
		internal static int frameCount;
		internal static float time { get { return (float)(frameCount * 0.02); } }
	}
}
