/*
 * Shows a one-time bundle offer for a real-money product that grants three rewards, listing each
 * reward's icon and amount with a shared title, discount label and localized price. ShowPopUp
 * resets its static fields and fills them from the parameters and from the product's first three
 * rewards. It then loads the scene only if the billing manager knows the product code; otherwise
 * it logs an error and runs the completion action at once. Start copies the statics into the
 * screen, and the buy button hands the purchase to the billing manager. After a successful
 * purchase, the popup closes once the purchase notification is dismissed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BuyBoostersGemsController : MonoBehaviour
{
	const string ScreenID = "BuyBoostersGemsPack";

	public GameObject ScreenHolder;
	public MAButton CloseButton;
	public MAButton BuyButton;

	public tk2dTextMesh[] TitleTextMeshes;
	public tk2dTextMesh[] DiscountTextMeshes;
	public tk2dTextMesh[] AmountTextMeshes;

	public SpriteRenderer[] ItemsSpriteRenderers;

	public tk2dTextMesh PriceTextMesh;

	public Vector3 GemsIconScale;

	void Start()
	{
		UIManager.PushScreen(ScreenID);
		
		onCompleteAction = onComplete;

		foreach (tk2dTextMesh mesh in TitleTextMeshes)
		{
			mesh.text = ScreenTitle;
		}

		foreach (tk2dTextMesh mesh in DiscountTextMeshes)
		{
			mesh.text = DiscountString;
		}

		// Start needs at least three amount meshes and three sprite renderers, since indexes 0 to
		// 2 are used.
		AmountTextMeshes[0].text = Item1Amount;
		AmountTextMeshes[1].text = Item2Amount;
		AmountTextMeshes[2].text = Item3Amount;

		SetIcon(ItemsSpriteRenderers[0], Item1);
		SetIcon(ItemsSpriteRenderers[1], Item2);
		SetIcon(ItemsSpriteRenderers[2], Item3);

		// The indexer lookup in InitPrice relies on ShowPopUp loading the scene only for a product
		// code found in IAPInGameProducts.
		InitPrice(ProductCode);
	}

	private void InitPrice(string productCode)
	{
		QuavilixInGameProduct product = Singleton<QuavilixBillingManager>.Instance.IAPInGameProducts[productCode];
		PriceTextMesh.text = product.GetLocalizedPrice ();
	}

	private void SetIcon(SpriteRenderer itemSpriteRenderer, string itemName)
	{
		// The four booster names load their sprite from BoostersManager. Gems rescales the
		// renderer and takes its sprite from a PngToSprite on this object. Any other name leaves
		// the renderer as it was.
		switch(itemName)
		{
			case "BigBallBooster":
				itemSpriteRenderer.sprite = Resources.Load<Sprite>(Singleton<BoostersManager>.Instance.GetBoosterSpritePath(itemName));
				break;
			case "GhostBooster":
				itemSpriteRenderer.sprite = Resources.Load<Sprite>(Singleton<BoostersManager>.Instance.GetBoosterSpritePath(itemName));
				break;
			case "ThreeBallsBooster":
				itemSpriteRenderer.sprite = Resources.Load<Sprite>(Singleton<BoostersManager>.Instance.GetBoosterSpritePath(itemName));
				break;
			case "LaserBooster":
				itemSpriteRenderer.sprite = Resources.Load<Sprite>(Singleton<BoostersManager>.Instance.GetBoosterSpritePath(itemName));
				break;
			case "Gems":
				itemSpriteRenderer.transform.localScale = GemsIconScale;
				itemSpriteRenderer.sprite = GetComponent<PngToSprite>().GetSprite();
				break;
		}
	}
	
	void OnEnable()
	{
		AppHelper.OnBackPressed += HandleOnBackPressed;
		CloseButton.OnClicked += HandleOnCloseClicked;
		BuyButton.OnClicked += HandleOnBuyClicked;
	}

	void OnDisable()
	{
		AppHelper.OnBackPressed -= HandleOnBackPressed;
		CloseButton.OnClicked -= HandleOnCloseClicked;
		BuyButton.OnClicked -= HandleOnBuyClicked;
	}
	
	void HandleOnBuyClicked(GameObject gameObject)
	{
		UIUtils.ShowLoading ();

		QuavilixInGameProduct product = Singleton<QuavilixBillingManager>.Instance.IAPInGameProducts [ProductCode];

		// This is tracked when the button is pressed, before the purchase result is known.
		Singleton<AnalyticsManager>.Instance.Track("bundle_buy", new Dictionary<string, string>
		{
				{"product_id", ProductCode},
				{"title",	ScreenTitle},
				{"item1",	Item1},
				{"item1_amount",	Item1Amount},
				{"item2",	Item2},
				{"item2_amount",	Item2Amount},
				{"item3",	Item3},
				{"item3_amount",	Item3Amount},
				{"discount_string",	DiscountString},
				{"event_name",	Source}
		});

		// The second code sent to Purchase is built from the source, so a source of level_end
		// gives bundle_level_end.
		string productCode = "bundle_" + Source;

		Singleton<QuavilixBillingManager>.Instance.Purchase(ProductCode, productCode, (status, sku, isSuccess, isCanceled) => 
		{
			// A failure shows an error dialog and a cancel shows nothing; in every case, the
			// loading indicator is hidden afterwards.
			if (isSuccess)
			{
				Singleton<QuavilixBillingManager>.Instance.ShowSuccessfulPurchaseResponse (status, product, OnPurchaseNotificationClosed);
			}
			else if(!isCanceled)
			{
				NativeNotification.Show("Purchase failed", "Please try again later");
			}

			UIUtils.HideLoading ();
		});
	}

	void OnPurchaseNotificationClosed(bool result)
	{
		// ScreenHolder tests false once destroyed, so if back or close already shut the popup,
		// this does nothing.
		if (ScreenHolder) 
		{
			HandleOnCloseClicked(null);
		}
	}

	void HandleOnBackPressed()
	{
		HandleOnCloseClicked(null);
	}

	void HandleOnCloseClicked(GameObject gameObject)
	{
		UIManager.PopScreen();
		ScreenHolder.SetActive(false);
		
		GameObject.Destroy(ScreenHolder);

		if (onCompleteAction != null)
		{
			onCompleteAction();
		}
	}

	static Action onComplete;
	Action onCompleteAction;

	static string Source;

	static string ProductCode;
	static string ScreenTitle;
	static string Item1;
	static string Item1Amount;
	static string Item2;
	static string Item2Amount;
	static string Item3;
	static string Item3Amount;
	static string DiscountString;


	public static void ShowPopUp(string source, Dictionary<string, object> parameters, Action onComplete = null)
	{
		BuyBoostersGemsController.onComplete = onComplete;

		Source = source;

		// Every field is reset first, so values from an earlier call never carry over into this
		// popup.
		ProductCode = string.Empty;
		ScreenTitle = string.Empty;
		Item1 = string.Empty;
		Item1Amount = string.Empty;
		Item2 = string.Empty;
		Item2Amount = string.Empty;
		Item3 = string.Empty;
		Item3Amount = string.Empty;
		DiscountString = string.Empty;

		if (parameters != null)
		{
			if (parameters.ContainsKey("productCode"))
			{
				ProductCode = string.Empty + parameters["productCode"].ToString();
			}
			
			if (parameters.ContainsKey("screenTitle"))
			{
				ScreenTitle = string.Empty + parameters["screenTitle"].ToString();
			}

			if (Singleton<QuavilixBillingManager>.Instance.IAPInGameProducts.ContainsKey(ProductCode))
			{
				QuavilixInGameProduct product = Singleton<QuavilixBillingManager>.Instance.IAPInGameProducts[ProductCode];

				// The items stay unset unless the product has at least three rewards, and only the
				// first three are shown.
				if (product.Rewards.Length >= 3)
				{
					Item1 = string.Empty + product.Rewards[0].type.ToString();
					Item1Amount = string.Empty + product.Rewards[0].amonut.ToString();

					Item2 = string.Empty + product.Rewards[1].type.ToString();
					Item2Amount = string.Empty + product.Rewards[1].amonut.ToString();

					Item3 = string.Empty + product.Rewards[2].type.ToString();
					Item3Amount = string.Empty + product.Rewards[2].amonut.ToString();
				}
			}
			
			if (parameters.ContainsKey("discountString"))
			{
				DiscountString = string.Empty + parameters["discountString"].ToString();
			}
		}


		if (Singleton<QuavilixBillingManager>.Instance.IAPInGameProducts.ContainsKey (ProductCode)) 
		{
			Application.LoadLevelAdditive(ScreenID);
		} 
		else 
		{
			Debug.LogError("Error showing the one time promotion dialog - ProductCode=" + ProductCode + " - Not found. source: " + source);

			if (onComplete != null)
			{
				onComplete();
			}
		}
	}
}
