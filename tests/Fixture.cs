using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the host does: a fresh copy of the sample data, a reset engine and
/// the game's start object in the scene.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string Data;

	protected GameTest()
	{
		Data = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Data);
		foreach (string file in Directory.GetFiles(Path.Combine(Root(), "stubs", "data")))
			File.Copy(file, Path.Combine(Data, Path.GetFileName(file)));
		Driver.DataPath = Data;
		Driver.Reset();
		ClearStatics();
		Driver.Spawn<GameStart>();
		Driver.Frame();
	}

	static string Root([CallerFilePath] string self = null)
	{
		return Path.GetDirectoryName(Path.GetDirectoryName(self));
	}

	/// <summary>
	/// What a test leaves in the game's statics (queued dialogs, actions waiting for the network,
	/// the test-only paid store) would leak into the next one.
	/// </summary>
	static void ClearStatics()
	{
		QuavilixBillingManager.TestPaid = false;
		Static<System.Collections.IList>(typeof(AppHelper), "waitingForNetwork").Clear();
		Static<Queue<Action>>(typeof(CanvasNativeNotificationController), "pendingNotifications").Clear();
	}

	static T Static<T>(Type type, string field)
	{
		return (T)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	public void Dispose()
	{
		ClearStatics();
		Driver.Reset();
		Directory.Delete(Data, true);
	}

	protected JObject ReadJson(string file)
	{
		return JObject.Parse(File.ReadAllText(Path.Combine(Data, file)));
	}

	protected void WriteJson(string file, object value)
	{
		File.WriteAllText(Path.Combine(Data, file), JsonConvert.SerializeObject(value));
	}

	protected void Setting(string key, string value)
	{
		JObject settings = ReadJson("settings.json");
		settings[key] = value;
		WriteJson("settings.json", settings);
	}

	protected void Frames(int n = 1)
	{
		Driver.RunFrames(n);
	}

	protected void Seconds(float s)
	{
		Driver.RunSeconds(s);
	}

	protected void Click(string name, int index = -1)
	{
		Assert.True(Driver.Click(name, index), "no active object " + name);
		Driver.Frame();
	}

	protected void Back()
	{
		Driver.PressBack();
		Driver.Frame();
		Driver.Frame();
	}

	protected List<string> Logs
	{
		get { return Driver.Logs; }
	}

	protected string Tree()
	{
		return Driver.Tree();
	}

	protected bool Active(string name)
	{
		return GameObject.Find(name) != null;
	}

	protected void SignIn()
	{
		Singleton<SocialManager>.Instance.Login("test");
		Frames(5);
		Assert.True(SocialManager.IsLoggedIn);
	}
}
