using UnityEngine;

/// <summary>
/// The map's social bar; its Google Play Services button opens the Play Games dialog.
/// </summary>
public class SocialBarController : MonoBehaviour
{
	public MAButton GooglePlayServices;

	void OnEnable()
	{
		GooglePlayServices.OnClicked += HandleGooglePlayServicesClicked;
	}

	void OnDisable()
	{
		GooglePlayServices.OnClicked -= HandleGooglePlayServicesClicked;
	}

	void HandleGooglePlayServicesClicked(GameObject gameObject)
	{
		GooglePlayDialogController.Show();
	}
}
