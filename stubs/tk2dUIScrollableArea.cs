// Stand-in for the 2D Toolkit scrollable area: keeps the lengths of its content and visible part.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float ContentLength { get; set; }
	public float VisibleAreaLength { get; set; }
}
