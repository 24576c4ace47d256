/*
 * Shows a modal offer when a time bomb is about to go off: the player either pays gems to add
 * turns to every bomb of the current kind or gives up. Show stores the bomb kind in a static flag
 * and loads the scene additively, and Start reads that flag, pushes the screen and pauses the
 * game. Buying runs a gem transfer animation whose completion callback adds the turns and destroys
 * the object. Giving up first waits for the banner's exit animation. OnDestroy is where OnClosed
 * is raised and the game is unpaused, so both paths end there.
 */
using UnityEngine;
using System;
using System.Collections;

public class BombAboutToExplodeController : MonoBehaviour
{
	const string ScreenID = "BombAboutToExplode";

	/// <summary>
	/// Show sets this before the scene loads, and both Start and the purchase callback read it.
	/// Because it is static, the value from the latest Show call applies.
	/// </summary>
	public static bool isFallingBomb;

	public MAButton BuyExtra;
	public MAButton GiveUp;

	public event Action OnClosed;

	int buyTurnsCost;
	int buyNumberOfTurns;

	public TransferAnimator PurchaseAnimator;

	public AudioClip PurchaseSound;
	
	public tk2dTextMesh NumberOfBallsTextMesh;
	public tk2dTextMesh ReplayCostTextMesh;
	
	public GameObject BombBannerGraphic, FallingBombBannerGraphic;
	public GameObject BombButtonGraphic, FallingBombButtonGraphic;

	void Start()
	{
		UIManager.PushScreen(ScreenID);
		
		Singleton<GameManager>.Instance.SetGamePaused(true);
		// int.Parse throws if a setting holds text that is not an integer. With no settings
		// present, the defaults give 15 gems for 5 turns.
		buyTurnsCost = int.Parse(SettingsData.GetDefault("timebomb_turns_price_gems", "15"));
		buyNumberOfTurns = int.Parse(SettingsData.GetDefault("timebomb_turns_number", "5"));
		NumberOfBallsTextMesh.text = string.Format("{0}", buyNumberOfTurns);
		ReplayCostTextMesh.text = buyTurnsCost.ToString();

		BombBannerGraphic.SetActive(!isFallingBomb);
		BombButtonGraphic.SetActive(!isFallingBomb);
		FallingBombBannerGraphic.SetActive(isFallingBomb);
		FallingBombButtonGraphic.SetActive(isFallingBomb);
	}

	void OnEnable()
	{
		BuyExtra.OnClicked += OnBuyExtraClicked;
		GiveUp.OnClicked += OnGiveUpClicked;
		AppHelper.OnBackPressed += HandleOnBackPressed;
	}

	void OnDisable()
	{
		BuyExtra.OnClicked -= OnBuyExtraClicked;
		GiveUp.OnClicked -= OnGiveUpClicked;
		AppHelper.OnBackPressed -= HandleOnBackPressed;
	}

	void HandleOnBackPressed()
	{
		OnGiveUpClicked(null);
	}

	void OnGiveUpClicked(GameObject gameObject)
	{
		StartCoroutine(GiveUpInternal());
	}
	
	IEnumerator GiveUpInternal()
	{
		yield return StartCoroutine(CloseInternal());
		// Give up stays live during the exit animation, so a second give-up must not pop again.
		if (UIManager.TopScreen == ScreenID)
		{
			UIManager.PopScreen();
		}
		GameObject.Destroy(this.gameObject);
	}

	void OnDestroy()
	{
		if (OnClosed != null)
		{
			OnClosed();
		}
		Singleton<GameManager>.Instance.SetGamePaused(false);
	}
	
	void OnBuyExtraClicked(GameObject gameObject)
	{
		DoBuyExtra();
	}

	void DoBuyExtra()
	{
		// Equal is enough: with a cost of 15, a balance of exactly 15 buys, while 14 opens the
		// gems store instead.
		if (buyTurnsCost <= Singleton<UserData>.Instance.Gems)
		{
			// Both buttons stay disabled, and back goes unheard, for the whole transfer animation,
			// which blocks a second purchase or a give-up mid-transfer.
			BuyExtra.Enabled = false;
			GiveUp.Enabled = false;
			AppHelper.OnBackPressed -= HandleOnBackPressed;
			
			Singleton<GameManager>.Instance.PlayFx(PurchaseSound);
			
			PurchaseAnimator.Transfer(buyTurnsCost, (progress, total) => 
			{ 				
				Singleton<UserData>.Instance.IncrementGems(-progress);
			}
			, () =>
			{
				if (isFallingBomb)
				{
					FallingTimeBomb[] bombs = GameObject.FindObjectsOfType<FallingTimeBomb>();
					foreach (FallingTimeBomb bomb in bombs)
					{
						// Turns are added to what each bomb has left, so a bomb on 1 turn with 5
						// bought ends on 6.
						bomb.Turns += buyNumberOfTurns;
						bomb.UpdateTurns();
					}
				}
				else
				{
					TimeBomb[] bombs = GameObject.FindObjectsOfType<TimeBomb>();
					foreach (TimeBomb bomb in bombs)
					{
						bomb.TurnsLeft += buyNumberOfTurns;
						bomb.UpdateTurns();
					}
				}			
				// Destroy takes effect at the end of the frame, so the tracking and gem calls
				// below still run. OnDestroy then fires OnClosed and unpauses.
				GameObject.Destroy(this.gameObject);
				
				Singleton<GameManager>.Instance.IncrementGameEndValue("more_bomb_moves", 1);

				Singleton<AnalyticsManager>.Instance.Track("virtual_purchase", new System.Collections.Generic.Dictionary<string, string>{
						{"product","more_timebomb_turns"},
						{"currency","gems"},
						{"price",buyTurnsCost.ToString()},
						{"amount",buyNumberOfTurns.ToString()},
						{"source","bomb_about_to_explode"},
						{"level",Singleton<GameManager>.Instance.CurrentLevel.ToString()}
					});	

				Singleton<UserData>.Instance.IncrementGems(-buyTurnsCost, false);
			});

			// This runs as soon as Transfer returns, while the object itself is destroyed only
			// from the completion callback.
			UIManager.PopScreen();
		}
		else
		{
			Singleton<UIManager>.Instance.ShowScreenInAppGems("bomb_about_to_explode");
		}
	}

	IEnumerator CloseInternal()
	{
		Animator bannerAnimator = GetComponentInChildren<Animator>();
		bannerAnimator.SetTrigger("Exit");
		// One frame is skipped so the Exit trigger is processed, and the state read below is the
		// exit state rather than the state playing before.
		yield return null;
		while (bannerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
		{
			yield return null;
		}
	}

	public static IEnumerator Show(bool fallingBomb)
	{
		isFallingBomb = fallingBomb;
		yield return Application.LoadLevelAdditiveAsync(ScreenID);
	}
}
