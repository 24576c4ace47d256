// Part of the Unity engine stand-in: a blank texture placeholder.
namespace UnityEngine
{
	public class Texture2D : Object
	{
		public Texture2D(int width, int height)
		{
		}
	}
}
