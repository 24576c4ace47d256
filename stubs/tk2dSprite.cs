// Stand-in for the 2D Toolkit sprite: keeps its sorting order.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public int SortingOrder { get; set; }
}
