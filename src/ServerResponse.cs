using Newtonsoft.Json.Linq;

/// <summary>
/// The game server wraps every answer in an envelope; the payload is its "data".
/// </summary>
public static class ServerResponse
{
	public static T GetData<T>(string json)
	{
		return JObject.Parse(json)["data"].ToObject<T>();
	}
}
