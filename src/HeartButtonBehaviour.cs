/// <summary>
/// What the heart on a leaderboard row does (setting "leaderboard_heart_behaviour", any case).
/// </summary>
public enum HeartButtonBehaviour
{
	Send,
	Ask
}
