using UnityEngine;

/// <summary>
/// A bomb peg that explodes when its turns run out; its label shows the turns left.
/// </summary>
public class TimeBomb : MonoBehaviour
{
	public int TurnsLeft = 5;
	public tk2dTextMesh TurnsText;

	void Start()
	{
		UpdateTurns();
	}

	public void UpdateTurns()
	{
		TurnsText.text = TurnsLeft.ToString();
	}
}
