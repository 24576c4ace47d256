// Part of the Unity engine stand-in: a silent sound clip placeholder.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
