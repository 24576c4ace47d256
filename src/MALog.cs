using UnityEngine;

/// <summary>
/// Error reports, written to the log.
/// </summary>
public static class MALog
{
	public static void ReportError(string message, string detail, LogType type)
	{
		Debug.LogError(type + ": " + message + " (" + detail + ")");
	}
}
