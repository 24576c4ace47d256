/// <summary>
/// Lowercase on purpose: the names go into setting keys, the request link ("t=send") and the
/// server's request type.
/// </summary>
public enum SocialActionType
{
	askfor,
	send
}
