// The start: does Unity's part. Sets the data folder, puts the game's start object in the scene,
// then runs commands (from a file or standard input, one a line) as a player and the scenes would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

public class Program
{
	// Runs the coroutines that a called method returns.
	public class Runner : MonoBehaviour
	{
	}

	/// <summary>
	/// Used only to find a game method by name for "message". NonPublic lets private message
	/// handlers count, and DeclaredOnly stops a type's inherited methods from being listed again
	/// under that type.
	/// </summary>
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
	/// <summary>
	/// DeclaredOnly makes Set look at one type at a time, so Set walks the base types itself.
	/// </summary>
	const BindingFlags Public = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
	/// <summary>
	/// Find searches the game's assembly first, then the engine stub's.
	/// </summary>
	static readonly Assembly game = typeof(GameStart).Assembly, engine = typeof(Driver).Assembly;
	/// <summary>
	/// Created as a "Host" object on the first call that returns a coroutine, then reused.
	/// </summary>
	static Runner runner;

	public static void Main(string[] args)
	{
		// "--data" takes the next argument as the folder; any other argument is the command file,
		// and the last one wins. With no file, commands come from standard input.
		string data = "stubs/data", file = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data")
				data = args[++i];
			else
				file = args[i];
		}
		Driver.DataPath = Path.GetFullPath(data);
		Driver.Reset();
		// One frame runs before the first command so the start object's setup has happened, as in
		// a scene's first frame.
		Driver.Spawn<GameStart>();
		Driver.Frame();
		TextReader input = file == null ? Console.In : new StreamReader(file);
		string line;
		while ((line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			// Echoed before running so each command's output follows it.
			Console.WriteLine("> " + line);
			if (line == "quit")
				break;
			// An error stops only this line; the script goes on with the next one.
			try
			{
				Run(Split(line));
			}
			catch (Exception e)
			{
				// Reflection wraps what a called method throws, so this unwraps it to show the
				// game's own message.
				if (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				Console.WriteLine("error: " + e.Message);
			}
		}
	}

	static void Run(string[] a)
	{
		// Commands that end with break advance one frame after acting. The ones that return (set,
		// net, pause, android, wait, tree) do not.
		switch (a[0])
		{
			case "load":
				Application.LoadLevelAdditive(a[1]);
				break;
			case "add":
				Type type = Find(a[1]);
				string name = null;
				var fields = new List<string[]>();
				foreach (string s in a.Skip(2))
				{
					// Splits at the first '=' only, so "text=a=b" sets text to "a=b". A "name=..."
					// word names the object instead of setting a field.
					string[] kv = s.Split('=', 2);
					if (kv[0] == "name")
						name = kv[1];
					else
						fields.Add(kv);
				}
				Driver.Spawn(type, name, c => { foreach (string[] kv in fields) Set(type, () => c, kv[0], kv[1]); });
				break;
			case "call":
				Call(a);
				break;
			case "set":
				// The member is after the last dot, so "Outer.Inner.field" gives type
				// "Outer.Inner", which Find tries as a nested type.
				int dot = a[1].LastIndexOf('.');
				Type t = Find(a[1].Substring(0, dot));
				Set(t, () => Target(t), a[1].Substring(dot + 1), a[2]);
				return;
			case "click":
				if (!Driver.Click(a[1], a.Length > 2 ? int.Parse(a[2]) : -1))
					Console.WriteLine("no such object");
				break;
			case "message":
				GameObject go = GameObject.Find(a[1]);
				if (go == null)
					Console.WriteLine("no such object");
				else if (a.Length > 3)
				{
					// The argument takes the type of the game's one-argument method of that name.
					Type pt = game.GetTypes().SelectMany(x => x.GetMethods(All)).FirstOrDefault(m => m.Name == a[2] && m.GetParameters().Length == 1)?.GetParameters()[0].ParameterType;
					go.SendMessage(a[2], Convert(a[3], pt ?? typeof(object)));
				}
				else
					go.SendMessage(a[2]);
				break;
			case "back":
				Driver.PressBack();
				break;
			case "net":
				Driver.SetNetwork(a[1] == "on");
				return;
			case "pause":
				Driver.SetPaused(a[1] == "on");
				return;
			case "android":
				Driver.SetAndroidAnswer(a[1], bool.Parse(a[2]));
				return;
			case "wait":
				Driver.RunSeconds(float.Parse(a[1], CultureInfo.InvariantCulture));
				return;
			case "tree":
				Console.WriteLine(Driver.Tree().TrimEnd());
				return;
			default:
				throw new Exception("unknown command " + a[0]);
		}
		Driver.Frame();
	}

	static void Call(string[] a)
	{
		int dot = a[1].LastIndexOf('.');
		Type t = Find(a[1].Substring(0, dot));
		string name = a[1].Substring(dot + 1);
		string[] args = a.Skip(2).ToArray();
		// Of the overloads that take this many arguments, string parameters last: "5" is an int first.
		foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).Where(m => m.Name == name)
			.OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string))))
		{
			// Overloads are tried in turn, and ties keep reflection's order. The first one whose
			// arguments convert is invoked and no other, even if it throws.
			object[] values = Arguments(m, args);
			if (values == null)
				continue;
			object result = m.Invoke(m.IsStatic ? null : Target(t), values);
			// A returned coroutine is started on the Runner rather than printed.
			if (result is IEnumerator e)
				(runner ??= Driver.Spawn<Runner>("Host")).StartCoroutine(e);
			else if (m.ReturnType != typeof(void))
				Console.WriteLine("= " + Show(result));
			return;
		}
		throw new Exception("no " + a[1] + " taking " + args.Length + " arguments");
	}

	// The words fill the parameters in order; a delegate parameter gets a callback that prints; a missing
	// optional parameter its default. Null when the words do not fit.
	static object[] Arguments(MethodInfo m, string[] words)
	{
		ParameterInfo[] ps = m.GetParameters();
		object[] values = new object[ps.Length];
		int k = 0;
		try
		{
			// A delegate parameter takes no word: for m(int a, Action done) with words ["3"],
			// values become [3, callback] and k ends at 1.
			for (int i = 0; i < ps.Length; i++)
			{
				Type pt = ps[i].ParameterType;
				if (typeof(Delegate).IsAssignableFrom(pt))
					values[i] = Callback(pt, m.Name);
				else if (k < words.Length)
					values[i] = Convert(words[k++], pt);
				else if (ps[i].IsOptional)
					values[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
				else
					return null;
			}
		}
		catch (Exception)
		{
			return null;
		}
		// Leftover words reject the overload, so "call X.m 1 2" never reaches a one-parameter m.
		return k == words.Length ? values : null;
	}

	static Delegate Callback(Type type, string method)
	{
		MethodInfo invoke = type.GetMethod("Invoke");
		// The lambda takes the delegate's own parameters, boxes each one and passes them with the
		// method name to Called. An Action<bool> callback for Login prints "callback Login(true)".
		ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
		Expression body = Expression.Call(typeof(Program).GetMethod(nameof(Called), BindingFlags.NonPublic | BindingFlags.Static), Expression.Constant(method),
			Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
		// A delegate with a return value gets its return type's default after the print.
		if (invoke.ReturnType != typeof(void))
			body = Expression.Block(body, Expression.Default(invoke.ReturnType));
		return Expression.Lambda(type, body, ps).Compile();
	}

	static void Called(string method, object[] args)
	{
		Console.WriteLine("callback " + method + "(" + string.Join(", ", args.Select(Show)) + ")");
	}

	static void Set(Type t, Func<object> target, string name, string value)
	{
		// At each level the field is checked before the property, and a property counts only with
		// a public setter. target is called only for instance members, so statics need no live
		// object.
		for (Type b = t; b != null; b = b.BaseType)
		{
			// Public members only, as a scene or an inspector would set them.
			FieldInfo f = b.GetField(name, Public);
			PropertyInfo p = b.GetProperty(name, Public);
			if (f != null)
			{
				f.SetValue(f.IsStatic ? null : target(), Convert(value, f.FieldType));
				return;
			}
			if (p != null && p.GetSetMethod() != null)
			{
				p.SetValue(p.GetSetMethod().IsStatic ? null : target(), Convert(value, p.PropertyType));
				return;
			}
		}
		throw new Exception("no settable " + t.Name + "." + name);
	}

	// The Singleton's instance; for other types the live object of that type, if any.
	static object Target(Type t)
	{
		bool single = false;
		// A type is a Singleton when any type in its base chain is built from Singleton`1.
		for (Type b = t; b != null; b = b.BaseType)
			single |= b.IsGenericType && b.GetGenericTypeDefinition() == game.GetType("Singleton`1");
		object o = single ? null : typeof(Object).GetMethods().First(m => m.Name == "FindObjectOfType" && m.IsGenericMethod && m.GetParameters().Length == 0)
			.MakeGenericMethod(t).Invoke(null, null);
		// Also reached when no live object is found, so a non-singleton without one ends in the
		// Singleton lookup too.
		return o ?? game.GetType("Singleton`1").MakeGenericType(t).GetProperty("Instance").GetValue(null);
	}

	static Type Find(string name)
	{
		// "A.B" is first tried as the nested type A+B in the game. Otherwise the first type with
		// that simple name is used, game before engine.
		Type t = game.GetType(name.Replace('.', '+')) ?? game.GetTypes().Concat(engine.GetTypes()).FirstOrDefault(x => x.Name == name);
		return t ?? throw new Exception("no type " + name);
	}

	static object Convert(string s, Type t)
	{
		// Order matters: "null" gives null only for reference types, and a string parameter takes
		// the word as-is before the JSON check, so "{x}" stays text.
		t = Nullable.GetUnderlyingType(t) ?? t;
		if (s == "null" && !t.IsValueType)
			return null;
		if (t == typeof(string))
			return s;
		if (t.IsEnum)
			return Enum.Parse(t, s, true);
		// JSON for an object parameter becomes a Dictionary<string, object>.
		if (s.StartsWith("{") || s.StartsWith("["))
			return JsonConvert.DeserializeObject(s, t == typeof(object) ? typeof(Dictionary<string, object>) : t);
		if (t.IsArray)
		{
			// Each comma-separated item converts on its own, so "1,2,3" for int[] gives three
			// ints.
			string[] items = s.Split(',');
			Array array = Array.CreateInstance(t.GetElementType(), items.Length);
			for (int i = 0; i < items.Length; i++)
				array.SetValue(Convert(items[i], t.GetElementType()), i);
			return array;
		}
		if (t == typeof(object))
		{
			// The guess tries int, then float, then bool: "7" is int 7, "2.5" is float 2.5, "True"
			// is true, and anything else stays a string.
			if (int.TryParse(s, out int n))
				return n;
			if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
				return f;
			return bool.TryParse(s, out bool b) ? b : s;
		}
		return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	static string Show(object o)
	{
		// A destroyed Unity object compares false, so it shows as null rather than by name.
		if (o == null || o is Object u && !u)
			return "null";
		// Strings are checked before IEnumerable, since a string would otherwise print as a list
		// of characters.
		if (o is string s)
			return s;
		if (o is bool b)
			return b ? "true" : "false";
		if (o is Object obj)
			return obj.name;
		if (o is IEnumerable e)
			return "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]";
		return System.Convert.ToString(o, CultureInfo.InvariantCulture);
	}

	// Words split at spaces; quotes group words (and are dropped), a JSON object or list stays one word.
	static string[] Split(string line)
	{
		var words = new List<string>();
		var word = new StringBuilder();
		bool quoted = false, started = false;
		int depth = 0;
		foreach (char c in line)
		{
			// A quote toggles quoting even inside braces, and braces inside quotes do not change
			// depth.
			if (c == '"')
				quoted = !quoted;
			else if (!quoted && (c == '{' || c == '['))
				depth++;
			else if (!quoted && (c == '}' || c == ']'))
				depth--;
			if (char.IsWhiteSpace(c) && !quoted && depth == 0)
			{
				if (started)
					words.Add(word.ToString());
				word.Clear();
				started = false;
				continue;
			}
			// A quote still starts a word, so "" yields an empty word.
			started = true;
			// Quotes inside JSON are kept: call A.b "two words" {"k": 1} splits into call, A.b,
			// two words and {"k": 1}.
			if (c != '"' || depth > 0)
				word.Append(c);
		}
		if (started)
			words.Add(word.ToString());
		return words.ToArray();
	}
}
