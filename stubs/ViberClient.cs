// Stand-in for the Viber sign-in SDK's client helpers: status codes (0 = ok) and the app id.
public enum ViberStatus
{
	Ok = 0,
}

public static class ViberClient
{
	public static bool IsPositiveResponse(ViberStatus status)
	{
		return status == ViberStatus.Ok;
	}
}

public static class ViberConstants
{
	public const string AppId = "1047282";
}
