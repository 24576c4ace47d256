using UnityEngine;

/// <summary>
/// One leaderboard row, filled by HighScoreView. The heart sends the friend a life or asks one of
/// them, per heartBehaviour, and hides once the request went through.
/// </summary>
public class HighScoreFriend : MonoBehaviour
{
	public tk2dTextMesh NameText;
	public tk2dTextMesh ScoreText;
	public tk2dTextMesh RankText;
	public SpriteRenderer ImageRenderer;
	public MAButton SendLifeButton;

	public Transform topPosition;
	public Transform bottomPosition;
	public HeartButtonBehaviour heartBehaviour;

	private string facebookId;

	public string FriendName
	{
		set { NameText.text = value; }
	}

	public string FriendScore
	{
		set { ScoreText.text = value; }
	}

	public string FriendRank
	{
		set { RankText.text = value; }
	}

	public string FacebookId
	{
		set { facebookId = value; }
	}

	public Sprite FriendImage
	{
		set { ImageRenderer.sprite = value; }
	}

	// HighScoreView allows a row without a heart.
	void OnEnable()
	{
		if (SendLifeButton)
			SendLifeButton.OnClicked += HandleOnSendLifeClicked;
	}

	void OnDisable()
	{
		if (SendLifeButton)
			SendLifeButton.OnClicked -= HandleOnSendLifeClicked;
	}

	void HandleOnSendLifeClicked(GameObject gameObject)
	{
		FacebookUser friend = FriendsDataHelper.Instance.GetFriend(facebookId);
		string[] toIDs = new string[] { facebookId };

		if (heartBehaviour == HeartButtonBehaviour.Send)
		{
			SocialRequestsManager.Instance.SendSendRequest("leaderboard", RequestObject.Live, SocialManager.OutboxGiveLifeText, toIDs, isSuccess =>
			{
				if (isSuccess)
				{
					friend.SentLife();
					SendLifeButton.gameObject.SetActive(false);
				}
			});
		}
		else
		{
			// InboxPopup loads the ask text in its Start; until one has started the setting is read here.
			string message = InboxPopup.AskLifeText ?? SettingsData.GetDefault("outbox_ask_life_text", "I ran out of lives and I need your help!");
			SocialRequestsManager.Instance.SendAskForRequest("leaderboard", RequestObject.Live, message, toIDs, isSuccess =>
			{
				if (isSuccess)
				{
					friend.RequestedLife();
					SendLifeButton.gameObject.SetActive(false);
				}
			});
		}
	}
}
