// Part of the Unity engine stand-in: an object in the scene holding components and children.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> parts = new List<Component>();
		internal bool selfActive = true, template, synthesized;

		public Transform transform { get; private set; }
		public bool activeSelf { get { return selfActive; } }

		internal bool activeInHierarchy
		{
			get
			{
				var p = transform.parentTransform;
				return !destroyed && selfActive && (p == null ? !template : p.gameObject.activeInHierarchy);
			}
		}

		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			transform = (Transform)Engine.Attach(this, typeof(Transform));
		}

		public void SetActive(bool value)
		{
			if (selfActive == value)
				return;
			selfActive = value;
			Engine.Sync(this);
		}

		public T AddComponent<T>() where T : Component { return (T)Add(typeof(T)); }

		// A synthesized object stands in for what the scene would have held, so a part added to it is wired;
		// setup runs before Awake/OnEnable.
		internal Component Add(Type type, Action<Component> setup = null)
		{
			int before = transform.children.Count;
			var c = Engine.Attach(this, type);
			if (synthesized)
				Engine.Wire(c, new List<Component>());
			setup?.Invoke(c);
			Engine.Sync(c);
			foreach (var child in transform.children.Skip(before).ToList())
				Engine.Sync(child.gameObject);
			return c;
		}

		public T GetComponent<T>() { return FoundOrAdded(parts.OfType<T>().FirstOrDefault()); }

		internal T GetComponentInChildren<T>() { return FoundOrAdded(Engine.Walk(this).SelectMany(g => g.parts.OfType<T>()).FirstOrDefault()); }

		/// <summary>
		/// Unlike Unity, where a missing component gives null, a synthesized object gets the
		/// missing component added and returns it.
		/// </summary>
		T FoundOrAdded<T>(T found) { return found != null || !synthesized ? found : (T)(object)Add(typeof(T)); }

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value); }

		/// <summary>
		/// Unity treats a name containing '/' as a path; here only an exact name matches.
		/// </summary>
		public static GameObject Find(string name) { return Engine.SceneOrder().FirstOrDefault(g => g.name == name); }
	}
}
