// Part of the Unity engine stand-in: a blank sprite placeholder.
namespace UnityEngine
{
	public class Sprite : Object
	{
	}
}
