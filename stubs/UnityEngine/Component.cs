// Part of the Unity engine stand-in: a part attached to a GameObject.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken, live, started;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		internal virtual bool Enabled { get { return true; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
	}
}
