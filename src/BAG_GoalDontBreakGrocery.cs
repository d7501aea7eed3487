using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each matching break or conveyor fall costs a strike, and the shift ends once strikes exceed
/// maxBrokenGroceries.
/// </summary>
[AddComponentMenu("BagIt_Goals/Don't Break Groceries")]
public class BAG_GoalDontBreakGrocery : BAG_Goal
{
	public GroceryType groceryToAvoidBreaking = GroceryType.NONE;	// type of the grocery the player should not break
	public int maxBrokenGroceries = 0;								// maximum number of broken groceries before the game is over
	public bool showStrikes = false;								// should the user be shown strikes
	public bool shouldTargetsGlow = false;							// boolean to determine if the targeted grocerys should glow
	public GroceryType groceryToAvoidBreaking2 = GroceryType.NONE;	// 2nd type of grocery the player should not break
	public Color glowColor = Color.blue;							// color for glow
	
	private int brokenGroceryCount;									// how many target groceries have been broken by the user
	private GameObject strikeContainerGO;							// all strikes need to be parented together
	private PackedSprite[] strikes;									// strikes to show to the user
	private GroceryData lastBrokenGrocery;							// needed for displaying which grocery was broken in the fail message
	
	//---------------------------------
	// lifecycle methods
	
	void OnEnable()
	{
		// initialize counter
		brokenGroceryCount = 0;
		
		// subscribe to grocery broken events
		Managers.Events.AddListener( OnGroceryBroken, EventKind.EventGroceryBroken );
		// Falling off the conveyor is treated exactly like a break.
		Managers.Events.AddListener( OnGroceryFellOffConveyor, EventKind.EventGroceryFellOffConveyor );
		
		// subscribe to additional events if groceries should glow
		if (shouldTargetsGlow)
		{
			Managers.Events.AddListener( OnGrocerySpawned, EventKind.EventGrocerySpawned );
			Managers.Events.AddListener( OnShiftStarted, EventKind.EventShiftStarted );
		}
	}
	
	void OnDisable()
	{
		Managers.Events.RemoveListener( OnGroceryBroken, EventKind.EventGroceryBroken );
		Managers.Events.RemoveListener( OnGroceryFellOffConveyor, EventKind.EventGroceryFellOffConveyor );
		
		// unsubscribe to additional events if groceries should glow
		if (shouldTargetsGlow)
		{
			Managers.Events.RemoveListener( OnGrocerySpawned, EventKind.EventGrocerySpawned );
			Managers.Events.RemoveListener( OnShiftStarted, EventKind.EventShiftStarted );
		}
	}
	
	
	//---------------------------------
	// event handling methods
	
	private void OnGroceryBroken( EventBase evtBase )
	{
		if ( groceryToAvoidBreaking == GroceryType.NONE )
		{
			// RecordStrike runs before the increment because it marks the strike at the current
			// count index, starting with index 0.
			RecordStrike();
			lastBrokenGrocery = ((EventGroceryBroken)evtBase).groceryData;
			// continued assignment is safe because the groceryData is not cleared (grocery object destroyed) until shift end
			brokenGroceryCount++;
		}
		else
		{
			EventGroceryBroken gbEvt = (EventGroceryBroken)evtBase;
			if ( (gbEvt.groceryData.groceryType == groceryToAvoidBreaking) || (gbEvt.groceryData.groceryType == groceryToAvoidBreaking2)  )
			{
				RecordStrike();
				lastBrokenGrocery = ((EventGroceryBroken)evtBase).groceryData;
				brokenGroceryCount++;	
			}
		}
	}
	
