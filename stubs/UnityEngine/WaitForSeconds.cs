// Part of the Unity engine stand-in: a coroutine wait of some seconds of game time.
namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
