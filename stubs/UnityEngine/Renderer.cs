// Part of the Unity engine stand-in: base of drawn components.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public int sortingOrder { get; set; }
	}
}
