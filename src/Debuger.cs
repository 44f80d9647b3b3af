using UnityEngine;

/// <summary>
/// Development log switch: Log prints through Debug.Log only while EnableLog is set.
/// </summary>
public class Debuger
{
	public static bool EnableLog = false;

	public static void Log(object message)
	{
		if (EnableLog) {
			Debug.Log(message);
		}
	}
}
