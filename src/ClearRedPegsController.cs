/*
 * Runs the clear-red-pegs tutorial overlay for early levels, driven by its Animator. The animation
 * starts when a level starts. When ClickToDispose is set, TryPause stops it, and a tap or the
 * canvas button resumes it. OnComplete raises Completed and destroys the overlay.
 */
using UnityEngine;
using System;

public class ClearRedPegsController : MonoBehaviour
{
	public static bool IsShowing = false;
	
	public event Action Completed;
	public bool ClickToDispose;
	public AudioClip EnterSound;
	public AudioClip ExitSound;
	public GameObject RedSquarePeg;
	public GameObject MobileGraphics;
	public GameObject CanvasGraphics;
	public MAButton CanvasGotItBtn;

	private const int ShowSquarePegLevel = 4;

	private bool acceptingInput = false;
	
	void Awake()
	{
		MobileGraphics.SetActive (true);
		RedSquarePeg.SetActive (Singleton<GameManager>.Instance.CurrentLevel >= ShowSquarePegLevel);
		
		// With the default limit of 15, level 16 or level 0 removes the overlay. The square peg
		// above shows from level 4.
		if (Singleton<GameManager>.Instance.CurrentLevel > SettingsData.GetDefaultInt("clear_red_pegs_tutorial_max_level", 15) || Singleton<GameManager>.Instance.CurrentLevel == 0)
		{
			GameObject.Destroy(this.gameObject);
		}
	}
	
	void OnEnable()
	{
		GameManager.OnLevelStarted += HandleOnLevelStarted;
		CanvasGotItBtn.OnClicked += GotItClicked;
		
		// This is also set when Awake destroyed the object, because destruction waits until the
		// end of the frame; OnDisable clears it.
		IsShowing = true;
	}

	void GotItClicked (GameObject gameObject)
	{
		if (acceptingInput) 
		{
			if (Singleton<GameManager>.Instance.CurrentLevel == 1)
			{
				Singleton<AnalyticsManager>.Instance.Track("canvas_tut_got_it");
			}

			GetComponent<Animator> ().enabled = true;
		}
	}
	
	void HandleOnLevelStarted()
	{
		GetComponent<Animator>().enabled = true;
		
		Singleton<GameManager>.Instance.PlayFx(EnterSound);
	}
	
	public void OnMouseDown()
	{
		if (acceptingInput)
		{
			GetComponent<Animator>().enabled = true;
		}
	}
	
	public void TryPause()
	{
		if (ClickToDispose)
		{
			GetComponent<Animator>().enabled = false;
			acceptingInput = true;
		}
	}
	
	public void StartExit()
	{
		Singleton<GameManager>.Instance.PlayFx(ExitSound);
	}
	
	void OnDisable()
	{
		IsShowing = false;
		GameManager.OnLevelStarted -= HandleOnLevelStarted;
		CanvasGotItBtn.OnClicked -= GotItClicked;

	}
	
	public void OnComplete()
	{
		if (Completed != null)
		{
			Completed();
		}
		GameObject.Destroy(this.gameObject);
	}
}
