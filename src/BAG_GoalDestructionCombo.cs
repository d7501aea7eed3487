/*
 * Grants the medal once the current shift's highest combo reaches comboLength; with the default 0,
 * any shift qualifies.
 */
using UnityEngine;

[AddComponentMenu("BagIt_Goals/Destruction Combo")]
public class BAG_GoalDestructionCombo : BAG_Goal
{
	public int comboLength = 0;	// length of combo
	
	
	//---------------------------------
	// goal interface methods
	
	public override bool MedalConditionsMet()
	{
		if (Managers.Game.currentShift.scoringRules.highestCombo >= comboLength)
		{
			return true;
		}
		return false;
	}
	
	public override GameObject GetMedalIcon()
	{
		return Settings.Gui.smashStreakMedalPrefab;
	}
}
