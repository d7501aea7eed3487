using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Breaks of matching groceries are counted, and the goal ends the shift while the count is still
/// short of the target.
/// </summary>
[AddComponentMenu("BagIt_Goals/Break Groceries")]
public class BAG_GoalBreakGrocery : BAG_Goal
{
	public GroceryType groceryToBreak = GroceryType.NONE;			// eligible grocery to break
	public int numBrokenGroceries = 5;								// how many groceries must be broken to satisfy this goal
	public bool shouldTargetsGlow = false;							// boolean to determine if the targeted grocery should glow
	public GroceryType groceryToBreak2 = GroceryType.NONE;			// 2nd eligible grocery to break
	public Color glowColor = Color.red;								// color for glow
	
	private int brokenGroceryCount;									// how many target groceries have been broken by the user
	
	
	
	//---------------------------------
	// lifecycle methods
	
	void OnEnable()
	{
		// initialize counter
		brokenGroceryCount = 0;
		
		// subscribe to grocery broken events
		Managers.Events.AddListener( OnGroceryBroken, EventKind.EventGroceryBroken );
		
		// subscribe to additional events if groceries should glow
		if (shouldTargetsGlow)
		{
			// Listeners are only added when shouldTargetsGlow is set, so changing that flag while
			// enabled would unbalance OnDisable.
			Managers.Events.AddListener( OnGrocerySpawned, EventKind.EventGrocerySpawned );
			Managers.Events.AddListener( OnShiftStarted, EventKind.EventShiftStarted );
		}
	}
	
	void OnDisable()
	{
		Managers.Events.RemoveListener( OnGroceryBroken, EventKind.EventGroceryBroken );
		
		// unsubscribe to additional events if groceries should glow
		if (shouldTargetsGlow)
		{
			Managers.Events.RemoveListener( OnGrocerySpawned, EventKind.EventGrocerySpawned );
			Managers.Events.RemoveListener( OnShiftStarted, EventKind.EventShiftStarted );
		}
	}
	
	
	//---------------------------------
	// event handling methods
	
	private void OnGrocerySpawned( EventBase evtBase )
	{
		// userInfo is cast to BAG_Grocery with no check, so the spawn event must always carry the
		// grocery component.
		BAG_Grocery grocery = (BAG_Grocery)evtBase.userInfo;
		// With no type chosen there is nothing to highlight, even though every break counts.
		if ( groceryToBreak != GroceryType.NONE )
		{
			if ( (grocery.groceryData.groceryType == groceryToBreak) || (grocery.groceryData.groceryType == groceryToBreak2) )
			{
				// Already broken groceries get no glow.
				if (!grocery.groceryData.isBroken)
				{
					AddGroceryGlow(grocery);
				}
			}	
		}
	}
	
	/// <summary>
	/// NONE counts every break, otherwise only the two chosen types count.
	/// </summary>
	private void OnGroceryBroken( EventBase evtBase )
	{
		if ( groceryToBreak == GroceryType.NONE )
		{
			brokenGroceryCount++;
		}
		else
		{
			EventGroceryBroken gbEvt = (EventGroceryBroken)evtBase;
			if ( (gbEvt.groceryData.groceryType == groceryToBreak) || (gbEvt.groceryData.groceryType == groceryToBreak2) )
			{
				brokenGroceryCount++;	
			}
		}
	}
	
	/// <summary>
	/// Groceries already in the bag at shift start never raise a spawn event, so they are lit here.
	/// </summary>
	private void OnShiftStarted( EventBase evtBase )
	{
		if ( groceryToBreak != GroceryType.NONE )
		{
			List<GroceryData> groceries = Managers.Game.currentShift.bag.bagData.groceries;
			for (int i = 0; i < groceries.Count; i++)
			{
				if ( (groceries[i].groceryType == groceryToBreak) || (groceries[i].groceryType == groceryToBreak2) )
				{
					if (!groceries[i].isBroken)
					{
						AddGroceryGlow(groceries[i].owner);
					}
				}	
			}
		}
	}
	
	/// <summary>
	/// Each call adds another BAG_ObjectGlow component, so a grocery seen by both handlers gets
	/// two.
	/// </summary>
	private void AddGroceryGlow( BAG_Grocery grocery )
	{
		BAG_ObjectGlow glow = grocery.gameObject.AddComponent<BAG_ObjectGlow>();
		glow.glowColor = glowColor;
		glow.SetGlowingObj(grocery.bodyRenderer);
	}
	
	//---------------------------------
	// goal interface methods
	
	public override bool MedalConditionsMet()
	{
		// Example: numBrokenGroceries 5 gives the medal from the fifth matching break onward.
		if (brokenGroceryCount >= numBrokenGroceries)
		{
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// This returns true while the target is unmet, the exact opposite of the medal check.
	/// </summary>
	public override bool EndConditionsMet()
	{
		if (brokenGroceryCount < numBrokenGroceries)
		{
			return true;
		}
		return false;
	}
	
	public override GameObject GetMedalIcon()
	{
		return Settings.Gui.smashStreakMedalPrefab;
	}
	
	public override string GetFailMessage()
	{
		if (failMessage == string.Empty)
		{
			failMessage = "GamePlay.Goals.Break.Fail";
		}
		return LanguageManager.String_TryGetValue(failMessage);
	}
}
