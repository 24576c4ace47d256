// Stand-in for the Android Native plug-in's singleton base: finds the live T object, else creates one.
using UnityEngine;

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T instance
	{
		get
		{
			T found = FindObjectOfType<T>();
			if (found == null)
				found = new GameObject(typeof(T).Name).AddComponent<T>();
			return found;
		}
	}
}
