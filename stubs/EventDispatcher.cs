// Stand-in for the Android Native plug-in's event dispatcher and its event type.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDispatcher : MonoBehaviour
{
	Dictionary<string, List<Action<CEvent>>> listeners = new Dictionary<string, List<Action<CEvent>>>();

	public void addEventListener(string eventName, Action<CEvent> listener)
	{
		if (!listeners.ContainsKey(eventName))
			listeners[eventName] = new List<Action<CEvent>>();
		listeners[eventName].Add(listener);
	}

	public void dispatch(string eventName)
	{
		if (listeners.ContainsKey(eventName))
			foreach (Action<CEvent> listener in listeners[eventName].ToArray())
				listener(new CEvent());
	}
}

public class CEvent
{
}
