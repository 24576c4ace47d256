/*
 * Shows or hides a free-gems button according to its placement and OffersManager settings. A click
 * opens either the offer wall through MonetizationPlugin or the FreeGemsDialogController dialog.
 */
using UnityEngine;

public class FreeGemsController : MonoBehaviour 
{
	public Placement ButtonPlacement;
	public MAButton FreeGemsButton;
	
	public string Source = "map";

	// Use this for initialization
	void Start () 
	{
		SetState();
	}

	/// <summary>
	/// Public so the visibility can be re-evaluated after Start, for example when the OffersManager
	/// flags change.
	/// </summary>
	public void SetState()
	{
		bool showButton = false;
		switch(ButtonPlacement)
		{
		case Placement.Map:
			showButton = Singleton<OffersManager>.Instance.ShowOfferWallButtonOnMap;
			break;
		case Placement.Store:
			showButton = Singleton<OffersManager>.Instance.ShowOfferWallButtonInStore;
			break;
		}
		
		FreeGemsButton.gameObject.SetActive(showButton);
	}
	
	void OnEnable()
	{
		FreeGemsButton.OnClicked+=HandleOnClicked;
	}
	void OnDisable()
	{
		FreeGemsButton.OnClicked-=HandleOnClicked;
	}

	void HandleOnClicked (GameObject gameObject)
	{
		// OfferWall is the default. A mode that matches neither case below makes a click do
		// nothing.
		FreeGemsMode mode = FreeGemsMode.OfferWall;
		switch(ButtonPlacement)
		{
		case Placement.Map:
			mode = Singleton<OffersManager>.Instance.DialogModeMap;
			break;
		case Placement.Store:
			mode = Singleton<OffersManager>.Instance.DialogMoreStore;
			break;
		}
		
		switch(mode)
		{
		case FreeGemsMode.OfferWall:
			ShowOfferWall();
			break;
		case FreeGemsMode.Dialog:
            FreeGemsDialogController.Show(Source, null);
			break;
		}
	}
	
	void ShowOfferWall()
	{
		// The plugin is looked up on each click, and no offer wall opens when it is absent.
		MonetizationPlugin mp = FindObjectOfType<MonetizationPlugin>();
		if (mp == null)
        {
			Debug.LogError("Cannot find the MonetizationPlugin object!");
        }
        else
        {
			mp.OpenOfferWall(Source);
        }
	}
	
    public enum Placement
    {
        Map,
        Store,
    }
}
