using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The back key and the network state. The game's start object creates the one AppHelper.
/// </summary>
public class AppHelper : MonoBehaviour
{
	static List<Action> backListeners = new List<Action>();

	/// <summary>
	/// Back reaches only the listener that subscribed last, i.e. the popup opened last.
	/// </summary>
	public static event Action OnBackPressed
	{
		add { backListeners.Add(value); }
		remove { backListeners.Remove(value); }
	}

	static List<Action> waitingForNetwork = new List<Action>();

	public static bool IsNetworkReachable
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	/// <summary>
	/// Runs the action now when the network is up. Otherwise tells the player and runs it once the
	/// network is back. Every caller leaves message null, so it is not used.
	/// </summary>
	public static void ExecuteWhenNetworkReachable(Action action, string message = null)
	{
		if (IsNetworkReachable)
		{
			action();
			return;
		}

		NativeNotification.ShowNetworkNotReachable();
		waitingForNetwork.Add(action);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && backListeners.Count > 0)
		{
			backListeners[backListeners.Count - 1]();
		}

		if (waitingForNetwork.Count > 0 && IsNetworkReachable)
		{
			Action[] actions = waitingForNetwork.ToArray();
			waitingForNetwork.Clear();
			foreach (Action action in actions)
			{
				action();
			}
		}
	}
}
