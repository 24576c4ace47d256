// Part of the Unity engine stand-in: an animation state machine reduced to a state clock (1 s a state) and logged triggers.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		internal float stateTime;

		public void SetTrigger(string name)
		{
			stateTime = 0;
			Driver.Log("Animator " + gameObject.name + " trigger " + name);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { normalizedTime = stateTime };
		}
	}
}