	/// <summary>
	/// This mirrors OnGroceryBroken, including the type filter and the strike order.
	/// </summary>
	private void OnGroceryFellOffConveyor( EventBase evtBase )
	{
		if ( groceryToAvoidBreaking == GroceryType.NONE )
		{
			RecordStrike();
			lastBrokenGrocery = ((EventGroceryFellOffConveyor)evtBase).groceryData;
			// continued assignment is safe because the groceryData is not cleared (grocery object destroyed) until shift end
			brokenGroceryCount++;
		}
		else
		{
			EventGroceryFellOffConveyor gbEvt = (EventGroceryFellOffConveyor)evtBase;
			if ( (gbEvt.groceryData.groceryType == groceryToAvoidBreaking) || (gbEvt.groceryData.groceryType == groceryToAvoidBreaking2) )
			{
				RecordStrike();
				lastBrokenGrocery = ((EventGroceryFellOffConveyor)evtBase).groceryData;
				brokenGroceryCount++;	
			}
		}
	}
	
	
	private void OnGrocerySpawned( EventBase evtBase )
	{
		BAG_Grocery grocery = (BAG_Grocery)evtBase.userInfo;
		// Unlike the break goal, broken groceries are not skipped when adding the glow.
		if ( groceryToAvoidBreaking != GroceryType.NONE )
		{
			if ( (grocery.groceryData.groceryType == groceryToAvoidBreaking) || (grocery.groceryData.groceryType == groceryToAvoidBreaking2) )
			{
				AddGroceryGlow(grocery);
			}	
		}
	}
	
	private void OnShiftStarted( EventBase evtBase )
	{
		if ( groceryToAvoidBreaking != GroceryType.NONE )
		{
			List<GroceryData> groceries = Managers.Game.currentShift.bag.bagData.groceries;
			for (int i = 0; i < groceries.Count; i++)
			{
				if ( (groceries[i].groceryType == groceryToAvoidBreaking) || (groceries[i].groceryType == groceryToAvoidBreaking2) )
				{
					AddGroceryGlow(groceries[i].owner);	
				}	
			}
		}
	}
	
	private void AddGroceryGlow( BAG_Grocery grocery )
	{
		BAG_ObjectGlow glow = grocery.gameObject.AddComponent<BAG_ObjectGlow>();
		glow.glowColor = glowColor;
		glow.SetGlowingObj(grocery.bodyRenderer);
	}
	
	
	//---------------------------------
	// goal interface methods
	
	public override void Show()
	{
		base.Show();
		
		if (showStrikes)
		{
			// The container goes under the HUD, with its z moved to 1 to set draw depth.
			strikeContainerGO = Instantiate(Settings.Gui.strikeContainerPrefab) as GameObject;
			strikeContainerGO.transform.parent = Managers.Game.currentShift.hud.transform;
			Vector3 pos = strikeContainerGO.transform.localPosition;
			pos.z = 1;
			strikeContainerGO.transform.localPosition = pos;
			
			// One slot more than the allowed breaks, so the break that ends the shift still has a
			// visible X. Example: max 2 gives 3 strikes.
			strikes = new PackedSprite[maxBrokenGroceries + 1];
			
			float x = 0.6f; // x axis offset starting amount
			float z = 0.0f; // z axis offset starting amount
			float delay = 0.0f; // delay starting amount
			for ( int i=0; i < strikes.Length; i++ )
			{
				Vector3 pos2 = new Vector3(x, 0.6f, z);
				GameObject go = Instantiate(Settings.Gui.strikePrefab) as GameObject;
				strikes[i] = go.GetComponent<PackedSprite>();
				strikes[i].transform.parent = strikeContainerGO.transform;
				strikes[i].transform.localPosition = pos2;
				
				// scale out
				strikes[i].transform.localScale = Vector3.zero;	
				// The strikes spring in one after another, 0.1 s apart.
				AnimateScale.Do( strikes[i].gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one, EZAnimation.spring, 0.6f, delay, null, null);
				
						
				// next stroke position offsets
				x += 0.7f;
				// Each next strike sits 0.7 further right and 0.1 nearer the camera.
				z += -0.1f;
				delay += 0.1f;
			}	
		}
	}
	
	public override void Hide ()
	{
		base.Hide ();
		
		// This assumes Show ran with showStrikes set, otherwise strikes is still null.
		if (showStrikes)
		{
			// hide strikes
			for (int i=0; i < strikes.Length; i++)
			{
				strikes[i].gameObject.SetActiveRecursively(false);
			}	
		}
	}
	
