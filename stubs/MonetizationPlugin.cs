// Stand-in for the monetization (offer wall) SDK: opening the offer wall is a logged line.
using UnityEngine;

public class MonetizationPlugin : MonoBehaviour
{
	public void OpenOfferWall(string source)
	{
		Driver.Log("Offer wall opened from " + source);
	}
}
