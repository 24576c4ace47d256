// Part of the Unity engine stand-in: base of the texture placeholders.
namespace UnityEngine
{
	public class Texture : Object
	{
	}
}
