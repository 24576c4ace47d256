using UnityEngine;

/// <summary>
/// A booster used during a level; its label shows how many the player has.
/// </summary>
public class BoosterInGameButton : MonoBehaviour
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

	/// <summary>
	/// Uses one booster on the ball in play.
	/// </summary>
	public void ActivateBooster()
	{
		int count = Singleton<BoostersManager>.Instance.GetBoosterCount(BoosterName) - 1;
		Singleton<BoostersManager>.Instance.SetBoosterCount(BoosterName, count);
		BoosterCount = count;
		Debug.Log("Booster activated " + BoosterName);
	}
}
