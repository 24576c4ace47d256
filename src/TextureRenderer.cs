using UnityEngine;

/// <summary>
/// Shows a texture at an optional size; set the sizes before the texture.
/// </summary>
public class TextureRenderer : MonoBehaviour
{
	public int OptionalWidth;
	public int OptionalHeight;
	public float PixelsPerUnit = 100;

	public Texture2D Texture { get; set; }
}
