// Part of the Unity engine stand-in: a 2D physics body (spin only; no simulation).
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public float angularVelocity { get; set; }
	}
}
