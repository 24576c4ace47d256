// Part of the Unity engine stand-in: logging, into the driver's log.
using System;

namespace UnityEngine
{
	public enum LogType { Exception }

	public static class Debug
	{
		public static void Log(object message) { Driver.Log(Convert.ToString(message)); }
		public static void LogError(object message) { Driver.Log("Error: " + message); }
		public static void LogException(Exception exception) { Driver.Log("Exception: " + exception); }
	}
}
