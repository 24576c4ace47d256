// Part of the Unity engine stand-in: base of every engine object, with Unity's null rules (a destroyed object equals null).
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public string name { get; set; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		/// <summary>
		/// In Unity a destroyed object's Equals(null) is true. This compares references only, so it
		/// gives false.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(GameObject obj) { Engine.Destroy(obj); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }

		public static T FindObjectOfType<T>() { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>()
		{
			return Engine.components.Where(c => c is T && c.gameObject.activeInHierarchy).Cast<T>().ToArray();
		}
	}
}
