// Part of the Unity engine stand-in: assets; a prefab is a template built from the script named by the path's last part, a sprite is a blank placeholder.
namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			Object asset;
			if (!Engine.assets.TryGetValue(path, out asset))
				asset = Engine.assets[path] = Engine.LoadPrefab(path);
			return asset;
		}

		public static T Load<T>(string path) where T : Object, new() { return new T { name = path }; }

		public static void UnloadUnusedAssets()
		{
		}
	}
}
