/*
 * Holds one received social request (sender, requested object, ask-for or send action, extra data)
 * and carries out accepting it through SocialRequestsManager. Accepting an ask-for Live or
 * WorldUnlock sends the item back and deletes the request on success. Accepting a sent Live
 * deletes the request and grants one life. Accepting a Ball sends a ball back and stores the
 * request as unused so ShowInInbox hides it. AcceptRequests accepts a batch together and reports
 * once through a completion token.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;


public class SocialRequest  {

	private	string id;
	private FacebookUser sender;
	private RequestObject sentObject;
	private string actionType;
	private string data;

	public	SocialRequest (string id, FacebookUser sender, RequestObject sentObject, string actionType, string data = "") {
		this.id = id;
		this.sender = sender;
		this.sentObject = sentObject;
		this.actionType = actionType;
		this.data = data;
	}


	/// <summary>
	/// Every Accept callback raises the token's completed count and, on success, its success count.
	/// A coroutine hosted on SocialManager runs token.WaitForCompletion with onComplete, so the
	/// batch result is delivered from there and not from any single callback.
	/// </summary>
	public static void AcceptRequests(string source, SocialRequest[] requests, System.Action<bool> onComplete)
	{
		int numOfRequests = requests.Length;
		ExecutionCompletionToken token = new ExecutionCompletionToken(numOfRequests);
		
		foreach (var request in requests)
		{
            request.Accept(source, (bool success) =>
            {
				token.Completed++;
				if(success)
					token.Successes++;
			});
		}
		
		Singleton<SocialManager>.Instance.StartCoroutine(token.WaitForCompletion(onComplete));
	}

	
    /// <summary>
    /// A missing callback becomes a no-op so the branches can call it unconditionally. Combinations
    /// not matched below, such as a Live request with another action type or a WorldUnlock send,
    /// return without calling onComplete.
    /// </summary>
    public void Accept(string source, Action<bool> onComplete = null)
    {
        if (onComplete == null)
            onComplete = (bool success) => { };


        switch (sentObject)
        {
            case RequestObject.Ball:

                // Ball acceptance, whatever its action type, waits until the network is reachable
                // and then sends a ball back.
                AppHelper.ExecuteWhenNetworkReachable(() =>
                {
                    GetSentBall(source, onComplete);
                });
                break;
            case RequestObject.Live:
                if (actionType == "askfor")
                {
                    Singleton<SocialRequestsManager>.Instance.SendSendRequest(source, RequestObject.Live, SocialManager.OutboxGiveLifeText, new string[] { sender.FacebookId }, (bool isSuccess) =>
                        {

                            if (isSuccess)
                            {
                                // The lookup can return null, for example when the sender is not
                                // in the friends list. The request is still deleted.
                                FacebookUser friend = FriendsDataHelper.Instance.GetFriend(sender.FacebookId);
                                if (friend != null)
                                    friend.SentLife();

                                Singleton<SocialRequestsManager>.Instance.DeleteRequest(this);
                            }

                            onComplete(isSuccess);
                        });
                }
                else if (actionType == "send")
                {
                    AppHelper.ExecuteWhenNetworkReachable(() =>
                        {
                            GetSentLife(source, onComplete);
                        });
                }
                break;
            case RequestObject.WorldUnlock:
                if (actionType == "askfor")
                {
                    Singleton<SocialRequestsManager>.Instance.SendWorldUnlock(source, data, sender.FacebookId, (bool isSuccess) =>
                    {
                        if (isSuccess)
                            Singleton<SocialRequestsManager>.Instance.DeleteRequest(this);

                        onComplete(isSuccess);
                    });
                }
                break;
        }
    }

    private void GetSentLife(string source, System.Action<bool> onComplete)
    {
        Dictionary<string, string> trackingDictionary = new System.Collections.Generic.Dictionary<string, string>();
        trackingDictionary.Add("source", source);
        Singleton<AnalyticsManager>.Instance.Track("viber_accept_life", trackingDictionary);

        // The life is granted only after the server reports the delete as successful, so a failed
        // delete grants nothing.
        Singleton<SocialRequestsManager>.Instance.DeleteRequest(this, (bool success) =>
        {
            OnDeleteResult(success);
            onComplete(success);
        });
    }

    private void GetSentBall(string source, System.Action<bool> onDone = null) {

		Singleton<SocialRequestsManager>.Instance.SendSendRequest(source, RequestObject.Ball, SocialManager.OutboxGiveBallText, new string[]{sender.FacebookId}, 
		    (bool isSuccess) => 
		    { 
                if (isSuccess)
                {
                    FacebookUser friend = FriendsDataHelper.Instance.GetFriend(sender.FacebookId);
                    if (friend != null) {
                        friend.SentBall();
                    }

                    // The ball request is not deleted. Storing it as unused keeps it available and
                    // makes ShowInInbox hide it.
                    Singleton<UserData>.Instance.AddUnusedSocialBallRequest(this);

                    Dictionary<string, string> trackingDictionary = new System.Collections.Generic.Dictionary<string, string>();
                    trackingDictionary.Add("source", source);
                    Singleton<AnalyticsManager>.Instance.Track(string.Format("{0}_accept_ball", "viber"), trackingDictionary);
                }

                if (onDone != null)
                {
                    onDone(isSuccess);
                }
            });
	}

	private void OnDeleteResult(bool success)
	{
        if (success)
        {
            //reward
            Singleton<UserData>.Instance.AddLives(1, false);
        }
	}
	
	/// <summary>
	/// A literal "true" text passes, and a null or "false" text fails. Any other text must be JSON
	/// with empty error and error_code, and the result is its cancelled flag negated. For example
	/// {"cancelled":true} gives false and {} gives true. Any Error on the result fails regardless
	/// of text.
	/// </summary>
	public static bool IsPossitiveResult(FBResult result)
	{
		if (result != null && string.IsNullOrEmpty(result.Error))
		{
			if (result.Text == "true")
				return true;

			if (result.Text == null || result.Text == "false")
				return false;

			var resData = JsonConvert.DeserializeObject<FBResultData>(result.Text);
			if (resData != null && string.IsNullOrEmpty(resData.error) && string.IsNullOrEmpty(resData.error_code))
				return !resData.cancelled;
		}
		return false;		
	}

	//-----------------------------------------------------

	public string Id
	{
		get		{ return id;}
	}
	public FacebookUser Sender
	{
		get		{ return sender;}
	}
	public RequestObject SentObject
	{
		get		{ return sentObject;}
	}
	public string ActionType
	{
		get		{ return actionType;}
	}

	public string Data
	{
		get		{ return data; }
	}

	
	/// <summary>
	/// SocialRequestsManager counts requests with this flag for the inbox badge.
	/// </summary>
	public bool ShowInInbox
	{
		get 
		{
			// hide world unlock rewards send request
			if (sentObject == RequestObject.WorldUnlock && actionType == "send") {
				return false;
			}

			// hide succeeded ball requests that we need for social item evaluation
			string[] unusedBallRequestIds = Singleton<UserData>.Instance.GetUnusedSocialBallRequests();
			if (unusedBallRequestIds.Contains (this.Id)) {
				return false;
			}
			
			return true;
		}
	}
}

class FBResultData
{
	/// <summary>
	/// The empty defaults make a response that lacks these fields count as error-free in
	/// IsPossitiveResult.
	/// </summary>
	public string error = string.Empty;
	public string error_code = string.Empty;
	public bool cancelled;
}
