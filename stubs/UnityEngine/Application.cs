// Part of the Unity engine stand-in: scene loading (scenes are built from their scripts), URLs, network state, data folder.
namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string persistentDataPath { get { return Driver.DataPath; } }

		public static NetworkReachability internetReachability
		{
			get { return Driver.networkOn ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		public static void LoadLevelAdditive(string name) { Engine.LoadScene(name); }

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			var op = new AsyncOperation();
			Engine.loads.Add(() =>
			{
				Engine.LoadScene(name);
				op.isDone = true;
			});
			return op;
		}

		public static void OpenURL(string url) { Driver.Log("OpenURL " + url); }
	}
}
