// Part of the Unity engine stand-in: draws a sprite.
namespace UnityEngine
{
	public class SpriteRenderer : Component
	{
		public Sprite sprite { get; set; }
		public int sortingOrder { get; set; }
	}
}
