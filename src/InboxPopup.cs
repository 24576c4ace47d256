/*
 * Shows friends or pending social requests as rows the player can select, and sends the matching
 * social requests when the player confirms. Start loads the display texts from settings and sets
 * the title for the configured window type. RefreshContent then destroys the old rows and rebuilds
 * them, from FriendsDataHelper for the outgoing types or from SocialRequestsManager for the Inbox.
 * OnDone checks the network and the selection, shows the loading indicator, turns off auto-refresh
 * and hands off to a send method for the type. Those sends end in RefreshContent, whose finally
 * block hides the indicator and turns auto-refresh back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class InboxPopup : MonoBehaviour
{
	/// <summary>
	/// Caps the rows built per refresh. For types that fill with invitable friends, player friends
	/// come first and invites only take the slots left over.
	/// </summary>
	private const int MAX_LIST_ROWS = 50;
		
	public InboxOutboxItem ItemPrefabLife;
	public InboxOutboxItem ItemPrefabInvite;
	public InboxOutboxItem ItemPrefabWorldUnlock;
	public InboxOutboxItem ItemPrefabBalls;
	public MAButton CloseWindow;
	public MAButton SelectAllButton, DoneButton;
	public GameObject SelectAllButtonCheckV;
	public tk2dUIScrollableArea ScrollableArea;
	public Transform ListTransform;
	public tk2dTextMesh TitleText, ButtonText;
	/// <summary>
	/// Vertical spacing between rows in ListTransform's local units. Row n sits at y = -n *
	/// ItemHeight, and the scroll length is rows * ItemHeight.
	/// </summary>
	public float ItemHeight = 1f;
	public MessageWindowType Type;
	
	/// <summary>
	/// Rows currently shown, in display order. Every RefreshContent destroys their GameObjects and
	/// rebuilds the list, and layout, selection and all send methods read it.
	/// </summary>
	private List<InboxOutboxItem> MessagesList;
	
	/// <summary>
	/// False from the moment OnDone starts a send until the next RefreshContent finishes, so
	/// request updates that arrive mid-send don't rebuild the rows the send is reading.
	/// </summary>
	private bool autoRefreshContents = true;
	
	public enum MessageWindowType
	{
		Inbox,
		SendLives,
		RequestLives,
		InviteFriends,
		RequestWorldUnlock,
		RequestBalls
	}
		
	/// <summary>
	/// Passed as the source argument of every request this popup sends. It is static, so whichever
	/// caller set it last applies to all instances.
	/// </summary>
	public static string CurrentScreenSource;
	
	/// <summary>
	/// Format strings kept in static fields, shared by all instances and reloaded by each Start.
	/// {linebreak} in the settings value becomes a newline, and {0}, where used, is filled with the
	/// friend's first name.
	/// </summary>
	private static string inboxGotLifeText;
	private static string inboxSendBackLifeText;
	private static string inboxGotBallsText;
	
	private static string outboxAskLifeText;
	
	private static string outboxAskWorldUnlockText;
	
	private static string requestBallsText;
	private static string outboxAskBallsText;
	
	private static string inviteFriendText;
	private static string inviteFriendMessageText;
	private static string inboxAskWorldUnlockText;

	/// <summary>
	/// FinishDoInbox calls RefreshContent only when this is zero.
	/// </summary>
	private int inboxWaitForActions;
	
	/// <summary>
	/// Returns null until some instance has run Start, because the field is only assigned there.
	/// </summary>
	public static string AskLifeText
	{
		get
		{
			return outboxAskLifeText;
		}
	}
	
	private SocialDialogSelectionDefault defaultSelection;
	
	// Use this for initialization
	void Start () 
	{
		// Enum.Parse throws if the setting names no SocialDialogSelectionDefault member. The value
		// is read once here, and AddMessagesFromList uses it for every row's starting selection.
		defaultSelection = (SocialDialogSelectionDefault)Enum.Parse(typeof(SocialDialogSelectionDefault), SettingsData.GetDefault("social_default_selection_mode", "All"));
		
		canAccept = true;
		
		MessagesList = new List<InboxOutboxItem>();
		
		inboxGotLifeText = SettingsData.GetDefault("inbox_got_life_text", "You got a Gift!{linebreak}{0} gave you a life!").Replace("{linebreak}", "\n");
		inboxSendBackLifeText = SettingsData.GetDefault("inbox_send_back_life_text", "Send a Gift to {0}!").Replace("{linebreak}", "\n");
		SocialManager.RefreshInboxOutboxTexts();

		outboxAskLifeText = SettingsData.GetDefault("outbox_ask_life_text", "I ran out of lives and I need your help!").Replace("{linebreak}", "\n");
		
		inviteFriendText = SettingsData.GetDefault("invite_friend_text", "Invite {0} to play!").Replace("{linebreak}", "\n");
		inviteFriendMessageText = SettingsData.GetDefault("invite_friend_message_text", "Come play with me!").Replace("{linebreak}", "\n");

		inboxAskWorldUnlockText = SettingsData.GetDefault("inbox_ask_world_unlock_text", "Please help!{linebreak}{0} asked your help to unlock {1}!").Replace("{linebreak}", "\n");
		outboxAskWorldUnlockText = SettingsData.GetDefault("outbox_ask_world_unlock_text", "Ask {0} to help unlock{linebreak}{1}").Replace("{linebreak}", "\n");
		
		requestBallsText = SettingsData.GetDefault("request_balls_text", "Ask {0}{linebreak}for free ball").Replace("{linebreak}", "\n");
		outboxAskBallsText = SettingsData.GetDefault("outbox_ask_ball_text", "Please send me a ball");
		inboxGotBallsText = SettingsData.GetDefault("got_balls_text", "sent you a free ball!{linebreak}Accept ?").Replace("{linebreak}", "\n");
		
		// Each type sets its title and button label; a Type outside these cases keeps the texts
		// from the prefab.
		switch (Type)
		{
			case MessageWindowType.RequestLives:
				TitleText.text = "Ask friends for Lives";
				ButtonText.text = "Send";
				TitleText.Commit();
				break;
				
			case MessageWindowType.SendLives:
				TitleText.text = "Send Lives to friends";
				ButtonText.text = "Send";
				TitleText.Commit();
				break;
				
			case MessageWindowType.Inbox:
				TitleText.text = "Your Messages";
				ButtonText.text = "Accept";
				TitleText.Commit();
				break;
				
			case MessageWindowType.InviteFriends:
				TitleText.text = "Invite your friends";
				ButtonText.text = "Send";
				TitleText.Commit();
				break;
			
			case MessageWindowType.RequestWorldUnlock:
				TitleText.text = "Ask friends for help";
				ButtonText.text = "Send";
				TitleText.Commit();
				break;
				
			case MessageWindowType.RequestBalls:
				TitleText.text = "GET FREE BALLS!";
				ButtonText.text = "Send";
				TitleText.Commit();
				break;
			}

		// The first build happens here; later rebuilds come from request updates and from the end
		// of each send.
		RefreshContent();
	}

	/// <summary>
	/// Handler for SocialRequestsManager.OnRequestsUpdate, wired in OnEnable.
	/// </summary>
	private void HandleRequestsUpdate()
	{
		if (autoRefreshContents)
		{
			RefreshContent();
		}
	}
	
	void RefreshContent()
	{
		// The finally block runs on every exit, including the early return and exceptions, so the
		// loading indicator shown by OnDone is hidden and auto-refresh restored.
		try
		{
			if (ListTransform == null)
			{
				return;
			}
			
			// Old rows are destroyed before the list is cleared; otherwise they would stay in the
			// scene under ListTransform.
			foreach (var item in MessagesList)
			{
				if (item != null && item.gameObject != null)
				{			
					Destroy(item.gameObject);
				}
			}
			MessagesList.Clear();
			
			if (Type == MessageWindowType.SendLives || Type == MessageWindowType.RequestLives)
			{
				// Player friends are added first. For example, 30 eligible friends give toAdd 30,
				// which leaves 20 slots for invitable friends below.
				List<FacebookUser> friends = FriendsDataHelper.Instance.GetPlayerFriends(user => Type == MessageWindowType.SendLives && user.CanSendLife || Type == MessageWindowType.RequestLives && user.CanRequestLife);
				int toAdd = Math.Min(friends.Count, MAX_LIST_ROWS);
				AddMessagesFromList(friends, toAdd);
				
				// The fill uses the real row count, which AddMessagesFromList can leave below
				// toAdd.
				if (MessagesList.Count < MAX_LIST_ROWS)
				{
					// AddMessagesFromList still checks these non-player friends against
					// CanSendLife or CanRequestLife, so only those that pass appear.
					List<FacebookUser> invites = FriendsDataHelper.Instance.GetNonPlayerFriends(user => user.CanInvite);
					toAdd = MAX_LIST_ROWS - MessagesList.Count;
					AddMessagesFromList(invites, toAdd);
				}
				CalculateContentLength();
				
			}
			else if (Type == MessageWindowType.InviteFriends)
			{
				// The invite window shows only non-player friends, up to 50, picked at random.
				List<FacebookUser> friends = FriendsDataHelper.Instance.GetNonPlayerFriends(user => user.CanInvite);
				AddMessagesFromList(friends, MAX_LIST_ROWS);
				CalculateContentLength();
				
			}
			else if (Type == MessageWindowType.RequestWorldUnlock)
			{
				List<FacebookUser> friends = FriendsDataHelper.Instance.GetPlayerFriends(user => user.CanRequestWorldUnlock);
				int toAdd = Math.Min(friends.Count, MAX_LIST_ROWS);
				AddMessagesFromList(friends, toAdd);
				
				
				if (MessagesList.Count < MAX_LIST_ROWS)
				{
					List<FacebookUser> invites = FriendsDataHelper.Instance.GetNonPlayerFriends(user => user.CanInvite);
					toAdd = MAX_LIST_ROWS - MessagesList.Count;
					AddMessagesFromList(invites, toAdd);
				}
				CalculateContentLength();
			}
			else if (Type == MessageWindowType.RequestBalls)
			{
				List<FacebookUser> friends = FriendsDataHelper.Instance.GetPlayerFriends(user => user.CanRequestBalls);
				int toAdd = Math.Min(friends.Count, MAX_LIST_ROWS);
				AddMessagesFromList(friends, toAdd);
				CalculateContentLength();
			}
			else
			{
				// Inbox rows start selected and carry their SocialRequest so DoInbox can accept
				// it.
				List<SocialRequest> requests = SocialRequestsManager.Instance.Requests;
				foreach (SocialRequest request in requests)
				{
					if (!request.ShowInInbox)
					{
						continue;
					}
					
					// Messages address the sender by the first space-separated word of the name.
					string senderName = request.Sender.Name.Split(' ')[0];
						
					InboxOutboxItem newMessage = null;
					if (request.SentObject == RequestObject.Live)
					{
						newMessage = Instantiate(ItemPrefabLife) as InboxOutboxItem;
						newMessage.Type = InboxOutboxItem.ItemType.Life;
					}
					else if (request.SentObject == RequestObject.Ball)
					{
						newMessage = Instantiate(ItemPrefabBalls) as InboxOutboxItem;
						newMessage.Type = InboxOutboxItem.ItemType.Balls;
					}
					else if (request.SentObject == RequestObject.WorldUnlock)
					{
						newMessage = Instantiate(ItemPrefabWorldUnlock) as InboxOutboxItem;
						newMessage.Type = InboxOutboxItem.ItemType.WorldUnlock;
					}
					newMessage.FriendId = request.Sender.FacebookId;
					newMessage.FriendName = request.Sender.Name;
					// The label replaces the raw sender name with a formatted message. An action
					// type other than "send" or "askfor" keeps the full name, and a WorldUnlock
					// "askfor" passes request.Data as {1}.
					switch (request.ActionType)
					{
						case "send":
							if (request.SentObject == RequestObject.Ball)
							{
								newMessage.FriendName = string.Format(inboxGotBallsText, senderName);
							}
							else
							{
								newMessage.FriendName = string.Format(inboxGotLifeText, senderName);
							}
							break;
						case "askfor":
							if (request.SentObject == RequestObject.Live)
							{
								newMessage.FriendName = string.Format(inboxSendBackLifeText, senderName);
							}
							else if (request.SentObject == RequestObject.WorldUnlock)
							{
								newMessage.FriendName = string.Format(inboxAskWorldUnlockText, senderName, request.Data);
							}
							else if (request.SentObject == RequestObject.Ball)
							{
								newMessage.FriendName = string.Format(inboxGotBallsText, senderName);
							}
							break;
					}
			
					newMessage.WindowGameObject = gameObject;
					newMessage.transform.parent = ListTransform;
					// The picture arrives through UpdateFriendImageHandler with this row as the
					// data argument, possibly after a later rebuild.
					request.Sender.GetProfilePictureTexture(UpdateFriendImageHandler, newMessage, 65, 60);
					// y = -(rows already added) * ItemHeight, so with ItemHeight 1 the fourth row
					// sits at y = -3.
					newMessage.transform.localPosition = new Vector3(0, -1 * MessagesList.Count * ItemHeight, 0);
					newMessage.transform.localScale = Vector3.one;
					newMessage.Selected = true;
					newMessage.Request = request;
					MessagesList.Add(newMessage);
				}
				CalculateContentLength();
				
			}

			// Syncs the select-all check mark with the rows' starting selection.
			CheckIfAllChecked();
			
		}
		finally
		{
			UIUtils.HideLoading();
			autoRefreshContents = true;
		}
	}

	/// <summary>
	/// Picks up to limit users from people at random without repeats, removing each pick from the
	/// caller's list. Every pick counts toward limit even when the type check below rejects the
	/// user, so fewer than limit rows can be added. The Inbox type never adds any.
	/// </summary>
	private void AddMessagesFromList(List<FacebookUser> people, int limit)
	{
		if (people == null || people.Count == 0 || limit < 1)
		{
			return;
		}

		// For example, 8 people with limit 50 give 8 picks.
		limit = Math.Min(people.Count, limit);
		FacebookUser user = null;
		for (int i = 0; i < limit && people.Count > 0; i++)
		{
			int index = UnityEngine.Random.Range(0, people.Count);
			user = people[index];
			people.RemoveAt(index);
			
			// Life windows re-check the matching flag; invite, world-unlock and ball windows
			// accept every picked user.
			if (Type == MessageWindowType.RequestLives && user.CanRequestLife
				 || Type == MessageWindowType.SendLives && user.CanSendLife
				 || Type == MessageWindowType.InviteFriends
				 || Type == MessageWindowType.RequestWorldUnlock
				 || Type == MessageWindowType.RequestBalls)
			{
				InboxOutboxItem newMessage = null;
				if (Type == MessageWindowType.InviteFriends)
				{
					newMessage = Instantiate(ItemPrefabInvite) as InboxOutboxItem;
				}
				else if (Type == MessageWindowType.RequestWorldUnlock)
				{
					newMessage = Instantiate(ItemPrefabWorldUnlock) as InboxOutboxItem;
				}
				else if (Type == MessageWindowType.RequestBalls)
				{
					newMessage = Instantiate(ItemPrefabBalls) as InboxOutboxItem;
				}
				else
				{
					newMessage = Instantiate(ItemPrefabLife) as InboxOutboxItem;
				}
				newMessage.FriendId = user.FacebookId;
				
				if (Type == MessageWindowType.InviteFriends)
				{
					// Invite, world-unlock and ball rows use the first word of the name, while
					// life rows keep the full name.
					string name = user.Name.Split(' ')[0];
					newMessage.FriendName = string.Format(inviteFriendText, name);
				}
				else if (Type == MessageWindowType.RequestWorldUnlock)
				{
					string name = user.Name.Split(' ')[0];
					// {1} is the public name of the current locked world, taken from GameManager.
					newMessage.FriendName = string.Format(outboxAskWorldUnlockText, name, GameManager.Instance.GetCurrentLockedWorldPublicName());
				}
				else if (Type == MessageWindowType.RequestBalls)
				{
					string name = user.Name.Split(' ')[0];
					newMessage.FriendName = string.Format(requestBallsText, name);
				}
				else
				{
					newMessage.FriendName = user.Name;
				}
			
				newMessage.WindowGameObject = gameObject;
				newMessage.transform.parent = ListTransform;
				user.GetProfilePictureTexture(UpdateFriendImageHandler, newMessage, 65, 60);

				newMessage.transform.localPosition = new Vector3(0, -1 * MessagesList.Count * ItemHeight, 0);
				newMessage.transform.localScale = Vector3.one;
					
				// None leaves rows unchecked, PlayerFriends checks only friends who are not
				// invitable, and All checks every row.
				bool isSelected = false;
				switch (defaultSelection)
				{
					case SocialDialogSelectionDefault.None:
						isSelected = false;
						break;
						
					case SocialDialogSelectionDefault.PlayerFriends:
						isSelected = !FriendsDataHelper.Instance.GetFriend(newMessage.FriendId).IsInvitableFriend;
						break;
						
					case SocialDialogSelectionDefault.All:
						isSelected = true;
						break;
				}

				newMessage.Selected = isSelected;
				MessagesList.Add(newMessage);
			}
		}
	}
	
	/// <summary>
	/// Callback for GetProfilePictureTexture, where data is the row passed with the request.
	/// Through Unity's overloaded equality, a row destroyed by a later refresh compares equal to
	/// null, so its picture is dropped, as is a null image.
	/// </summary>
	public void UpdateFriendImageHandler(Texture2D image, object data)
	{
		InboxOutboxItem item = (InboxOutboxItem)data;
		if (item != null && image != null)
		{
			item.FriendImage = image;
		}
	}
	
	void CalculateContentLength()
	{
		// For example, 12 rows with ItemHeight 0.5 give a length of 6.
		ScrollableArea.ContentLength = MessagesList.Count * ItemHeight;
	}
	
	/// <summary>
	/// OnDisable undoes each subscription, so a disabled popup no longer reacts to clicks or to
	/// updates from the static request event.
	/// </summary>
	void OnEnable()
	{
		CloseWindow.OnClicked += OnCloseWindow;
		SelectAllButton.OnClicked += OnSelectAll;
		DoneButton.OnClicked += OnDone;
		SocialRequestsManager.OnRequestsUpdate += HandleRequestsUpdate;
	}
	
	void OnDisable()
	{
		CloseWindow.OnClicked -= OnCloseWindow;
		SelectAllButton.OnClicked -= OnSelectAll;
		DoneButton.OnClicked -= OnDone;
		SocialRequestsManager.OnRequestsUpdate -= HandleRequestsUpdate;
	}

	/// <summary>
	/// The parameter hides the inherited gameObject, so this deactivates the object the button's
	/// click event passes in.
	/// </summary>
	void OnCloseWindow(GameObject gameObject)
	{
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The check mark's visibility holds the current select-all state: if it is visible, every row
	/// is cleared; if hidden, every row is selected.
	/// </summary>
	void OnSelectAll(GameObject gameObject)
	{
		if(SelectAllButtonCheckV.activeSelf)
		{
			SelectAllButtonCheckV.SetActive(false);
			foreach (var item in MessagesList)
			{
				item.Selected = false;
			}
		}
		else
		{
			SelectAllButtonCheckV.SetActive(true);
			foreach (var item in MessagesList)
			{
				item.Selected = true;
			}
		}		
	}
	
	public void CheckIfAllChecked()
	{
		// An empty list counts as all checked, so the check mark shows.
		bool allchecked = true;
		foreach (var item in MessagesList)
		{
			if(!item.Selected)
			{
				allchecked=false;
			}
		}
		if (!allchecked)
		{
			SelectAllButtonCheckV.SetActive(false);
		}
		else
		{
			SelectAllButtonCheckV.SetActive(true);
		}
	}
	
	/// <summary>
	/// OnDone does nothing while this is false; Start sets it to true.
	/// </summary>
	private bool canAccept;
	
	void OnDone(GameObject gameObject)
	{
		// The checks run in order: network, then a built list, then at least one selected row.
		// Each failure returns before the loading indicator appears.
		if (!AppHelper.IsNetworkReachable)
		{
			NativeNotification.ShowNetworkNotReachable();
			return;
		}
		
		if (MessagesList == null || !canAccept)
		{
			return;
		}
		
		bool haveOne = MessagesList.Any(i => i.Selected);
		if (!haveOne)
		{
			NativeNotification.Show(SettingsData.GetDefault("social_no_friends_selected_title", "No Friends Selected"), SettingsData.GetDefault("social_no_friends_selected_text", "Please select friends"));
			return;
		}
		
		// The loading indicator and the disabled auto-refresh both stay until a RefreshContent
		// finishes at the end of the send.
		UIUtils.ShowLoading();
		autoRefreshContents = false;
		
		switch (Type)
		{
			case MessageWindowType.Inbox:
				DoInbox();
				break;
				
			case MessageWindowType.SendLives:
				DoSendLives(OnSendLivesComplete);
				break;
				
			case MessageWindowType.RequestLives:
				DoRequestLives(OnRequestLivesComplete);
				break;
				
			case MessageWindowType.InviteFriends:
				// Ids are taken here for the overload that drops friends who can no longer be
				// invited.
				List<string> friendsIds = MessagesList.Where(i => i.Selected).Select(item => item.FriendId).ToList();
				DoInviteFriends(friendsIds, DoRefresh);
				break;
			
			case MessageWindowType.RequestWorldUnlock:
				DoRequestWorldUnlock();
				break;
			
			case MessageWindowType.RequestBalls:
				RequestBalls(OnRequestBallsComplete);
				break;
		}
	}
		
	void DoInbox()
	{
		// All selected requests are accepted in one call with "inbox" as the source; DoRefresh
		// then reports failure and rebuilds.
		SocialRequest.AcceptRequests("inbox", MessagesList.Where(i => i.Selected).Select(item => item.Request).ToArray(), DoRefresh);
	}
	
	private void FinishDoInbox()
	{
		if (inboxWaitForActions == 0)
		{
			RefreshContent();
		}
	}
	
	/// <summary>
	/// Selected player friends get a world-unlock request and invitable friends get an invite. When
	/// both exist, the invite is sent from the request's callback, and the refresh reports failure
	/// if either call failed.
	/// </summary>
	void DoRequestWorldUnlock()
	{
		List<string> sendRequestsIds = new List<string>();
		
		foreach (var item in MessagesList)
		{
			if (item.Selected && FriendsDataHelper.Instance.GetFriend(item.FriendId).IsInvitableFriend == false)
			{
				// The friend is marked as requested before the send, whatever its result.
				FriendsDataHelper.Instance.GetFriend(item.FriendId).RequestedWorldUnlock();
				sendRequestsIds.Add(item.FriendId);
			}
		}
		
		List<string> friendsToInvite = MessagesList.Where(i => i.Selected)
						   							.Select(item => FriendsDataHelper.Instance.GetFriend(item.FriendId))
						   							.Where(u => u.IsInvitableFriend)
													.Select(user => user.FacebookId).ToList();
		
		if (sendRequestsIds.Count > 0)
		{			
			SocialRequestsManager.Instance.SendAskForWorldUnlock(CurrentScreenSource, GameManager.Instance.GetCurrentLockedWorldPublicName(), sendRequestsIds.ToArray(), isSuccess => 
				{
					if (friendsToInvite.Count > 0)
					{
						DoInviteFriends(friendsToInvite, success => 
						{
							DoRefresh(success && isSuccess);
						});
					}
					else
					{
						DoRefresh(isSuccess);
					}
				});
		}
		else if (friendsToInvite.Count > 0)
		{
			DoInviteFriends(friendsToInvite, DoRefresh);
		}

	}
	
	/// <summary>
	/// This overload marks every selected row's friend as invited, without splitting player and
	/// invitable friends, and sends one invite call that ends in DoRefresh.
	/// </summary>
	void DoInviteFriends()
	{
		List<string> sendRequestsIds = new List<string>();

		foreach (var item in MessagesList)
		{
			if (item.Selected)
			{
				FriendsDataHelper.Instance.GetFriend(item.FriendId).SetInvited();
				sendRequestsIds.Add(item.FriendId);
			}
		}
		SocialRequestsManager.Instance.InviteFriends(CurrentScreenSource, inviteFriendMessageText, sendRequestsIds.ToArray(), DoRefresh);
	}
	
	/// <summary>
	/// Returns an action that ignores its own result and accepts the row's request, passing
	/// prevAction on as that accept's callback, so accepts can be nested one inside the next.
	/// </summary>
	private Action<bool> CreateLambdaAccept(InboxOutboxItem item, Action<bool> prevAction)
	{
		return isSuccess => item.Request.Accept("inbox", prevAction);
	}

	/// <summary>
	/// With auto_request_life_on_send on (true by default), a successful send chains into
	/// DoRequestLives(null) for the same rows, which are still selected. The null callback ends
	/// that chain in DoRefresh, so it doesn't loop back. A failure only rebuilds, without a notice.
	/// </summary>
	private void OnSendLivesComplete(bool success)
	{
		if (success && SettingsData.GetDefaultBool("auto_request_life_on_send", true))
		{
			DoRequestLives(null);	
		}
		else
		{
			RefreshContent();
		}
	}
	
	/// <summary>
	/// Mirror of OnSendLivesComplete under auto_send_life_on_accept: a successful request chains
	/// into DoSendLives(null).
	/// </summary>
	private void OnRequestLivesComplete(bool success)
	{
		if (success && SettingsData.GetDefaultBool("auto_send_life_on_accept", true))
		{
			DoSendLives(null);
		}
		else
		{
			RefreshContent();
		}
	}

	private void OnRequestBallsComplete(bool success)
	{
		RefreshContent();
	}

	/// <summary>
	/// Sends a ball to every selected row without separating out invitable friends. Friends are
	/// marked SentBall only on success, and a null onComplete falls back to RefreshContent.
	/// </summary>
	private void SendBalls(Action<bool> onComplete)
	{
		List<string> askIds = new List<string>();
		foreach (var item in MessagesList)
		{
			if (item.Selected)
			{
				askIds.Add(item.FriendId);
			}
		}
		
		SocialRequestsManager.Instance.SendSendRequest(CurrentScreenSource, RequestObject.Ball, SocialManager.OutboxGiveBallText, askIds.ToArray(), 
			isSuccess =>
			{
				if (isSuccess)
				{
					foreach (var id in askIds)
					{
						FriendsDataHelper.Instance.GetFriend(id).SentBall();
					}
				}
				
				if (onComplete != null)
				{
					onComplete(isSuccess);
				}
				else
				{
					RefreshContent();
				}
			}, string.Empty);
	}
		
	/// <summary>
	/// Lives go only to selected player friends; selected invitable friends get an invite instead.
	/// </summary>
	private void DoSendLives(Action<bool> onComplete)
	{
		List<string> sendRequestsIds = new List<string>();
		
		foreach (var item in MessagesList)
		{
			if (item.Selected && FriendsDataHelper.Instance.GetFriend(item.FriendId).IsInvitableFriend == false)
			{
				sendRequestsIds.Add(item.FriendId);
			}
		}
		
		List<string> friendsToInvite = MessagesList.Where(i => i.Selected)
						   							.Select(item => FriendsDataHelper.Instance.GetFriend(item.FriendId))
						   							.Where(u => u.IsInvitableFriend)
													.Select(user => user.FacebookId).ToList();
		
		SocialRequestsManager.Instance.SendSendRequest(CurrentScreenSource, RequestObject.Live, SocialManager.OutboxGiveLifeText, sendRequestsIds.ToArray(), 
			isSuccess =>
			{
				// SentLife is recorded only after a successful send.
				if (isSuccess)
				{
					foreach (var id in sendRequestsIds)
					{
						FriendsDataHelper.Instance.GetFriend(id).SentLife();
					}
				}
			
				// The invite step runs even if the send failed. A given onComplete receives only
				// the send result; the invite result counts only when the code falls back to
				// DoRefresh.
				DoInviteFriends(friendsToInvite, success =>
				{
					if (onComplete != null)
					{
						onComplete(isSuccess);
					}
					else
					{
						DoRefresh(success && isSuccess);
					}
				});
			}, string.Empty);
	}
	
	/// <summary>
	/// Asks selected player friends for lives and invites selected invitable friends, with the same
	/// callback rules as DoSendLives. RequestedLife is recorded only on success.
	/// </summary>
	private void DoRequestLives(Action<bool> onComplete)
	{
		List<string> askIds = new List<string>();
		
		foreach (var item in MessagesList)
		{
			if (item.Selected && FriendsDataHelper.Instance.GetFriend(item.FriendId).IsInvitableFriend == false)
			{
				askIds.Add(item.FriendId);
			}
		}
		
		List<string> friendsToInvite = MessagesList.Where(i => i.Selected)
						   							.Select(item => FriendsDataHelper.Instance.GetFriend(item.FriendId))
						   							.Where(u => u.IsInvitableFriend)
													.Select(user => user.FacebookId).ToList();
													
		SocialRequestsManager.Instance.SendAskForRequest(CurrentScreenSource, RequestObject.Live, outboxAskLifeText, askIds.ToArray(), 
			isSuccess =>
			{
				if (isSuccess)
				{
					foreach (var id in askIds)
					{
						FriendsDataHelper.Instance.GetFriend(id).RequestedLife();
					}
				}
			
				DoInviteFriends(friendsToInvite, success =>
				{
					if (onComplete != null)
					{
						onComplete(isSuccess);
					}
					else
					{
						DoRefresh(success && isSuccess);
					}
				});
			}, string.Empty);
	}
	
	private void DoInviteFriends(List<string> friendsInviteIds, Action<bool> onComplete)
	{
		// Friends invited already (by the send this follows) are dropped. With nobody left to
		// invite, onComplete is called at once with true and no network call is made.
		friendsInviteIds.RemoveAll(id => !FriendsDataHelper.Instance.GetFriend(id).CanInvite);
		if (friendsInviteIds.Count == 0)
		{
			onComplete(true);
			return;
		}
		
		foreach (var id in friendsInviteIds)
		{
			// Friends are marked invited before the network call, whatever its outcome.
			FriendsDataHelper.Instance.GetFriend(id).SetInvited();
		}
								
		SocialRequestsManager.Instance.InviteFriends(CurrentScreenSource, inviteFriendMessageText, friendsInviteIds.ToArray(), onComplete);		
	}
	
	/// <summary>
	/// Asks every selected friend for a ball. On success it marks each friend and records "ask" as
	/// the extra_ball_friend game-end value; a null onComplete falls back to RefreshContent.
	/// </summary>
	private void RequestBalls(Action<bool> onComplete)
	{
		List<string> askIds = new List<string>();
		foreach (var item in MessagesList)
		{
			if (item.Selected)
			{
				askIds.Add(item.FriendId);
			}
		}
		
		SocialRequestsManager.Instance.SendAskForRequest(CurrentScreenSource, RequestObject.Ball, outboxAskBallsText, askIds.ToArray(), 
			isSuccess =>
			{
				if (isSuccess)
				{
					foreach (var id in askIds)
					{
						FriendsDataHelper.Instance.GetFriend(id).RequestedBalls();
					}
					
					GameManager.Instance.SetGameEndValue("extra_ball_friend", "ask");
				}

				if (onComplete != null)
				{
					onComplete(isSuccess);
				}
				else
				{
					RefreshContent();
				}
			}, string.Empty);
	}


	/// <summary>
	/// Common end of the send chains: shows a notice on failure, then rebuilds, which also hides
	/// the loading indicator and turns auto-refresh back on.
	/// </summary>
	private void DoRefresh(bool isSuccess)
	{
		if (!isSuccess)
		{
			NativeNotification.Show("Sorry...", "Some messages have not been sent");
		}
		
		RefreshContent();
	}
}
