// Stand-in for the analytics SDKs (events and attribution events): logs each event and keeps their names in order.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
	public List<string> Events = new List<string>();

	public void Track(string eventName, Dictionary<string, string> parameters = null)
	{
		Events.Add(eventName);
		Driver.Log("Analytics " + eventName + (parameters == null ? "" : string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value))));
	}

	public void TrackAppsFlyerEvent(string eventName, string value)
	{
		Track(eventName, new Dictionary<string, string> { { "value", value } });
	}
}
