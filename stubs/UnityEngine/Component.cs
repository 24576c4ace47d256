// Part of the Unity engine stand-in: a part attached to a GameObject.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken, live, started;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		internal virtual bool Enabled { get { return true; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
	}
}
