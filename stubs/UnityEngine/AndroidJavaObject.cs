// Part of the Unity engine stand-in: a Java object on the device; calls are logged, bool answers come from the driver.
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public void Call(string methodName, params object[] args)
		{
			Driver.Log(("Android " + methodName + " " + string.Join(" ", args.Select(a => Convert.ToString(a)))).TrimEnd());
		}

		public T Call<T>(string methodName, params object[] args)
		{
			Call(methodName, args);
			bool answer;
			return (T)(object)(Driver.androidAnswers.TryGetValue(methodName, out answer) && answer);
		}

		public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(); }
	}
}
