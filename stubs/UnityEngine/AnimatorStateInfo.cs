// Part of the Unity engine stand-in: what an Animator reports about its current state.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
	}
}
