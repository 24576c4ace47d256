// Stand-in for the 2D Toolkit text mesh: holds the text (empty until set); there is no mesh to rebuild on Commit.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = string.Empty;

	public void Commit()
	{
	}
}
