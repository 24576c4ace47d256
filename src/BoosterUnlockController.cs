/*
 * Shows a one-off booster card with the booster's info text, its icon, and either an unlock title
 * or an info title. ShowPopUp fills static fields and loads the scene additively, and Start copies
 * them into the screen. Continue or back pops the screen and destroys the holder, and only then
 * runs the stored callback.
 */
using UnityEngine;
using System;

public class BoosterUnlockController : MonoBehaviour
{
	public const string ScreenID = "BoosterUnlock";

	public SpriteRenderer Icon;
	public tk2dTextMesh UnlockMessage;

	public GameObject ScreenHolder;

	public MAButton ContinueButton;

	public GameObject UnlockTitle, InfoTitle;

	static bool showTitle;


	static string message;
	static Sprite iconSprite;
	static Action callback;

	void Start()
	{
		UIManager.PushScreen(ScreenID);

		// The titles are toggled only when UnlockTitle is assigned; without it, neither title
		// changes.
		if (showTitle)
		{
			if (UnlockTitle)
			{
				UnlockTitle.SetActive(true);
				InfoTitle.SetActive(false);
			}
		}
		else
		{
			if (UnlockTitle)
			{
				UnlockTitle.SetActive(false);
				InfoTitle.SetActive(true);
			}
		}

		UnlockMessage.text = message;
		UnlockMessage.Commit();
		Icon.sprite = iconSprite;
	}

	void OnEnable()
	{
		AppHelper.OnBackPressed += HandleOnBackPressed;
		ContinueButton.OnClicked += HandleOnContinueClicked;
	}

	void OnDisable()
	{
		ContinueButton.OnClicked -= HandleOnContinueClicked;
		AppHelper.OnBackPressed -= HandleOnBackPressed;
	}

	void HandleOnBackPressed ()
	{
		HandleOnContinueClicked(null);
	}

	void HandleOnContinueClicked(GameObject gameObject)
	{
		UIManager.PopScreen();
		ScreenHolder.SetActive(false);
		
		GameObject.Destroy(ScreenHolder);

		if (callback != null)
		{
			callback();
		}
	}

	public static void ShowPopUp(string boosterName, bool showUnlockTitle, Action  callback)
	{
		// All four statics are overwritten on every call, so the latest call decides what Start
		// shows.
		message = Singleton<BoostersManager>.Instance.GetBoosterInfo(boosterName);
		iconSprite = Resources.Load<Sprite>(Singleton<BoostersManager>.Instance.GetBoosterSpritePath(boosterName));
		BoosterUnlockController.callback = callback;
		BoosterUnlockController.showTitle = showUnlockTitle;

		Application.LoadLevelAdditive(ScreenID);
	}
}
