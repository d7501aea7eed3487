/*
 * Keeps static lists of timestamped messages, started lazily by the first log. On stop it writes
 * each entry's time since the first entry and since the previous one, both to the console and to a
 * server file named after the device and the start time.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DebugUtils
{
	static List<System.DateTime> times;
	static List<string> messages;
	
	public static void TimeLog_Start()
	{
		times = new List<System.DateTime>();
		messages = new List<string>();
		
		TimeLog_Log("START");
	}
	
	public static void TimeLog_Log(string pMessage)
	{
		if(times == null)
		{
			TimeLog_Start();
		}
		
		times.Add(System.DateTime.Now);
		messages.Add(pMessage);
	}
	
	public static void TimeLog_Stop()
	{
		string results = string.Empty;
		// The lists are not cleared, so a second stop reports every earlier entry again plus
		// another STOP.
		if(times.Count > 0)
		{
			TimeLog_Log("STOP");
			
			System.DateTime first = times[0];
			// last starts at the first entry, so the first row shows 0 for both deltas.
			System.DateTime last = times[0];
			for(int i = 0; i < times.Count; i++)
			{
				System.TimeSpan delta = times[i].Subtract(first);
				System.TimeSpan sectionDelta = times[i].Subtract(last);
				results += "Since Start: " + delta.TotalMilliseconds + " ";
				results += "Delta: " + sectionDelta.TotalMilliseconds + " ";
				results += messages[i];
				results += "\n";
				
				last = times[i];
			}
			
			Debug.Log(results);
			ServerUtils.TextFile_Save("TimeTrial_" + SystemInfo.deviceUniqueIdentifier + " " + first.Hour + "_" + first.Minute + "_" + first.Second, results);
		}
	}
}
