/*
 * Holds one named analytics event with optional string parameters until Flush sends it through
 * AnalyticsManager.LogFlurryEvent and clears it.
 */
using System.Collections.Generic;

public class AnalyticsLogEvent
{
	public string name;
	public Dictionary<string, string> parameters;

	public AnalyticsLogEvent(string pName, Dictionary<string, string> pParameters)
	{
		name = pName;
		// Copies the caller's entries so later changes to that dictionary don't alter this event.
		parameters = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> pair in pParameters)
		{
			parameters.Add(pair.Key, pair.Value);
		}
	}

	public AnalyticsLogEvent(string pName)
	{
		name = pName;
		parameters = null;
	}

	public void Flush()
	{
		if (parameters != null)
			AnalyticsManager.LogFlurryEvent(name, parameters);
		else
			AnalyticsManager.LogFlurryEvent(name);
		// After Flush the name and parameters are cleared.
		Dispose();
	}

	/// <summary>
	/// Sums the character counts of the name and of each key and value. For example, name "Tap"
	/// with {"a": "bc"} gives 3 + 1 + 2 = 6.
	/// </summary>
	public int CalculateSize()
	{
		int size = 0;
		//AnalyticsLogEvent obj size
		size += 0;
		//name
		size += name.Length;
		//parameters
		if (parameters != null)
		{
			foreach (KeyValuePair<string, string> pair in parameters)
			{
				//key
				size += pair.Key.Length;
				//value
				size += pair.Value.Length;
			}
		}
		return size;
	}

	public void Dispose()
	{
		name = null;
		if (parameters != null)
			parameters.Clear();
		parameters = null;
	}

	public override string ToString()
	{
		return "Name: " + name + "\n" +
			"Parameters: " + parameters.Count;
	}
}
