/*
 * Offers a booster pack for gems as an in-game popup, a pre-game popup or a tip screen. ShowPop
 * stores the booster, the popup kind and an optional completion action in static fields, picks the
 * scene from the kind, and loads it additively. Start copies these into instance fields and fills
 * the texts, price and icon from BoostersManager. A purchase runs a gem transfer animation; on
 * completion it stores the new count, updates every matching pre-game and in-game booster button,
 * and closes. Every close path unpauses the game and then runs the completion action.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BoostersPopupController : MonoBehaviour
{
	const string ScreenBoostersPopupID = "BoostersPopup";
	const string ScreenBoostersTipID = "BoostersTip";

	string currentScreenID = ScreenBoostersPopupID;

	public GameObject ScreenHolder;
	public MAButton CloseButton;
	public MAButton BuyButton;
	public SpriteRenderer Icon;
	public tk2dTextMesh BoosterAmount;
	public tk2dTextMesh BoosterInfo;
	public tk2dTextMesh BoosterTitle;
	public tk2dTextMesh GemsAmount;
	public TransferAnimator TransferAnim;
	public AudioClip PurchaseSound;

	string currentBooster;

	bool isTipScreen = false;

	static string ScreenID = ScreenBoostersPopupID;

	const string BoostersPopupAnalyticsInGameName = "boosters_ingame_popup";
	const string BoostersPopupAnalyticsPreGameName = "boosters_pregame_popup";
	const string BoostersTipAnalyticsName = "boosters_tip";

	static BoosterPopupType PopupType;
	BoosterPopupType currentPopupType;

	public enum BoosterPopupType
	{
		InGamePopup,
		PreGamePopup,
		Tip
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
	
	void Start()
	{
		currentScreenID = ScreenID;
		// Only the Tip kind loads the tip scene, and on that screen the title text is left
		// untouched below.
		if (currentScreenID == ScreenBoostersTipID)
		{
			isTipScreen = true;
		}

		currentPopupType = PopupType;

		UIManager.PushScreen(currentScreenID);

		// Copying the statics here keeps this instance's booster and action even if ShowPop is
		// called again while it is open.
		onCompleteAction = onComplete;

		currentBooster = BoosterName;
		
		amountToBuy = Singleton<BoostersManager>.Instance.GetBoosterAmountToBuy(currentBooster);
		BoosterAmount.text = "" + amountToBuy;
		
		BoosterInfo.text = Singleton<BoostersManager>.Instance.GetBoosterInfo(currentBooster);
		if (!isTipScreen)
		{
			BoosterTitle.text = Singleton<BoostersManager>.Instance.GetBoosterTitle(currentBooster);
		}

		buyPrice = Singleton<BoostersManager>.Instance.GetBoosterGemsCost(currentBooster);
		GemsAmount.text = "" + buyPrice;
		
		Sprite currentSprite = Resources.Load<Sprite>(Singleton<BoostersManager>.Instance.GetBoosterSpritePath(currentBooster));
		Icon.sprite = currentSprite;
	}
	
	void Update()
	{

	}
	
	void HandleOnBuyClicked(GameObject gameObject)
	{
		MAButton sender = gameObject.GetComponent<MAButton>();
		DoBuy(sender);
	}

	/// <summary>
	/// These are placeholders: Start overwrites both from BoostersManager before any click can
	/// happen.
	/// </summary>
	int buyPrice = 15;
	int amountToBuy = 3;
	/// <summary>
	/// Cleared on the first click and set again only on completion or when gems are short, so
	/// repeated taps during the transfer are ignored.
	/// </summary>
	bool canClick = true;

	void DoBuy(MAButton sender)
	{
		if (canClick)
		{
			canClick = false;
			string analyticsName = BoostersPopupAnalyticsInGameName;
			
			switch (currentPopupType)
			{
				case BoosterPopupType.InGamePopup:
					analyticsName = BoostersPopupAnalyticsInGameName;
					break;
				case BoosterPopupType.PreGamePopup:
					analyticsName = BoostersPopupAnalyticsPreGameName;
					break;
				case BoosterPopupType.Tip:
					analyticsName = BoostersTipAnalyticsName;
					break;
			}

			if (buyPrice <= Singleton<UserData>.Instance.Gems)
			{
				// Only Close is disabled here. Buy is held off by canClick, and back is still
				// handled during the transfer.
				CloseButton.Enabled = false;

				Singleton<GameManager>.Instance.PlayFx(PurchaseSound);

				// The new count is computed before the transfer starts: owning 2 and buying 3
				// stores 5 when the animation completes.
				int currentBoosterCount = Singleton<BoostersManager>.Instance.GetBoosterCount(currentBooster);
				currentBoosterCount += amountToBuy;

				TransferAnim.Transfer(buyPrice, (position, total) => 
				{
					Singleton<UserData>.Instance.IncrementGems(-position);
				}, () => 
				{
					canClick = true;
					//track
					Singleton<AnalyticsManager>.Instance.Track("virtual_purchase", new Dictionary<string, string>{
						{"product",currentBooster.ToLower()},
						{"currency","gems"},
						{"price",buyPrice.ToString()},
						{"amount",amountToBuy.ToString()},
						{"source",analyticsName}
					});
					
					Singleton<UserData>.Instance.IncrementGems(-buyPrice, false);
					
					Singleton<BoostersManager>.Instance.SetBoosterCount(currentBooster, currentBoosterCount);
					
					BoosterPreGameButton[] preGameButtons = GameObject.FindObjectsOfType<BoosterPreGameButton>();
					foreach (BoosterPreGameButton preGameButton in preGameButtons)
					{
						if (preGameButton.BoosterName == currentBooster)
						{
							preGameButton.BoosterCount = currentBoosterCount;
						}
					}
					
					BoosterInGameButton[] inGameButtons = GameObject.FindObjectsOfType<BoosterInGameButton>();
					foreach (BoosterInGameButton inGameButton in inGameButtons)
					{
						if (inGameButton.BoosterName == currentBooster)
						{
							inGameButton.BoosterCount = currentBoosterCount;
							// In-game buttons are also told to activate their booster once their
							// count is set.
							inGameButton.ActivateBooster();
						}
					}

					HandleOnCloseClicked(null);
				});
			}
			else
			{
				// Re-enables the clicked button and opens the gems store, using the same analytics
				// source a purchase would have used.
				sender.Enabled = true;
				canClick = true;
				Singleton<UIManager>.Instance.ShowScreenInAppGems(analyticsName);
			}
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
		// Unpauses on every close, including the one that ends a purchase, and does so before the
		// completion action runs.
		Singleton<GameManager>.Instance.SetGamePaused(false);

		GameObject.Destroy(ScreenHolder);

		if (onCompleteAction != null)
		{
			onCompleteAction();
		}
	}

	static string BoosterName;
	static Action onComplete;
	Action onCompleteAction;

	public static void ShowPop(string boosterName, BoosterPopupType boosterPopupType, Action onComplete = null)
	{
		BoostersPopupController.onComplete = onComplete;
		
		BoosterName = boosterName;

		PopupType = boosterPopupType;

		switch(boosterPopupType)
		{
			case BoosterPopupType.InGamePopup:
				ScreenID = ScreenBoostersPopupID;
				break;
			case BoosterPopupType.PreGamePopup:
				ScreenID = ScreenBoostersPopupID;
				break;
			case BoosterPopupType.Tip:
				ScreenID = ScreenBoostersTipID;
				break;
		}
		
		Application.LoadLevelAdditive(ScreenID);
	}
}
