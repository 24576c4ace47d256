// Stand-in for the Android Native plug-in's message popup: a click dispatches "complete", closes it and answers true.
using System;
using UnityEngine;

public class AndroidPopUp : MonoBehaviour
{
	Action<bool> onClose;

	public string text { get; private set; }

	public void Show(string message, Action<bool> onClose)
	{
		text = message;
		this.onClose = onClose;
		Driver.Log("PopUp " + message);
	}

	void OnMouseUpAsButton()
	{
		GetComponent<EventDispatcher>().dispatch("complete");
		Destroy(gameObject);
		if (onClose != null)
			onClose(true);
	}
}
