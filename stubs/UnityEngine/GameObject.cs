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

		public bool activeInHierarchy
		{
			get
			{
				var p = transform.parentTransform;
				return !destroyed && selfActive && (p == null ? !template : p.gameObject.activeInHierarchy);
			}
		}

		internal bool InScene
		{
			get { var p = transform.parentTransform; return p == null ? !template : p.gameObject.InScene; }
		}

		public GameObject() : this("New Game Object")
		{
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

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) { return Add(type, false); }

		// A synthesized object stands in for what the scene would have held, so a missing part is added, wired.
		internal Component Add(Type type, bool wire)
		{
			int before = transform.children.Count;
			var c = Engine.Attach(this, type);
			if (wire)
				Engine.Wire(c, new List<Component>());
			Engine.Sync(c);
			foreach (var child in transform.children.Skip(before).ToList())
				Engine.Sync(child.gameObject);
			return c;
		}

		public T GetComponent<T>()
		{
			var found = parts.OfType<T>().FirstOrDefault();
			return found != null || !synthesized || !Engine.Addable(typeof(T)) ? found : (T)(object)Add(typeof(T), true);
		}

		public T GetComponentInChildren<T>()
		{
			var found = Find<T>(this);
			return found != null || !synthesized || !Engine.Addable(typeof(T)) ? found : (T)(object)Add(typeof(T), true);
		}

		static T Find<T>(GameObject go)
		{
			var found = go.parts.OfType<T>().FirstOrDefault();
			foreach (var child in go.transform.children)
				if (found == null)
					found = Find<T>(child.gameObject);
			return found;
		}

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true); }

		public static GameObject Find(string name) { return Engine.SceneOrder().FirstOrDefault(g => g.name == name); }
	}
}
