using UnityEngine;
using System;

/// <summary>
/// A clickable object: a click raises OnClicked with the button's GameObject while Enabled.
/// </summary>
public class MAButton : MonoBehaviour
{
	public event Action<GameObject> OnClicked;

	bool buttonEnabled = true;

	public bool Enabled
	{
		set { buttonEnabled = value; }
	}

	void OnMouseUpAsButton()
	{
		if (buttonEnabled && OnClicked != null)
		{
			OnClicked(gameObject);
		}
	}
}
