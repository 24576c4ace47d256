/*
 * Runs an in-app purchase screen in an additively loaded scene. ShowScreen sets the static screen
 * type and source. Awake collects the active product codes, and Start fills the radio buttons,
 * subscribes the handlers and logs the visit. Buying the checked product goes through
 * QuavilixBillingManager. On success the screen waits for the AndroidPopUp object's complete event
 * and then evaluates the purchase_success rules.
 */
using System;
using UnityEngine;

using System.Collections.Generic;

public class InAppScreenController : MonoBehaviour
{
    public enum IAPScreenType
    {
        Coins,
        Gems,
    }

	private const string ScreenID="InAppsGems";
    
    /// <summary>
    /// The value is static, so it keeps the last type passed to ShowScreen across openings.
    /// </summary>
    public static IAPScreenType TypeOfIAPScreen = IAPScreenType.Coins;

	public GameObject ScreenHolder;
	public GameObject[] RadioButtons;
	public GameObject CloseButton;
	public MAButton BuyButton;

	public static string Source;
    
    /// <summary>
    /// Holds the active product codes in the order the IAPScreenProducts dictionary enumerates
    /// them, and is rebuilt in each Awake.
    /// </summary>
    static private string[] gemProductOrder;

    public static void ShowScreen(IAPScreenType typeOfIAPScreen, string source)
	{
		TypeOfIAPScreen = typeOfIAPScreen;
		Source=source;

		Application.LoadLevelAdditive(ScreenID);
	}

    void Awake()
    {
        List<string> prodList = new List<string>();
        foreach(KeyValuePair<string, QuavilixProduct> p in Singleton<QuavilixBillingManager>.Instance.IAPScreenProducts) {
            if(p.Value.is_active) {
                prodList.Add(p.Value.code);
            }
        }
        gemProductOrder = prodList.ToArray();
    }

    // Use this for initialization
	void Start ()
	{
		UIManager.PushScreen(ScreenID, false);
        Singleton<AnalyticsManager>.Instance.Track("in_app_screen", new Dictionary<string, string>{{ "source", Source }});
        
		UpdateProductList();

		// Subscribed in Start and removed in OnDestroy, not in OnEnable and OnDisable.
		BuyButton.OnClicked += HandleOnBuyClicked;
		CloseButton.GetComponent<MAButton>().OnClicked += HandleOnCloseClicked;
		
		for(int i=0; i < RadioButtons.Length; i++)
		{
			RadioButtons[i].GetComponent<MAButton>().OnClicked += HandleRadioOnClicked;
		}
	}
    
    void OnEnable()
    {
        AppHelper.OnBackPressed+=HandleOnBackPressed;
    }
    void OnDisable()
    {
        AppHelper.OnBackPressed-=HandleOnBackPressed;
    }
    
    void HandleOnBackPressed()
    {
        HandleOnCloseClicked(null);
    }

	void HandleOnBuyClicked (GameObject gameObject)
	{
        // The loading overlay is hidden inside the purchase callback, or right away when no
        // product is checked.
        UIUtils.ShowLoading();
        
		QuavilixProduct product = this.GetSelectedProduct();
		if(product != null)
		{
            Singleton<QuavilixBillingManager>.Instance.Purchase(product.code, Source, delegate(QuavilixBillingManager.PurchaseStatus status, string sku, bool isSuccess, bool isCanceled) {
                if(isSuccess) {
                    Singleton<QuavilixBillingManager>.Instance.ShowSuccessfulPurchaseResponse(status, product, null);
                    // With status Ask, the success response is shown but OnPurchaseSuccess is not
                    // called.
                    if(status != QuavilixBillingManager.PurchaseStatus.Ask) {
                        // purchase success after telling the user
                        this.OnPurchaseSuccess(product);
                    }
                }
                else if (!isCanceled) {
                    NativeNotification.Show("Purchase failed", "Please try again later");
                }

                UIUtils.HideLoading();
            });
        }
        else
            UIUtils.HideLoading();
	}
    
