// Part of the Unity engine stand-in: input; only the back key, pressed through the driver.
namespace UnityEngine
{
	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		internal static bool backDown, backPending;

		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && backDown; }
	}
}
