// Part of the Unity engine stand-in: a text label.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text { get; set; }
	}
}