    void OnPurchaseSuccess(QuavilixProduct product) {
        EventDispatcher androidPopUp = null;
        // Requires an active object named AndroidPopUp with an EventDispatcher. The rules run only
        // when that object dispatches complete.
        androidPopUp = UnityEngine.GameObject.Find("AndroidPopUp").GetComponent<EventDispatcher>();
        androidPopUp.addEventListener("complete", (CEvent ce) => {
            this.PostPurchaseSuccess(product);
        });    
    }
    
    void PostPurchaseSuccess(QuavilixProduct product) {
        Singleton<ActionManager>.Instance.EvaluateRules("purchase_success", null, new Dictionary<string, object> { {"productCode", product.code} } );
    }
    
    void OnDestroy()
	{
		for(int i=0; i < RadioButtons.Length; i++)
		{
			MAButton btn = RadioButtons[i].GetComponent<MAButton>();
			if (btn != null)
			{
				btn.OnClicked -= HandleRadioOnClicked;
			}
		}
		
		MAButton btn2 = CloseButton.GetComponent<MAButton>();
		if (btn2 != null)
		{
			btn2.OnClicked -= HandleOnCloseClicked;
		}

		BuyButton.OnClicked -= HandleOnBuyClicked;
        
        // Runs after the handlers are removed and frees assets that are no longer referenced once
        // the scene is destroyed.
        Resources.UnloadUnusedAssets();
	}

	void HandleRadioOnClicked (GameObject clickedGameObject)
	{
		// Checks exactly the clicked button and unchecks all the others, so GetSelectedProduct
		// sees a single choice.
		for(int i=0; i < RadioButtons.Length; i++)
		{
			if(RadioButtons[i] == clickedGameObject)
			{
				RadioButtons[i].GetComponent<RadioInApp>().SetChecked(true);
			}
			else
			{
				RadioButtons[i].GetComponent<RadioInApp>().SetChecked(false);
			}
		}
	}
	
	void HandleOnCloseClicked(GameObject gameObject)
	{
		UIManager.PopScreen();
		ScreenHolder.SetActive(false);
		Destroy(ScreenHolder);
        
        Singleton<ActionManager>.Instance.EvaluateRules("store_closed", null);
	}
    
    void UpdateProductList() {
        // Only Gems fills the buttons. With Coins they keep their scene values, but the price
        // sizes are still adjusted.
        switch(TypeOfIAPScreen) {
            case IAPScreenType.Gems:
                UpdateForProductOrder(gemProductOrder, SettingsData.GetDefault("inapp_store_gems_default_product", string.Empty));
                break;
        }
        
        AdjustPriceVisualProperties();
    }
    
    void AdjustPriceVisualProperties() {
        int maxCharLen = 0;
        foreach(GameObject radioButton in this.RadioButtons) {
            int currentCharLen = radioButton.GetComponent<RadioInApp>().PriceTextMesh.text.Length;
            if(currentCharLen > maxCharLen) {
                maxCharLen = currentCharLen;
            }
        }
        
        // A price text of six characters or more, such as "$19.99", shrinks the price on every
        // button so the sizes match.
        if(maxCharLen >= 6) {
            foreach(GameObject radioButton in this.RadioButtons) {
                radioButton.GetComponent<RadioInApp>().SetPriceSize(0.55f, 0.04f);
            }
        }
    }

    void UpdateForProductOrder(string[] productOrder, string defaultProduct) {
        // Product i goes to RadioButtons[i], so RadioButtons needs at least as many entries as
        // productOrder. Only the product matching defaultProduct is checked.
        int index = 0;
        foreach(string productCode in productOrder) {
            QuavilixProduct product = Singleton<QuavilixBillingManager>.Instance.IAPScreenProducts[productCode];

            RadioButtons[index].GetComponent<RadioInApp>().SetProductData(product);
            
            if(productCode.Equals(defaultProduct))
            {
                RadioButtons[index].GetComponent<RadioInApp>().SetChecked(true);
            }

            index++;
        }
    }

    /// <summary>
    /// Returns the first checked button's product, or null when none is checked.
    /// </summary>
    QuavilixProduct GetSelectedProduct()
    {
        foreach(GameObject radiobutton in RadioButtons)
        {
            RadioInApp radioscript = radiobutton.GetComponent<RadioInApp>();
            if(radioscript != null && radioscript.IsChecked)
            {
                return radioscript.Product;
            }
        }
        
        return null;
    }
}
