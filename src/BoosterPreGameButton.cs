using UnityEngine;

/// <summary>
/// A booster picked before a level starts; its label shows how many the player has.
/// </summary>
public class BoosterPreGameButton : MonoBehaviour
{
	public string BoosterName;
	public tk2dTextMesh CountText;

	public int BoosterCount
	{
		set { CountText.text = value.ToString(); }
	}

	void Start()
	{
		BoosterCount = Singleton<BoostersManager>.Instance.GetBoosterCount(BoosterName);
	}
}
