using UnityEngine;

// this goal defines a certain number of groceries that the player must get into the bag
// the number of groceries held can be decremented if they break
// the number of groceries held can be decremented if they fall off the conveyor

[AddComponentMenu("BagIt_Goals/Groceries Bagged")]
public class BAG_GoalGroceriesBagged : BAG_Goal
{
	public int numberToBag = 0;
	public bool decrementOnGroceryBroken = false;
	public bool decrementOnGroceryFellOffConveyor = false;
	
	private int numberBagged = 0;
	
	
	//---------------------------------
	// lifecycle methods
	
	void OnEnable()
	{
		// initialize
		numberBagged = 0;
		Managers.Events.AddListener( OnGroceryAdded, EventKind.EventGroceryAdded );
		Managers.Events.AddListener( OnGroceryBroken, EventKind.EventGroceryBroken );
		Managers.Events.AddListener( OnGroceryFellOffConveyor, EventKind.EventGroceryFellOffConveyor);
	}
	
	void OnDisable()
	{
		Managers.Events.RemoveListener( OnGroceryAdded, EventKind.EventGroceryAdded );
		Managers.Events.RemoveListener( OnGroceryBroken, EventKind.EventGroceryBroken );
		Managers.Events.RemoveListener( OnGroceryFellOffConveyor, EventKind.EventGroceryFellOffConveyor);
	}
	
	
	//---------------------------------
	// event handling methods
	
	private void OnGroceryAdded( EventBase evt )
	{
		numberBagged++;	
	}
	
	private void OnGroceryBroken( EventBase evt )
	{
		if (decrementOnGroceryBroken)
		{
			// With both decrement flags set the count can go negative.
			numberBagged--;				
		}
	}
	
	private void OnGroceryFellOffConveyor( EventBase evt )
	{
		if (decrementOnGroceryFellOffConveyor)
		{
			numberBagged--;	
		}
	}
	
	
	//---------------------------------
	// monobehavior methods
	
	void Update()
	{
		// for customers with Save the Day star mode, star value decreases as goal is achieved
		// need overall value in goal to pass tests
		if(Managers.Game.currentShift.scoringRules.starMode == StarMode.SAVE) 
		{
			// In SAVE star mode the counter is overwritten from the star goal every frame, so
			// event counting has no effect there.
			numberBagged = (int)Managers.Game.currentShift.starGoal.goalValue;
		}
	}
	
	//---------------------------------
	// goal interface methods
	
	public override bool MedalConditionsMet()
	{
		// for customers with Save the Day star mode, star value decreases as goal is achieved
		// need overall value in goal to pass tests
		if(Managers.Game.currentShift.scoringRules.starMode == StarMode.SAVE) 
		{
			// This is repeated here so the check is current even if Update has not yet run this
			// frame.
			numberBagged = (int)Managers.Game.currentShift.starGoal.goalValue;
		}
		
		if (numberBagged >= numberToBag)
		{
			return true;
		}
		return false;
	}
	
	public override GameObject GetMedalIcon()
	{
		return Settings.Gui.dontBreakMedalPrefab;
	}
}
