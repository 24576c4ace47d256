// Stand-in for the in-app billing plug-in's bundle product: a store.json product with its rewards.
using Newtonsoft.Json;

public class QuavilixInGameProduct : QuavilixProduct
{
	public enum RewardType
	{
		BigBallBooster,
		GhostBooster,
		ThreeBallsBooster,
		LaserBooster,
		Gems,
	}

	public class Reward
	{
		public RewardType type;
		[JsonProperty("amount")]
		public int amonut;
	}

	[JsonProperty("rewards")]
	public Reward[] Rewards = new Reward[0];
}
