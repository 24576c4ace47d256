using UnityEngine;

/// <summary>
/// Makes a sprite from a PNG; here a blank placeholder sprite.
/// </summary>
public class PngToSprite : MonoBehaviour
{
	public Sprite GetSprite()
	{
		Sprite sprite = new Sprite();
		sprite.name = "PngToSprite";
		return sprite;
	}
}
