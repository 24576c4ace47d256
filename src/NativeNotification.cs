/// <summary>
/// The game's dialogs, all shown by CanvasNativeNotificationController.
/// </summary>
public static class NativeNotification
{
	/// <summary>
	/// True for the confirm button, false for close or back.
	/// </summary>
	public delegate void DialogResult(bool result);

	public static void Show(string title, string message)
	{
		CanvasNativeNotificationController.ShowOneButton(title, message);
	}

	/// <summary>
	/// The callback gets true when the button labelled koText is picked: that label goes on the
	/// confirm button, okText on the close button (which back also reports).
	/// </summary>
	public static void ShowWithResult(string title, string message, string okText, string koText, DialogResult callback)
	{
		CanvasNativeNotificationController.Show(title, message, koText, okText, callback);
	}

	public static void ShowNetworkNotReachable()
	{
		Show("No connection", "Please check your internet connection and try again.");
	}
}
