/*
 * Shows one confirm-or-cancel dialog at a time from a prefab, filled from static fields set by
 * Show or ShowOneButton. A request made while a dialog is already the top screen is stored as a
 * closure in a static queue. Each dialog's OnDestroy replays one queued request. Confirm reports
 * true to the stored callback, while close, the second close button and back all report false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CanvasNativeNotificationController : MonoBehaviour 
{
	const string ScreenID = "CanvasNativeNotification";

	public GameObject ScreenHolder;
	public MAButton CloseButton;
	public MAButton CloseButton2;
	public MAButton ConfirmButton;
	public GameObject ConfirmGroup, NoConfirmGroup;

	public tk2dTextMesh TitleText, MessageText, YesText, NoText, YesText2;

	static string NotificationTitle;
	static string NotificationMessage;
	static string NotificationYes;
	static string NotificationNo;
	static NativeNotification.DialogResult _completeClbk;

	static bool OneButton = false;

	static Queue<Action> pendingNotifications = new Queue<Action> ();

	void Awake()
	{
		// The screen is pushed in Awake, which runs during Instantiate, so a second Show in the
		// same frame already sees this dialog on top and queues.
		UIManager.PushScreen(ScreenID);
	}
	
	void OnEnable()
	{
		AppHelper.OnBackPressed += HandleOnBackPressed;
		CloseButton.OnClicked += HandleOnCloseClicked;
		CloseButton2.OnClicked += HandleOnCloseClicked;
		ConfirmButton.OnClicked += HandleOnConfirmClicked;
	}
	
	void OnDisable()
	{
		AppHelper.OnBackPressed -= HandleOnBackPressed;
		CloseButton.OnClicked -= HandleOnCloseClicked;
		CloseButton2.OnClicked -= HandleOnCloseClicked;
		ConfirmButton.OnClicked -= HandleOnConfirmClicked;
	}
	
	void Start()
	{
		if (!OneButton)
		{
			ConfirmGroup.SetActive (true);
			NoConfirmGroup.SetActive (false);
		}
		else
		{
			ConfirmGroup.SetActive (false);
			NoConfirmGroup.SetActive (true);
		}

		// Concatenating with string.Empty turns a null value into empty text.
		TitleText.text = string.Empty + NotificationTitle;
		MessageText.text = string.Empty + NotificationMessage;
		YesText.text = string.Empty + NotificationYes;
		NoText.text = string.Empty + NotificationNo;
		YesText2.text = string.Empty + NotificationYes;
	}

	void HandleOnConfirmClicked(GameObject gameObject)
	{
		// The callback is read before Close clears it and runs only after the dialog is popped. A
		// callback that calls Show therefore gets a new dialog instead of being queued.
		NativeNotification.DialogResult handler = _completeClbk;
		
		Close();

		if (handler != null)
		{
			handler(true);
		}
	}

	void HandleOnBackPressed ()
	{
		HandleOnCloseClicked(null);
	}
	
	void HandleOnCloseClicked(GameObject gameObject)
	{
		NativeNotification.DialogResult handler = _completeClbk;
		
		Close ();

		if (handler != null)
		{
			handler (false);
		}
	}

	void Close()
	{
		_completeClbk = null;
		UIManager.PopScreen();
		ScreenHolder.SetActive(false);
		
		GameObject.Destroy(ScreenHolder);
	}

	void OnDestroy()
	{
		// Only one request is replayed per dialog. If another dialog is on top again by then, the
		// replayed call queues itself once more.
		if (pendingNotifications.Count > 0) 
		{
			Action next = pendingNotifications.Dequeue();
			next();
		}
	}

	public static void Show(string title, string message, string yes = "OK", string no = "Cancel", NativeNotification.DialogResult completeClbk = null)
	{
		if (UIManager.TopScreen == ScreenID)
		{
			pendingNotifications.Enqueue (() => 
			{
				Show(title, message, yes, no, completeClbk);
			});
		}
		else
		{
			_completeClbk = completeClbk;
			NotificationTitle = title;
			NotificationMessage = message;
			NotificationYes = yes;
			NotificationNo = no;
			OneButton = false;
			GameObject.Instantiate(Resources.Load("Dialogs/CanvasNativeNotification"));
		}
	}

	public static void ShowOneButton(string title, string message, string yes = "OK", NativeNotification.DialogResult completeClbk = null)
	{
		if (UIManager.TopScreen == ScreenID)
		{
			pendingNotifications.Enqueue (() => 
			{
				ShowOneButton(title, message, yes, completeClbk);
			});
		}
		else
		{
			_completeClbk = completeClbk;
			NotificationTitle = title;
			NotificationMessage = message;
			NotificationYes = yes;
			OneButton = true;
			GameObject.Instantiate(Resources.Load("Dialogs/CanvasNativeNotification"));
		}
	}
}
