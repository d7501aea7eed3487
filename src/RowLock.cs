/*
 * Makes a locked row's button open the matching pack-unlock popup, which is given the number of
 * collectibles still needed.
 */
using UnityEngine;

public class RowLock : MonoBehaviour
{
	private int neededCollectibles;
	
	void Start()
	{
		// The tap handler is hooked only in the pack-unlock build, or in the game-unlock build
		// once the game is unlocked; otherwise taps do nothing.
		if(BuildSettings.BuildVariant == HVBuildVariant.PackUnlock || 
			(BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && MoneyManager.GameUnlock_IsUnlocked()))
		{
			UIButton3D button = GetComponentInChildren<UIButton3D>();
			if(button != null)
			{
				button.SetInputDelegate(LockInputDelegate);
			}
		}
		
	}
	
	public void SetNeededCollectibles(int unlockValue)
	{
		neededCollectibles = unlockValue;
	}
	
	private void LockInputDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Only pack ids 2 and 3 have a popup; any other pack ignores the tap.
			switch(Managers.Game.currentShiftPack.id)
			{
			case 2 : //rampages
					PopupManager.Popup_PackUnlock_RampageLevelsLocked(neededCollectibles, null);
					break;
			case 3 : //puzzles
					PopupManager.Popup_PackUnlock_PuzzleLevelsLocked(neededCollectibles, null);
					break;		
			}
		}
	}
}
