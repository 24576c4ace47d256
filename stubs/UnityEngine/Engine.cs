// Stands in for the Unity engine: this assembly (namespace UnityEngine) replaces it so the game's scripts run without Unity.
// Engine keeps the scene and does the engine's work: messages by reflection, coroutines, deferred destroys,
// cloning, and building scenes and prefabs from the scripts' fields (scene files are not written).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<GameObject> destroyQueue = new List<GameObject>();
		internal static List<Action> nextFrame = new List<Action>();
		internal static List<Action> loads = new List<Action>();
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static Dictionary<string, Type> sceneTypes = new Dictionary<string, Type>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags DeclaredMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Component Attach(GameObject go, Type type) { return Attach(go, (Component)Activator.CreateInstance(type, true)); }

		static Component Attach(GameObject go, Component c)
		{
			c.owner = go;
			go.parts.Add(c);
			components.Add(c);
			return c;
		}

		// Runs Awake / OnEnable / OnDisable for every component whose effective state changed.
		internal static void Sync(GameObject go)
		{
			foreach (var g in Walk(go))
				foreach (var c in g.parts.ToList())
					Sync(c);
		}

		internal static void Sync(Component c)
		{
			if (c.destroyed)
				return;
			bool active = c.gameObject.activeInHierarchy;
			if (active && !c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
				active = c.gameObject.activeInHierarchy;
			}
			bool want = active && c.Enabled;
			if (want != c.live)
			{
				c.live = want;
				Send(c, want ? "OnEnable" : "OnDisable");
			}
			if (!active)
				foreach (var co in coroutines.Where(co => co.owner == c))
					co.done = true;
		}

		static MethodInfo Method(Type type, string name)
		{
			MethodInfo m;
			if (methods.TryGetValue((type, name), out m))
				return m;
			for (var t = type; m == null && t != typeof(Component); t = t.BaseType)
				m = t.GetMethods(DeclaredMembers).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[(type, name)] = m;
		}

		internal static bool Send(Component c, string name, object arg = null)
		{
			var m = Method(c.GetType(), name);
			if (m == null)
				return false;
			try
			{
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static void SendMessage(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (var c in go.parts.ToList())
				received |= Send(c, name, arg);
			if (!received)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static IEnumerable<GameObject> SceneOrder()
		{
			return objects.Where(g => g.transform.parentTransform == null).SelectMany(Walk).Where(g => g.activeInHierarchy);
		}

		// The object, then its children's trees; children are listed once the caller has handled their parent.
		internal static IEnumerable<GameObject> Walk(GameObject go)
		{
			yield return go;
			foreach (var child in go.transform.children.ToList())
				foreach (var g in Walk(child.gameObject))
					yield return g;
		}

		// ---- Destroy (deferred to the end of the frame)

		internal static void Destroy(GameObject go)
		{
			if (go != null && !destroyQueue.Contains(go))
				destroyQueue.Add(go);
		}

		// Deactivating first runs OnDisable and stops the coroutines of everything below.
		static void DestroyNow(GameObject go)
		{
			if (go.destroyed)
				return;
			go.selfActive = false;
			Sync(go);
			foreach (var child in go.transform.children.ToList())
				DestroyNow(child.gameObject);
			foreach (var c in go.parts.ToList())
			{
				if (c.awoken)
					Send(c, "OnDestroy");
				c.destroyed = true;
				components.Remove(c);
			}
			go.transform.parent = null;
			go.destroyed = true;
			objects.Remove(go);
		}

		// ---- Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.gameObject.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext())
					co.done = true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				co.done = true;
			}
			if (co.done)
				return;
			co.wait = co.routine.Current;
			co.frame = Time.frameCount;
			var seconds = co.wait as WaitForSeconds;
			if (seconds != null)
				co.until = Time.time + seconds.seconds;
		}

		static bool Ready(Coroutine co)
		{
			if (co.done || co.wait is WaitForEndOfFrame || co.frame >= Time.frameCount)
				return false;
			var other = co.wait as Coroutine;
			var op = co.wait as AsyncOperation;
			return other != null ? other.done : op != null ? op.isDone : co.wait is WaitForSeconds ? Time.time + 0.0001f >= co.until : true;
		}

		// ---- One frame

		internal static void Frame()
		{
			Time.frameCount++;
			Input.backDown = Input.backPending;
			Input.backPending = false;
			var actions = nextFrame;
			nextFrame = new List<Action>();
			var due = loads;
			loads = new List<Action>();
			foreach (var load in due)
				load();
			foreach (var c in components.ToList())
				if (c.live && !c.started && c is MonoBehaviour)
				{
					c.started = true;
					Send(c, "Start");
				}
			// Unity runs FixedUpdate before Update, on its own fixed step, so zero or more times a
			// frame. Here it runs exactly once a frame, after every Update, and LateUpdate is
			// never sent.
			foreach (var c in components.ToList())
				if (c.live && c.started)
					Send(c, "Update");
			foreach (var c in components.ToList())
			{
				if (c.live && c.started)
					Send(c, "FixedUpdate");
				var animator = c as Animator;
				if (animator != null && c.live)
					animator.stateTime += Time.deltaTime;
			}
			foreach (var co in coroutines.ToList())
				if (Ready(co))
					Step(co);
			foreach (var a in actions)
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			foreach (var co in coroutines.ToList())
				if (!co.done && co.wait is WaitForEndOfFrame)
					Step(co);
			coroutines.RemoveAll(co => co.done);
			while (destroyQueue.Count > 0)
			{
				var go = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(go);
			}
			Input.backDown = false;
		}

		// ---- Instantiate: deep clone of the hierarchy, references inside it pointed at the clones

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original)
		{
			var go = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = Clone(go, null, map);
			root.name = go.name + "(Clone)";
			foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList())
				Repoint(c, map);
			Sync(root);
			return (Object)map[original];
		}

		static GameObject Clone(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { selfActive = src.selfActive, synthesized = src.synthesized };
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.parentTransform = parent;
			parent?.children.Add(go.transform);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			foreach (var c in src.parts.Where(c => !(c is Transform)))
			{
				// Unity's Instantiate copies only serialized fields and deep-copies their lists.
				// This copies every field shallowly, so a clone shares the original's lists and
				// other plain reference objects; only Object references and arrays are repointed
				// afterwards.
				var copy = (Component)memberwiseClone.Invoke(c, null);
				copy.awoken = copy.live = copy.started = false;
				map[c] = Attach(go, copy);
			}
			foreach (var child in src.transform.children)
				Clone(child.gameObject, go.transform, map);
			return go;
		}

		static void Repoint(Component c, Dictionary<object, object> map)
		{
			for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(DeclaredMembers))
				{
					var value = f.GetValue(c);
					object mapped;
					if (value is Object && map.TryGetValue(value, out mapped))
						f.SetValue(c, mapped);
					else if (value is Array)
					{
						var array = (Array)((Array)value).Clone();
						for (int i = 0; i < array.Length; i++)
							if (array.GetValue(i) != null && map.TryGetValue(array.GetValue(i), out mapped))
								array.SetValue(mapped, i);
						f.SetValue(c, array);
					}
				}
		}

		// ---- Scenes and prefabs built from the scripts' fields

		static Type SceneType(string name)
		{
			Type found;
			if (sceneTypes.TryGetValue(name, out found))
				return found;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = asm.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				// Where Unity loads a scene file, a scene here is the first MonoBehaviour type
				// that declares a string constant equal to the name. The result is cached per
				// name, null included.
				found = types.FirstOrDefault(t => typeof(MonoBehaviour).IsAssignableFrom(t)
					&& t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Any(f => f.IsLiteral && f.FieldType == typeof(string) && (string)f.GetRawConstantValue() == name));
				if (found != null)
					break;
			}
			return sceneTypes[name] = found;
		}

		internal static void LoadScene(string name)
		{
			var type = SceneType(name);
			if (type == null)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Build(type, name, false);
		}

		internal static GameObject LoadPrefab(string path)
		{
			var name = path.Substring(path.LastIndexOf('/') + 1);
			return Build(SceneType(name), name, true).gameObject;
		}

		// A new root holding a wired component of the type; messages run unless it is a template.
		internal static Component Build(Type type, string name, bool template, Action<Component> setup = null)
		{
			return new GameObject(name) { synthesized = true, template = template }.Add(type, setup);
		}

		internal static void Wire(Component c, List<Component> path)
		{
			path = path.Concat(new[] { c }).ToList();
			var types = new List<Type>();
			for (var t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				types.Insert(0, t);
			foreach (var f in types.SelectMany(t => t.GetFields(DeclaredMembers)))
			{
				if (!f.IsPublic)
					continue;
				var ft = f.FieldType;
				// Unity fills public fields from the saved scene. Here each field of a GameObject,
				// Component or AudioClip type gets a fresh object named after the field, and an
				// array field gets three, named with the field name plus 0, 1 and 2.
				if (ft.IsArray && Wirable(ft.GetElementType()))
				{
					var array = Array.CreateInstance(ft.GetElementType(), 3);
					for (int i = 0; i < 3; i++)
						array.SetValue(Make(c, ft.GetElementType(), f.Name + i, path), i);
					f.SetValue(c, array);
				}
				else if (Wirable(ft))
					f.SetValue(c, Make(c, ft, f.Name, path));
				else if (typeof(IList).IsAssignableFrom(ft) && ft.IsGenericType && !ft.IsInterface && f.GetValue(c) == null)
					f.SetValue(c, Activator.CreateInstance(ft));
			}
		}

		static bool Wirable(Type t)
		{
			return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || t == typeof(AudioClip);
		}

		static object Make(Component owner, Type type, string name, List<Component> path)
		{
			if (type == typeof(AudioClip))
				return new AudioClip { name = name };
			if (type == typeof(GameObject) && (name == "ScreenHolder" || name == "RootElement"))
				return Root(owner.gameObject);
			// A field whose type is already on the wiring path gets that component instead of a
			// new one, so two scripts that refer to each other do not recurse forever.
			var onPath = path.FirstOrDefault(p => p.GetType() == type);
			if (onPath != null)
				return onPath;
			var go = new GameObject(name) { synthesized = true };
			// A name containing Prefab gives a parentless template, inactive like a prefab asset;
			// any other object becomes a child of the owner.
			if (name.Contains("Prefab"))
				go.template = true;
			else
				go.transform.parent = owner.transform;
			if (type == typeof(GameObject))
				return go;
			if (type == typeof(Transform))
				return go.transform;
			var c = Attach(go, type);
			Wire(c, path);
			return c;
		}

		static GameObject Root(GameObject go)
		{
			while (go.transform.parentTransform != null)
				go = go.transform.parentTransform.gameObject;
			return go;
		}

		// ---- Reset

		internal static void Clear()
		{
			// OnDisable/OnDestroy may create objects (a Singleton looked up again); those go too.
			for (int pass = 0; pass < 5 && objects.Count > 0; pass++)
				foreach (var go in objects.Where(g => g.transform.parentTransform == null).ToList())
					DestroyNow(go);
			foreach (var go in objects)
				go.destroyed = true;
			foreach (var c in components)
				c.destroyed = true;
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			nextFrame.Clear();
			loads.Clear();
			assets.Clear();
			Time.frameCount = 0;
			Input.backDown = Input.backPending = false;
			Random.rng = new System.Random(1);
		}
	}
}
