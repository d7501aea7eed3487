// Stand-in for the Flurry analytics SDK: sessions and events are kept in memory and logged.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	/// Stand-in only: the session open now (its key), and every event logged.
	public static string sessionKey;
	public static readonly List<string> events = new List<string>();

	public static void onStartSession(string apiKey)
	{
		sessionKey = apiKey;
		Debug.Log("Flurry: session started");
	}

	public static void onEndSession()
	{
		sessionKey = null;
		Debug.Log("Flurry: session ended");
	}

	public static void logEvent(string eventName)
	{
		events.Add(eventName);
		Debug.Log("Flurry: " + eventName);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		events.Add(eventName);
		Debug.Log("Flurry: " + eventName + " (" + parameters.Count + " parameters)");
	}
}
