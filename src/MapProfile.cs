using UnityEngine;

/// <summary>
/// An avatar on the map: the profile picture and the box around it.
/// </summary>
public class MapProfile : MonoBehaviour
{
	public SpriteRenderer ProfileImage;
	public tk2dSprite MapProfileBox;
}
