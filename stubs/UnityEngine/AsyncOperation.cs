// Part of the Unity engine stand-in: an asynchronous scene load, done in the next frame.
namespace UnityEngine
{
	public class AsyncOperation
	{
		internal bool isDone;
	}
}
