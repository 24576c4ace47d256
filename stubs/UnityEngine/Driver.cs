// Part of the Unity engine stand-in: the driver the host and the tests use to run frames, click, press back and look at the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// No overview for this file.
	/// </summary>
	public static class Driver
	{
		internal static Dictionary<string, bool> androidAnswers = new Dictionary<string, bool>();
		internal static bool networkOn = true;

		public static string DataPath { get; set; }
		public static List<string> Logs { get; } = new List<string>();

		public static void Log(string line)
		{
			Logs.Add(line);
			Console.WriteLine(line);
		}

		public static void Reset()
		{
			Engine.Clear();
			Logs.Clear();
			androidAnswers.Clear();
			networkOn = true;
			PlayerPrefs.Load();
		}

		public static void Frame() { Engine.Frame(); }

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				Engine.Frame();
		}

		public static void RunSeconds(float s) { RunFrames((int)Math.Ceiling(s / 0.02 - 0.001)); }

		public static void NextFrame(Action a) { Engine.nextFrame.Add(a); }

		public static T Spawn<T>(string name = null, Action<T> setup = null) where T : Component
		{
			return (T)Spawn(typeof(T), name, setup == null ? null : (Action<Component>)(c => setup((T)c)));
		}

		public static Component Spawn(Type type, string name = null, Action<Component> setup = null)
		{
			return Engine.Build(type, name ?? type.Name, false, setup);
		}

		public static bool Click(string name, int index = -1)
		{
			var all = Engine.SceneOrder().Where(g => g.name == name).ToList();
			if (index < 0)
				index += all.Count;
			if (index < 0 || index >= all.Count)
				return false;
			// Unity sends these messages only to an object whose collider is under the pointer.
			// Here the object is picked by name among the active ones, index -1 picks the last,
			// and colliders are ignored.
			foreach (var c in all[index].parts.ToList())
				Engine.Send(c, "OnMouseDown");
			foreach (var c in all[index].parts.ToList())
				Engine.Send(c, "OnMouseUpAsButton");
			return true;
		}

		public static void PressBack() { Input.backPending = true; }
		public static void SetNetwork(bool on) { networkOn = on; }
		public static void SetAndroidAnswer(string method, bool value) { androidAnswers[method] = value; }

		public static void SetPaused(bool paused)
		{
			foreach (var c in Engine.components.ToList())
				if (c.awoken && c.gameObject.activeInHierarchy)
					Engine.Send(c, "OnApplicationPause", paused);
		}

		public static string Tree()
		{
			var text = new StringBuilder();
			foreach (var go in Engine.SceneOrder())
			{
				int depth = 0;
				for (var t = go.transform.parentTransform; t != null; t = t.parentTransform)
					depth++;
				text.Append(new string(' ', depth * 2)).Append(go.name);
				foreach (var c in go.parts)
				{
					var p = c.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
					if (p != null && p.PropertyType == typeof(string) && p.GetValue(c) != null)
						text.Append(" \"").Append(p.GetValue(c)).Append('"');
					var sprite = (c as SpriteRenderer)?.sprite;
					if (sprite != null)
						text.Append(" [").Append(sprite.name).Append(']');
				}
				text.Append('\n');
			}
			return text.ToString();
		}
	}
}
