using UnityEngine;

/// <summary>
/// A bomb that falls down the board and explodes when its turns run out; its label shows the turns.
/// </summary>
public class FallingTimeBomb : MonoBehaviour
{
	public int Turns = 5;
	public tk2dTextMesh TurnsText;

	void Start()
	{
		UpdateTurns();
	}

	public void UpdateTurns()
	{
		TurnsText.text = Turns.ToString();
	}
}
