using UnityEngine;

[AddComponentMenu("BagIt_Goals/Smash Streak")]
public class BAG_GoalSmashStreak : BAG_Goal
{
	public GroceryType groceryToBreak = GroceryType.NONE;	// eligible grocery to break
	public int numBrokenGroceries = 3;						// how many groceries must be broken to satisfy this goal
	public float timeLimit = 2.0f;							// how long does the user have to break groceries to satisfy the goal
	
	private int brokenGroceryCount;							// how many target groceries have been broken by the user
	private float countdownTimer;							// count down timer
	
	private bool wasAchieved = false;
	
	
	//---------------------------------
	// lifecycle methods
	
	void OnEnable()
	{
		// initialize counters
		brokenGroceryCount = 0;
		wasAchieved = false;
		
		Managers.Events.AddListener( OnGroceryBroken, EventKind.EventGroceryBroken );
	}
	
	void OnDisable()
	{
		Managers.Events.RemoveListener( OnGroceryBroken, EventKind.EventGroceryBroken );
	}
	
	
	//---------------------------------
	// monobehavior methods
	
	void Update()
	{
		// The timer only runs during a streak and stops for good once the goal is achieved.
		if (brokenGroceryCount > 0 && !wasAchieved)
		{
			countdownTimer -= Time.deltaTime;	
			// A gap longer than timeLimit since the last break resets the streak.
			if (countdownTimer <= 0)
			{
				brokenGroceryCount = 0;
			}
			
			// The check runs after the reset, so the last break must come within the time limit.
			// Example: 3 breaks each under 2 s apart.
			if (brokenGroceryCount >= numBrokenGroceries)
			{
				wasAchieved = true;
			}
		}
	}
	
	
	//---------------------------------
	// event handling methods
	
	private void OnGroceryBroken( EventBase evtBase )
	{
		if ( groceryToBreak == GroceryType.NONE )
		{
			brokenGroceryCount++;
			// Each qualifying break restarts the full window, so the window counts from the last
			// break, not the first.
			countdownTimer = timeLimit;
		}
		else
		{
			EventGroceryBroken gbEvt = (EventGroceryBroken)evtBase;
			// Unlike the other break goals, there is no second grocery type here.
			if ( gbEvt.groceryData.groceryType == groceryToBreak )
			{
				brokenGroceryCount++;
				countdownTimer = timeLimit;
			}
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
		return Settings.Gui.smashStreakMedalPrefab;
	}
	
	public override string GetFailMessage()
	{
		if (failMessage == string.Empty)
		{
			failMessage = "GamePlay.Goals.SmashCombo.Fail";
		}
		return LanguageManager.String_TryGetValue(failMessage);
	}
}
