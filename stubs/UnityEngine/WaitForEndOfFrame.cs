// Part of the Unity engine stand-in: a coroutine wait until the end of the frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame
	{
	}
}
