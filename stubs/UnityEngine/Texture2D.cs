// Part of the Unity engine stand-in: a blank texture placeholder.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public int width, height;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
