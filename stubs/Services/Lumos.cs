// Plain stand-in for the analytics service: each event is printed instead of sent.
using UnityEngine;

public static class Lumos
{
	public static void Event(string szName)
	{
		Debug.Log("Lumos event: " + szName);
	}

	public static void Event(string szName, float fValue)
	{
		Debug.Log("Lumos event: " + szName + " = " + fValue);
	}
}
