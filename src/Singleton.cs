using UnityEngine;

/// <summary>
/// The one live T in the scene; Instance creates a GameObject holding T when there is none.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance
	{
		get
		{
			// Unity's null check: a destroyed instance counts as missing and is looked up again.
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
				if (instance == null)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Never creates the instance.
	/// </summary>
	public static bool InstanceExists
	{
		get { return instance != null || FindObjectOfType<T>() != null; }
	}
}

/// <summary>
/// The same instance, seen through its interface.
/// </summary>
public class Singleton<T, I> : Singleton<T> where T : MonoBehaviour, I
{
	public new static I Instance
	{
		get { return Singleton<T>.Instance; }
	}
}