	public override bool MedalConditionsMet()
	{
		// The medal holds while strikes stay at or below the limit, which is the exact inverse of
		// EndConditionsMet.
		if (brokenGroceryCount > maxBrokenGroceries)
		{
			return false;
		}
		return true;
	}
	
	public override bool EndConditionsMet()
	{
		if (brokenGroceryCount > maxBrokenGroceries)
		{
			return true;
		}
		return false;
	}
	
	public override GameObject GetMedalIcon()
	{
		return Settings.Gui.dontBreakMedalPrefab;
	}
	
	public override string GetFailMessage()
	{
		if (failMessage == string.Empty)
		{
			if (groceryToAvoidBreaking == GroceryType.NONE)
			{
				failMessage = "GamePlay.Goals.DontBreak.Fail";
			}
			else
			{
				failMessage = "GamePlay.Goals.DontBreakName.Fail";
			}
		}
		// lastBrokenGrocery is only set by a break or fall, and the fail message is only reached
		// after one.
		return LanguageManager.String_TryGetValue(failMessage).Replace("<GROCERY_NAME>", lastBrokenGrocery.groceryName);
	}
	
	//---------------------------------
	// goal modifier methods
	
	public void WonAStrike() // got a veggie back!
	{
		// The count never drops below zero, so no strike is removed when none was recorded.
		if (brokenGroceryCount > 0)
		{
			brokenGroceryCount--;
			// The decrement comes first, so UnrecordStrike clears the slot that was last marked.
			UnrecordStrike();
		}
	}
	
	//---------------------------------
	// other methods
	
	// sets state on strike so that user sees that they just broke a grocery (X state) 
	private void RecordStrike()
	{
		// The bounds check skips strikes past the array and the case where strikes were never
		// shown.
		if ((strikes != null) && (strikes.Length > brokenGroceryCount) && (strikes[brokenGroceryCount] != null))
		{
			// The strike moves toward the camera for the pop, then back by Vector3.forward after 1
			// s.
			AnimatePosition.Do(strikes[brokenGroceryCount].gameObject, EZAnimation.ANIM_MODE.By, Vector3.back, EZAnimation.linear, 0.0f, 0, null, null);	
			AnimateScale.Do( strikes[brokenGroceryCount].gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one, Vector3.one * 1.5f, EZAnimation.quarticOut, 0.6f, 0, null, null);
			CrashRotation.Do( strikes[brokenGroceryCount].gameObject, Vector3.one * 5.0f, Vector3.one * 8.0f, 1.0f, 0.2f, null, null);
			AnimateScale.Do( strikes[brokenGroceryCount].gameObject, EZAnimation.ANIM_MODE.FromTo, (Vector3.one * 1.5f), Vector3.one, EZAnimation.spring, 0.2f, 0.8f, null, null);
			AnimatePosition.Do(strikes[brokenGroceryCount].gameObject, EZAnimation.ANIM_MODE.By, Vector3.forward, EZAnimation.linear, 0.0f, 1.0f, null, null);
			
			strikes[brokenGroceryCount].SetState(1);
		}
	}
	
	// sets state on strikes so that user sees that they just "won" a grocery back (back to null state)
	private void UnrecordStrike()
	{
		// The check repeats RecordStrike's guard, using the index after the decrement.
		if ((strikes != null) && (strikes.Length > brokenGroceryCount) && (strikes[brokenGroceryCount] != null))
		{
			Bounds myBounds = strikes[brokenGroceryCount].renderer.bounds;
			Vector3 textPos = new Vector3(myBounds.min.x, myBounds.max.y, -8);
			Managers.Gui.CreateTextVFX(TextEffect.PopInTranslateFade, Color.green, "+1", textPos, Vector3.up, 0, 1, 1, SpriteText.Anchor_Pos.Middle_Left);
			
			strikes[brokenGroceryCount].SetState(0);
		}
	}
}
