// Part of the Unity engine stand-in: assets; a prefab is a template built from the script named by the path's last part, other assets are blank placeholders.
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

		public static T Load<T>(string path) where T : Object
		{
			Object asset;
			var key = typeof(T).Name + ":" + path;
			if (typeof(T) != typeof(Sprite) && typeof(T) != typeof(AudioClip) && typeof(T) != typeof(Texture2D))
				return Load(path) as T;
			if (!Engine.assets.TryGetValue(key, out asset))
				asset = Engine.assets[key] = typeof(T) == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)System.Activator.CreateInstance(typeof(T));
			asset.name = path;
			return (T)asset;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}
}
