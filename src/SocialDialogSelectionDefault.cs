/// <summary>
/// Which rows of a friends list start ticked (setting "social_default_selection_mode").
/// </summary>
public enum SocialDialogSelectionDefault
{
	None,
	PlayerFriends,
	All
}
