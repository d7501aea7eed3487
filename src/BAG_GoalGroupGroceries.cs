using UnityEngine;

[AddComponentMenu("BagIt_Goals/Group Groceries")]
public class BAG_GoalGroupGroceries : BAG_Goal
{
	[HideInInspector]
	public bool useCustomGroup = false;		// must be set in inspector by user
	[HideInInspector]
	public Group predefinedGroup;			// must be set in inspector by user
	[HideInInspector]
	public int selectedGroup = 0;
	[HideInInspector]
	public Group customGroup;
	
	/// <summary>
	/// Public so the state survives after the shift, since nothing in this class sets it.
	/// </summary>
	public bool wasAchieved = false;		// needed to save state as the variable that tracks the goal may not exist after a shift ends..
	
	//---------------------------------
	// goal interface methods
	
	public override bool MedalConditionsMet()
	{
		return wasAchieved;
	}
	
	public override GameObject GetMedalIcon()
	{
		return Settings.Gui.groupingMedalPrefab;
	}

}
