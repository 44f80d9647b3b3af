/*
 * Log takes a string and discards it, since its body is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class UtilDebug : MonoBehaviour
{
	public static void Log(string str)
	{
	}

}
