// Part of the Unity engine stand-in: draws a sprite.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}
}
