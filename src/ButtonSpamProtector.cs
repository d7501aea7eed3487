/*
 * Gates repeated input. TimeCheck passes only when more than the interval in seconds has passed
 * since the previous check. ResumeCheck passes once at start and once after each Event_Resume.
 */
using UnityEngine;

public class ButtonSpamProtector
{
	
	float interval;
	System.DateTime time;
	int resumeCount = 1;
	
	// CONSTRUCTOR-----------------------------------
	
	public ButtonSpamProtector (float pInterval)
	{
		interval = pInterval;
		// A default DateTime is year 1, so the very first TimeCheck passes.
		time = new System.DateTime ();
	}
	
	public bool TimeCheck ()
	{
		bool returnValue = false;
		
		System.DateTime curTime = System.DateTime.Now;
		float deltaTime = ( float )( curTime - time ).TotalSeconds;
		if (deltaTime > interval) {
			returnValue = true;
		}		
		
		// The stored time is updated even when the check fails, so presses spaced closer than the
		// interval keep failing.
		time = curTime;
		
		return returnValue;
	}
	
	public bool ResumeCheck ()
	{
		bool returnValue = false;
		if (resumeCount > 0) {
			returnValue = true;
			resumeCount = 0;
		}		
		
		return returnValue;
	}
	
	public void Event_Suspend ()
	{
	}
	
	public void Event_Resume ()
	{
		Debug.Log (">> Resuming");
		resumeCount++;
	}
}
