/*
 * Sets a one-way flag when a finished bag reaches the fullness threshold, so one qualifying bag
 * earns the medal for the shift. OnEnable clears the flag and subscribes; OnDisable unsubscribes.
 */
using UnityEngine;

[AddComponentMenu("BagIt_Goals/Single Bag Fullness")]
public class BAG_GoalSingleBagFullness : BAG_Goal
{
	public float bagFullnessThreshold = 60;	// percentage of the bag that the goal requires
	
	private bool wasAchieved = false;
	
	//---------------------------------
	// lifecycle methods
	
	void OnEnable()
	{
		wasAchieved = false;
		Managers.Events.AddListener( OnBagFinished, EventKind.EventBagFinished );
	}
	
	void OnDisable()
	{
		Managers.Events.RemoveListener( OnBagFinished, EventKind.EventBagFinished );
	}
	
	//---------------------------------
	// event handling methods
	
	private void OnBagFinished( EventBase evt )
	{
		BagData bag = (BagData)evt.userInfo;
		
		// Uses >=, so a bag at exactly 60 meets the default threshold; later bags below it never
		// clear the flag.
		if (bag.fullnessPercent >= bagFullnessThreshold)
		{
			wasAchieved = true;
		}
	}
	
	
	
	//---------------------------------
	// goal interface methods
	
	public override bool MedalConditionsMet()
	{
		return wasAchieved;
	}
	
	public override GameObject GetMedalIcon()
	{
		return Settings.Gui.bagFullnessMedalPrefab;
	}
	
	public override string GetFailMessage()
	{
		// An empty failMessage falls back to this key, and the assignment persists for later
		// calls.
		if (failMessage == string.Empty)
		{
			failMessage = "GamePlay.Goals.SingleBagFullness.Fail";
		}
		return LanguageManager.String_TryGetValue(failMessage).Replace("<FULLNESS_VALUE>", bagFullnessThreshold.ToString());
	}
}
