/*
 * Keeps the player's list of pending social requests and sends new ones through the Viber provider
 * and PengiClient. A fetch pulls app requests from the server, converts each Viber record into
 * RequestData, rebuilds the list, stores the inbox-visible count as inbox_items and raises
 * OnRequestsUpdate. Sends go through SendAskForRequest or SendSendRequest into SendRequest, which
 * builds a deep link and posts the request, and analytics fire only on success. Each completed
 * server delete starts a fresh fetch, and a successful login starts one while the component is
 * enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

public class SocialRequestsManager : Singleton<SocialRequestsManager>
{
    /// <summary>
    /// Internal ids that link RequestObject values to RequestData object ids. GetRequestObjectId
    /// and GetRequestObject map between them in both directions.
    /// </summary>
    private const string LiveRequestObjectId = "LIVE_REQUEST_OBJECT_ID";
    private const string WorldUnlockRequestObjectId = "WORLD_UNLOCK_REQUEST_OBJECT_ID";
    private const string BallRequestObjectId = "BALL_REQUEST_OBJECT_ID";

    /// <summary>
    /// Set only after a fetched list has been parsed and the requests list rebuilt, and never reset
    /// in this class.
    /// </summary>
    private bool requestsFetched;
    /// <summary>
    /// Count of requests whose ShowInInbox was true at the last successful fetch. Failed fetches
    /// store this same old value again as inbox_items.
    /// </summary>
    private int inboxRequestsAmount;
    public static event RequestsUpdateDele OnRequestsUpdate;
    public delegate void RequestsUpdateDele();

   /// <summary>
   /// Graph-style request list shape. PendingRequestsFetchedHandler deserializes it directly, while
   /// Viber records are converted into RequestData by ToRequestData.
   /// </summary>
   class RequestsData
   {
		public RequestData[] data;
   }
	
	class RequestData
	{
		public string id;
		public RequestDataFrom from;
		public string message;
		public string created_time;
		public RequestDataObject @object;
        public string action_type;
        public string data;   
	}
	
	class RequestDataFrom
	{
		public string id;
		public string name;
	}


    /// <summary>
    /// Maps one Viber app-request record from the server. senderId and data are private but are
    /// still filled by Json.NET through their JsonProperty attributes.
    /// </summary>
    class ViberAppRequestData
    {
        [JsonProperty("msg_id")]
        public string messageId;

        [JsonProperty("message")]
        public string message;

        [JsonProperty("sender_id")]
        string senderId;

        [JsonProperty("sender_name")]
        public string senderName;

        [JsonProperty("active")]
        public int active;

        [JsonProperty("object")]
        public string obj;

        [JsonProperty("type")]
        public string type;

        [JsonProperty("data")]
        string data;

        public string SenderId
        {
            // The sender id arrives URL-escaped and is unescaped on every read, e.g. "a%2Bb"
            // becomes "a+b".
            get { return Uri.UnescapeDataString(senderId); }
        }


        public RequestData ToRequestData()
        {
            RequestData toReturn = new RequestData();
            toReturn.id = messageId;
            toReturn.action_type = type;
            toReturn.from = new RequestDataFrom();
            toReturn.from.id = this.SenderId;
            toReturn.from.name = senderName;
            toReturn.message = message;
            toReturn.data = data;

            toReturn.@object = new RequestDataObject();
            // Only an exact enum name maps to an object id; otherwise, or with no object, id stays
            // null and GetRequestObject later falls back to Live.
            if (obj != null && Enum.IsDefined(typeof(RequestObject), obj))
            {
                toReturn.@object.id = Singleton<SocialRequestsManager>.Instance.GetRequestObjectId((RequestObject)Enum.Parse(typeof(RequestObject), obj));
            }

            return toReturn;
        }
    }


	class RequestDataObject
	{
		public string id;
	}
	
	
	/// <summary>
	/// Requests from the last successful fetch. Each fetch clears and rebuilds it, and the
	/// DeleteRequest overloads prune it locally.
	/// </summary>
	private List<SocialRequest> requests = new List<SocialRequest>();

	/// <summary>
	/// With no recipients, one event is sent with amount "0" or the array length. Otherwise one
	/// event per recipient reuses the same dictionary and overwrites request_recipient each time,
	/// so three ids give three events, each with amount "3".
	/// </summary>
	private void ReportRequest(string source, string eventName, string[] recipients)
	{
		var trackingDictionary = new System.Collections.Generic.Dictionary<string, string>()
		{
			{"source",source},
			{"amount",recipients != null ? string.Format("{0}",recipients.Length) : "0"}
		};
		
		if (recipients == null || recipients.Length == 0)
		{
			Singleton<AnalyticsManager>.Instance.Track(eventName, trackingDictionary);
		}
		else
		{
			foreach (var to in recipients)
			{
				trackingDictionary["request_recipient"] = to;
				Singleton<AnalyticsManager>.Instance.Track(eventName, trackingDictionary);
			}
		}
		
	}
	
	/// <summary>
	/// toIDs must not be null. An empty list reports success at once with no server call or
	/// analytics. A false return means SendRequest found no network, and in that case the delegate
	/// is never called.
	/// </summary>
	public bool SendAskForRequest(string source, RequestObject requestObject, string message, string[] toIDs, System.Action<bool> facebookDelegate, string data = "")
	{
		if (toIDs.Length == 0)
		{
            if (facebookDelegate != null)
                facebookDelegate(true);
			return true;
		}
		

		return SendRequest(message, SocialActionType.askfor, requestObject, toIDs, (bool isSuccess) =>
			{
				if (isSuccess)
				{
					// Live uses viber_request_life, and other objects append the enum name, e.g.
					// viber_request_WorldUnlock.
					if (requestObject == RequestObject.Live)
						ReportRequest(source, "viber_request_life", toIDs);
					else
						ReportRequest(source, "viber_request_" + requestObject.ToString(), toIDs);
				}
                    
                    
				if (facebookDelegate != null)
					facebookDelegate(isSuccess);
			}, data);
	}
	
	public bool SendSendRequest(string source, RequestObject requestObject, string message, string[] toIDs, System.Action<bool> facebookDelegate, string data = "")
	{
		if (toIDs.Length == 0)
		{
            if (facebookDelegate != null)
                facebookDelegate(true);
			return true;
		}
		
		return SendRequest(message, SocialActionType.send, requestObject, toIDs, (bool isSuccess) =>
			{
				if (isSuccess)
				{
					// Mirrors the ask-for naming: viber_send_life for Live, otherwise viber_send_
					// plus the enum name, e.g. viber_send_Ball.
					if (requestObject == RequestObject.Live)
						ReportRequest(source, "viber_send_life", toIDs);
					else
						ReportRequest(source, "viber_send_" + requestObject.ToString(), toIDs);
				}
					
				if (facebookDelegate != null)
					facebookDelegate(isSuccess);
			}, data);
	}
	
	
	
	/// <summary>
	/// Returns true as soon as the request is posted. The real outcome arrives later through
	/// facebookDelegate, which is not called when the network is unreachable.
	/// </summary>
	private	bool SendRequest(string message, SocialActionType actionType, RequestObject requestObject, string[] toIDs, System.Action<bool> facebookDelegate, string data = "")
	{
		if(!AppHelper.IsNetworkReachable) {
			// network error, notify user
			NativeNotification.ShowNetworkNotReachable();
			return false;
		}

        if (data == null)
            data = string.Empty;

        // The current provider must be a ViberSocialProvider. The as-cast yields null otherwise,
        // and reading its properties would throw.
        string accessToken = (Singleton<SocialManager>.Instance.Provider as ViberSocialProvider).AccessToken;
        string name = (Singleton<SocialManager>.Instance.Provider as ViberSocialProvider).Name;
        string senderId = (Singleton<SocialManager>.Instance.Provider as ViberSocialProvider).UserID;

        // Caption and image come from settings keyed by action and object, e.g.
        // viber_request_askfor_Live_caption and viber_request_Live_image_url. A missing setting
        // gives an empty string.
        string caption = SettingsData.GetDefault(string.Format("viber_request_{0}_{1}_caption", actionType, requestObject), string.Empty);
        string description = message;
        string imageUrl = SettingsData.GetDefault(string.Format("viber_request_{0}_image_url", requestObject), string.Empty);
        // With action send, object Ball and sender 42, this gives
        // vb<AppId>://req?t=send&o=Ball&s=42, since enum values format as their names.
        string actionLink = string.Format("vb{0}://req?t={1}&o={2}&s={3}", ViberConstants.AppId, actionType, requestObject, senderId);

        Singleton<PengiClient>.Instance.AppRequest(message, caption, description, imageUrl, actionLink, UserData.GetValueStr("UserID", null), 
                senderId, name, accessToken, toIDs, data, requestObject, actionType, (bool success, string result) => 
                { 
                    // A successful transport is not enough. The body must also pass
                    // IsPositiveAppRequestResult.
                    bool isSuccess = success && IsPositiveAppRequestResult(result);
            
                    if (facebookDelegate != null)
                    {
                        facebookDelegate(isSuccess);
                    }
                });

        return true;
	}
	

    /// <summary>
    /// An empty response counts as success, and so does a body that fails to deserialize into
    /// string-to-int pairs, because the exception is swallowed. Only a top-level integer errors
    /// field is judged, by casting it to ViberStatus for ViberClient.IsPositiveResponse.
    /// </summary>
    private static bool IsPositiveAppRequestResult(string response)
    {
        bool toReturn = true;

        if (!string.IsNullOrEmpty(response))
        {
            try
            {
                Dictionary<string, int> values = JsonConvert.DeserializeObject<Dictionary<string, int>>(response);
                if (values.ContainsKey("errors"))
                {
                    toReturn = ViberClient.IsPositiveResponse((ViberStatus)values["errors"]);
                }
            }
            catch (Exception)
            {
            }
               
        }


        return toReturn;
    }

	public bool InviteFriends(string source, string message, System.Action<bool> facebookDelegate)
    {
        return InviteFriends(source, message, null, facebookDelegate);
	}
	
	public bool InviteFriends(string source, string message, string[] toIDs, System.Action<bool> facebookDelegate)
	{
		// network error, notify user
		if(!AppHelper.IsNetworkReachable) { 
			NativeNotification.ShowNetworkNotReachable();
			return false;
		}

        // Returns true once the provider call starts. The result comes back through
        // OnInviteFriendsResult.
        Singleton<SocialManager>.Instance.Provider.InviteFriends(message, toIDs, (bool result) => { OnInviteFriendsResult(result, source, toIDs, facebookDelegate); });

        return true;
	}


    private void OnInviteFriendsResult(bool isSuccess, string source, string[] toIDs, System.Action<bool> facebookDelegate)
    {
        if (isSuccess)
        {
            ReportRequest(source, "viber_invite_friends", toIDs);

            // Five or more recipients select the viber_invite_friends_5 AppsFlyer event. Four ids
            // give viber_invite_friends, and a null list counts as zero.
            int requestCount = toIDs != null ? toIDs.Length : 0;
            if (requestCount >= 5)
                Singleton<AnalyticsManager>.Instance.TrackAppsFlyerEvent("viber_invite_friends_5", string.Empty);
            else
                Singleton<AnalyticsManager>.Instance.TrackAppsFlyerEvent("viber_invite_friends", string.Empty);
        }

        if (facebookDelegate != null)
            facebookDelegate(isSuccess);
    }
	
    public bool SendBallsRequest(string source, string message, string[] toIDs, System.Action<bool> requestResult)
	{
		if(!AppHelper.IsNetworkReachable) {
			// network error, notify user
			NativeNotification.ShowNetworkNotReachable();
			return false;
		}

        return true;
	}
	
	/// <summary>
	/// Unknown values log an error and return an empty id.
	/// </summary>
	private string GetRequestObjectId(RequestObject requestObject) {
		switch (requestObject) {
		case RequestObject.Live:
			return LiveRequestObjectId;
		case RequestObject.WorldUnlock:
			return WorldUnlockRequestObjectId;
		case RequestObject.Ball:
			return BallRequestObjectId;
		default:
			UnityEngine.Debug.LogError("Request Object ID not found!");
			return string.Empty;
		}
	}
	
	/// <summary>
	/// An unknown id logs an error and falls back to Live. A null id from ToRequestData also
	/// reaches the default branch.
	/// </summary>
	private RequestObject GetRequestObject(string id) {
		switch (id) {
			case LiveRequestObjectId:
			return RequestObject.Live;
			case WorldUnlockRequestObjectId:
			return RequestObject.WorldUnlock;
			case BallRequestObjectId:
			return RequestObject.Ball;
			default:
			UnityEngine.Debug.LogError("Request Object ID not found!");
			return RequestObject.Live;
		}
		
	}

    /// <summary>
    /// When logged out, the callback runs at once. Otherwise every pending request on the server is
    /// fetched and then deleted.
    /// </summary>
    public void KillUserDelRequests(Action callback)
    {
        if (!SocialManager.IsLoggedIn)
        {
            callback();
        }
        else
        {
            Singleton<PengiClient>.Instance.GetAppRequests((bool isSuccess, string json) => { DelAppRequestsHandler(isSuccess, json, callback); });
        }
    }

    private void DelAppRequestsHandler(bool isSuccess, string jsonResponse, Action onComplete)
    {
        // A failed fetch returns here without calling onComplete.
        if (!isSuccess)
            return;

        ViberAppRequestData[] viberRequestsData = ServerResponse.GetData<ViberAppRequestData[]>(jsonResponse);
        foreach (var viberRequestData in viberRequestsData)
            DeleteRequest(viberRequestData.messageId.ToString());

        onComplete();
    }

    public void FetchPendingRequests(Action callback = null)
    {
        if (callback == null)
            callback = () => { };

        // The callback runs after OnViberAppRequests returns, on both its success and failure
        // paths.
        Singleton<PengiClient>.Instance.GetAppRequests((bool isSuccess, string json) =>
            {
                OnViberAppRequests(isSuccess, json);
                callback();
            });
    }
	
    /// <summary>
    /// Requests with no action type are deleted on the server and not listed. A failing friend
    /// lookup is logged, and the request is kept with a null sender. inbox_items and
    /// requestsFetched are set before listeners are notified, so handlers read the new state.
    /// </summary>
    private void OnAppRequestsRetrieved(RequestData[] requestsData)
    {
        SocialManager.RefreshInboxOutboxTexts();
        requests.Clear();
        inboxRequestsAmount = 0;

        foreach (RequestData requestData in requestsData)
        {
            if (string.IsNullOrEmpty(requestData.action_type))
            {
                DeleteRequest(requestData.id);
                continue;
            }

            FacebookUser friendFrom = null;
            try
            {
                friendFrom = FriendsDataHelper.Instance.TryAddFriend(requestData.from.id, Utils.ReverseRTLString(requestData.from.name));
            }
            catch (Exception exception)
            {
                friendFrom = null;
                MALog.ReportError(exception.Message, "PendingRequestsFetchedHandler", LogType.Exception);
            }

            // ToRequestData always creates the @object, so reading its id here cannot fail on a
            // null object. A null id maps to Live.
            SocialRequest request = new SocialRequest(requestData.id, friendFrom, GetRequestObject(requestData.@object.id), requestData.action_type, requestData.data);
            requests.Add(request);

            if (request.ShowInInbox)
                inboxRequestsAmount++;
        }

        
        // The trailing true argument is passed through to UserData.SetValue together with the
        // fresh count.
        UserData.SetValue("inbox_items", inboxRequestsAmount, true);
        requestsFetched = true;

        if (OnRequestsUpdate != null)
        {
            OnRequestsUpdate();
        }
    }

    public int GetPendingInboxRequetsAmount()
    {
        return inboxRequestsAmount;
    }
	
	/// <summary>
	/// Only JsonSerializationException is caught. On that error or on a failed call, the previous
	/// inbox count is stored again, and listeners are not notified.
	/// </summary>
	private void OnViberAppRequests(bool isSuccess, string responseJSON)
	{
        if (isSuccess)
        {
            try
            {
                ViberAppRequestData[] viberRequestsData = ServerResponse.GetData<ViberAppRequestData[]>(responseJSON);
                RequestData[] requestsData = (from vrd in viberRequestsData
                                              select vrd.ToRequestData()).ToArray();
                OnAppRequestsRetrieved(requestsData);
            }
            catch (JsonSerializationException exc)
            {
                MALog.ReportError("Error parsing FB JSON response: " + responseJSON, exc.ToString(), LogType.Exception);
                UserData.SetValue("inbox_items", inboxRequestsAmount, true);
            }
        }
        else
        {
            UserData.SetValue("inbox_items", inboxRequestsAmount, true);
        }
    }
	
	/// <summary>
	/// Applies the same listing rules as OnAppRequestsRetrieved to an FBResult body. Any other
	/// exception is logged and swallowed by the outer catch.
	/// </summary>
	private void PendingRequestsFetchedHandler(FBResult result) {
		try {
			if(result != null && string.IsNullOrEmpty(result.Error))
			{
                SocialManager.RefreshInboxOutboxTexts();
				requests.Clear();
				inboxRequestsAmount = 0;
				try {
					RequestsData requestsData = JsonConvert.DeserializeObject<RequestsData>(result.Text);
					foreach (RequestData requestData in requestsData.data) {
						if(string.IsNullOrEmpty(requestData.action_type)) {
							DeleteRequest(requestData.id);
							continue;
						}

						FacebookUser friendFrom;
						try {
							friendFrom = FriendsDataHelper.Instance.TryAddFriend(requestData.from.id, Utils.ReverseRTLString(requestData.from.name));
						} catch (System.Exception exception) {
							friendFrom = null;
							MALog.ReportError(exception.Message, "PendingRequestsFetchedHandler", LogType.Exception);
						}
						
						
						SocialRequest request = new SocialRequest(requestData.id, friendFrom, GetRequestObject(requestData.@object.id), requestData.action_type, requestData.data);
						requests.Add(request);
						if (request.ShowInInbox)
							inboxRequestsAmount++;
					}
                    UserData.SetValue("inbox_items", inboxRequestsAmount, true);
					requestsFetched = true;
				                    
				    if (OnRequestsUpdate != null) {
				        OnRequestsUpdate();
				    }
				} catch (JsonSerializationException exc) {
					MALog.ReportError("Error parsing FB JSON response: " + result.Text, exc.ToString(), LogType.Exception);
                    UserData.SetValue("inbox_items", inboxRequestsAmount, true);
				}
			} else {
                UserData.SetValue("inbox_items", inboxRequestsAmount, true);
			}
		}
		catch (System.Exception exc)
		{
			MALog.ReportError("SocialRequestsManager::PendingRequestsFetchedHandler: ",exc.ToString(), LogType.Exception);
			Debug.LogException(exc);
		}
	}
	
	public void DeleteRequest(SocialRequest request) {
		DeleteRequest(request, null);
	}

	/// <summary>
	/// The local copy is removed right after the server delete starts, without waiting for its
	/// result.
	/// </summary>
	public void DeleteRequest(SocialRequest request, Action<bool> completionHandler) {
		DeleteRequest(request.Id, completionHandler);
		requests.Remove(request);
	}
	
	/// <summary>
	/// Only the id is known here, so the request is found by id. An id not in the list is skipped
	/// locally.
	/// </summary>
	public void DeleteRequest(string requestId) {
		DeleteRequest(requestId, null);
		
		int index = requests.FindIndex(sr => sr.Id == requestId);
		if (index >= 0)
			requests.RemoveAt(index);
	}

	/// <summary>
	/// Whatever the delete result, a fresh fetch is started to rebuild the list, and then the
	/// handler receives the delete result.
	/// </summary>
	public void DeleteRequest(string requestId, Action<bool> completionHandler) {
        Singleton<PengiClient>.Instance.DeleteAppRequest(requestId, (bool isSuccess, string json) =>
            {
                FetchPendingRequests();

                if (completionHandler != null)
                {
                    completionHandler(isSuccess);
                }
            });
    }

	void OnEnable()
    {
        SocialManager.OnFacebookLogin += HandleFacebookLogin;
	}

	void OnDisable()
    {
        SocialManager.OnFacebookLogin -= HandleFacebookLogin;
	}

    /// <summary>
    /// A failed login leaves the current list untouched.
    /// </summary>
    void HandleFacebookLogin(bool success)
    {
		if( success )
        {
            FetchPendingRequests();
		}
	}

	public List<SocialRequest> Requests
	{
		get { return requests; }
	}
	
    public bool RequestsFetched{
        get{
            return requestsFetched;
        }
    }

    public void SendAskForWorldUnlock(string source, string world, string[] toIDs, System.Action<bool> facebookDelegate)
    {
        // OutboxAskWorldUnlockText is a format string whose {0} is filled with the player's first
        // name.
        string message = string.Format(SocialManager.OutboxAskWorldUnlockText, Singleton<UserData>.Instance.FirstName);

        // The world name travels as the request data, so GetReceivedWorldUnlocks can match it on
        // the receiving side.
        this.SendAskForRequest(source, RequestObject.WorldUnlock, message, toIDs, facebookDelegate, world);
    }

    /// <summary>
    /// toID is a single recipient id and is wrapped in an array.
    /// </summary>
    public void SendWorldUnlock(string source, string world, string toID, System.Action<bool> facebookDelegate)
    {
        string message = string.Format(SocialManager.OutboxGiveWorldUnlockText, Singleton<UserData>.Instance.FirstName);

        this.SendSendRequest(source, RequestObject.WorldUnlock, message, new string[] { toID }, facebookDelegate, world);
    }

    /// <summary>
    /// Keeps WorldUnlock send requests whose data equals the given world. With removeDuplicates,
    /// later requests from a sender already kept are dropped: two from friend A and one from B give
    /// two results. A request with a null sender is never treated as a duplicate.
    /// </summary>
    public SocialRequest[] GetReceivedWorldUnlocks(string world, bool removeDuplicates = true)
    {
        List<SocialRequest> receivedSocialRewards = new List<SocialRequest>();

        foreach (SocialRequest request in requests)
        {
            if (request.SentObject == RequestObject.WorldUnlock
                && request.ActionType == "send"
                && request.Data == world)
            {
                bool foundSameSender = false;
                if (removeDuplicates)
                {
                    // search for multiple rewards from single user
                    foreach (SocialRequest r in receivedSocialRewards)
                    {
                        if (request.Sender != null && r.Sender != null && request.Sender.FacebookId == r.Sender.FacebookId)
                        {
                            foundSameSender = true;
                            break;
                        }
                    }
                }

                if (!foundSameSender)
                {
                    receivedSocialRewards.Add(request);
                }
            }
        }

        return receivedSocialRewards.ToArray();
    }
}
