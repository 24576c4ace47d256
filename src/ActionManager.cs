using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Runs the game's popups one at a time, and the rules of the setting "rules": a JSON list of
/// {"trigger", "action", "params"}.
/// </summary>
public class ActionManager : Singleton<ActionManager>
{
	Queue<Action<Action>> actions = new Queue<Action<Action>>();
	bool running;

	/// <summary>
	/// Queues the action; each one gets the onComplete that starts the next.
	/// </summary>
	public void HandleActionSynced(Action<Action> action)
	{
		actions.Enqueue(action);
		if (!running)
		{
			RunNext();
		}
	}

	void RunNext()
	{
		running = actions.Count > 0;
		if (running)
		{
			actions.Dequeue()(RunNext);
		}
	}

	/// <summary>
	/// Runs the rules for the trigger in order. The caller's parameters fill in what a rule's params
	/// leave out. Every caller leaves onDone null, so it is not used.
	/// </summary>
	public void EvaluateRules(string trigger, Action onDone, Dictionary<string, object> parameters = null)
	{
		foreach (JToken rule in JArray.Parse(SettingsData.GetDefault("rules", "[]")))
		{
			if ((string)rule["trigger"] != trigger)
			{
				continue;
			}

			string action = (string)rule["action"];
			Dictionary<string, object> ruleParams = rule["params"] != null ? rule["params"].ToObject<Dictionary<string, object>>() : new Dictionary<string, object>();
			if (parameters != null)
			{
				foreach (KeyValuePair<string, object> pair in parameters)
				{
					if (!ruleParams.ContainsKey(pair.Key))
					{
						ruleParams[pair.Key] = pair.Value;
					}
				}
			}

			HandleActionSynced((onComplete) =>
			{
				switch (action)
				{
					case "bundle":
						BuyBoostersGemsController.ShowPopUp(trigger, ruleParams, onComplete);
						break;
					case "login_request":
						LoginRequestController.ShowPop(onComplete);
						break;
					default:
						Debug.LogError("Unknown rule action: " + action);
						onComplete();
						break;
				}
			});
		}
	}
}
