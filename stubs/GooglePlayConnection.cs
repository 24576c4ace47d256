// Stand-in for the Android Native plug-in's Play Games connection: connect signs in a frame later when the network is up.
using UnityEngine;

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public bool IsConnected { get; private set; }

	public void connect()
	{
		Driver.Log("GooglePlay connect");
		Driver.NextFrame(() =>
		{
			IsConnected = IsConnected || Application.internetReachability != NetworkReachability.NotReachable;
			Driver.Log(IsConnected ? "GooglePlay connected" : "GooglePlay connection failed");
		});
	}
}
