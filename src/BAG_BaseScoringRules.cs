using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base class for scoring logic. This includes conveyor item count bonuses and scoring on bag completion.
///
/// Derived classes are called when specific events occur (such as a grocery being added, destroyed, or a bag being finished), which gives them control
/// over how to affect the current star goal(s).
/// </summary>

public class BAG_BaseScoringRules : MonoBehaviour
{
	[HideInInspector]
	public StarMode starMode;

	// Reserved event callback queues of recent occurrences
	private Queue<EventGroceryAdded> speedBaggerList;
	/// <summary>
	/// Holds the last SuperSpeedBaggerItemCount added events; OnGroceryAdded drops the oldest
	/// before adding, so the queue never grows past that count.
	/// </summary>
	private Queue<EventGroceryAdded> superSpeedBaggerList;
	private Queue<EventGroceryBroken> destructionDerbyList;
	/// <summary>
	/// Breaks since the last Update; Update consumes and clears it every frame.
	/// </summary>
	private List<EventGroceryBroken> brokenGroceryComboList;

	private int comboCounter;
	public int highestCombo;
	/// <summary>
	/// Time of the most recent break counted into the running combo; a combo ends once no break
	/// follows within ComboTimeoutInterval.
	/// </summary>
	private float lastDestroyedTime;

	public int SpeedBaggerItemCount = 4;
	public float SpeedBaggerTimeLimit = 3.0f;

	public int SuperSpeedBaggerItemCount = 8;
	public float SuperSpeedBaggerTimeLimit = 6.0f;

	public int DestructionDerbyItemCount = 5;
	public float DestructionDerbyTimeLimit = 1.0f;

	public float ComboTimeoutInterval = 2.0f;

	private bool allowScoreUpdates = true;
	
	private GameObject timerFrameGO = null;
	
	public float score
	{
		get
		{
			return Managers.Game.currentShift.starGoal.goalValue;
		}
		set
		{
			// After OnShiftFinished this stays false and every score change is ignored, including
			// delayed ones from ApplyScoreDelay.
			if (allowScoreUpdates)
			{
				float modifiedGoalValue = value;
				// Score never goes below zero, so a penalty larger than the current score leaves
				// it at 0.
				modifiedGoalValue = Mathf.Clamp(modifiedGoalValue, 0f, Mathf.Infinity);
				Managers.Game.currentShift.starGoal.goalValue = modifiedGoalValue;
			}
		}
	}

	#region Events

	/// <summary>
	/// Hook up event handlers when this component becomes active.
	/// </summary>
	void OnEnable()
	{
		Managers.Events.AddListener(OnGroceryAdded, EventKind.EventGroceryAdded);
		Managers.Events.AddListener(OnGroceryBroken, EventKind.EventGroceryBroken);
		Managers.Events.AddListener(OnGroceryFellOffConveyor, EventKind.EventGroceryFellOffConveyor);
		Managers.Events.AddListener(OnBagCheckFinished, EventKind.EventBagCheckFinished);
		Managers.Events.AddListener(OnCustomerFinished, EventKind.EventCustomerFinished);
		Managers.Events.AddListener(OnShiftFinished, EventKind.EventShiftFinished);

		// Create event callback queues
		speedBaggerList = new Queue<EventGroceryAdded>(SpeedBaggerItemCount);
		superSpeedBaggerList = new Queue<EventGroceryAdded>(SuperSpeedBaggerItemCount);
		destructionDerbyList = new Queue<EventGroceryBroken>(DestructionDerbyItemCount);
		brokenGroceryComboList = new List<EventGroceryBroken>(20);

		lastDestroyedTime = Time.timeSinceLevelLoad;
		// Queues are created before the first event arrives because the listeners were added
		// above; ResetLists also needs them non-null.
		ResetLists();
	}

	/// <summary>
	/// Destroy event handlers when this component becomes inactive.
	/// </summary>
	void OnDisable()
	{
		Managers.Events.RemoveListener(OnGroceryAdded, EventKind.EventGroceryAdded);
		Managers.Events.RemoveListener(OnGroceryBroken, EventKind.EventGroceryBroken);
		Managers.Events.RemoveListener(OnGroceryFellOffConveyor, EventKind.EventGroceryFellOffConveyor);
		Managers.Events.RemoveListener(OnBagCheckFinished, EventKind.EventBagCheckFinished);
		Managers.Events.RemoveListener(OnCustomerFinished, EventKind.EventCustomerFinished);
		Managers.Events.RemoveListener(OnShiftFinished, EventKind.EventShiftFinished);
	}

	/// <summary>
	/// Checks for combos being made.
	/// </summary>
	void Update()
	{
		int lastCombo = comboCounter;

		float timeDifference = 0.0f;
		// A break that counts as the first of a combo starts it, each later break within
		// ComboTimeoutInterval of the previous one extends it, and a longer gap ends the combo.
		// Example: breaks at 1.0, 2.5 and 5.0 with a 2.0 interval give a combo of 2 that ends at
		// 5.0, and 5.0 is not counted into a new combo.
		for (int i = 0; i < brokenGroceryComboList.Count; ++i)
		{
			if (comboCounter == 0)
			{
				lastDestroyedTime = brokenGroceryComboList[i].timeBroken;
				comboCounter++;
			}
			else
			{
				timeDifference = brokenGroceryComboList[i].timeBroken - lastDestroyedTime;
				if (timeDifference < ComboTimeoutInterval)
				{
					comboCounter++;
					lastDestroyedTime = brokenGroceryComboList[i].timeBroken;
				}
				else
				{
					EndCombo();
				}
			}
		}

		brokenGroceryComboList.Clear();

		// Ends a combo that has gone quiet, e.g. last break at 3.0 and the interval is 2.0, so it
		// ends on the first frame after 5.0.
		if (comboCounter > 0)
		{
			timeDifference = Time.timeSinceLevelLoad - lastDestroyedTime;
			if (timeDifference > ComboTimeoutInterval)
			{
				EndCombo();
			}
		}

		// new combo event
		if (lastCombo > 0 && lastCombo < comboCounter)
		{
			GroceryBrokenCombo(comboCounter);
		}
	}
	
	/// <summary>
	/// Reports the length before resetting it and keeps the best so far in highestCombo.
	/// </summary>
	public void EndCombo()
	{
		GroceryBrokenComboEnded(comboCounter);
		if (comboCounter > highestCombo)
			highestCombo = comboCounter;
		comboCounter = 0;
	}

	/// <summary>
	/// Clears the event callback queues.
	/// </summary>
	public void ResetLists()
	{
		speedBaggerList.Clear();
		superSpeedBaggerList.Clear();
		destructionDerbyList.Clear();
		brokenGroceryComboList.Clear();
	}

	/// <summary>
	/// Cache the gameplay mode so we can display the correct score VFX.
	/// </summary>
	/// <param name="starGoal"></param>
	public void SetStarMode(BAG_StarGoal starGoal)
	{
		// Exact type matches, so a subclass of these goals leaves starMode unchanged.
		if (starGoal.GetType() == typeof(BAG_GoalScore))
		{
			starMode = StarMode.SCORE;
		}
		else if (starGoal.GetType() == typeof(BAG_GoalDestroyGroceries))
		{
			starMode = StarMode.DESTROY;
		}
		else if (starGoal.GetType() == typeof(BAG_GoalItemsBagged))
		{
			starMode = StarMode.SAVE;
		}
		else if (starGoal.GetType() == typeof(BAG_GoalTimeElapsed))
		{
			starMode = StarMode.TIME;
		}
	}

	private void OnGroceryAdded(EventBase evtBase)
	{
		EventGroceryAdded evtGroceryAdded = (EventGroceryAdded)evtBase;

		// Remove items from the queues
		if (speedBaggerList.Count == SpeedBaggerItemCount)
			speedBaggerList.Dequeue();
		if (superSpeedBaggerList.Count == SuperSpeedBaggerItemCount)
			superSpeedBaggerList.Dequeue();

		// Add our item to the queues
		speedBaggerList.Enqueue(evtGroceryAdded);
		superSpeedBaggerList.Enqueue(evtGroceryAdded);

		GroceryAdded(evtGroceryAdded.groceryData);

		// A full queue whose items were all added within its time limit earns its bonus, and then
		// starts again.
		if (speedBaggerList.Count == SpeedBaggerItemCount && evtGroceryAdded.timeAdded - speedBaggerList.Peek().timeAdded <= SpeedBaggerTimeLimit)
		{
			SpeedBagger(evtGroceryAdded.groceryData);
			speedBaggerList.Clear();
		}
		if (superSpeedBaggerList.Count == SuperSpeedBaggerItemCount && evtGroceryAdded.timeAdded - superSpeedBaggerList.Peek().timeAdded <= SuperSpeedBaggerTimeLimit)
		{
			SuperSpeedBagger(evtGroceryAdded.groceryData);
			superSpeedBaggerList.Clear();
		}
	}

	private void OnGroceryBroken(EventBase evtBase)
	{
		EventGroceryBroken evtGroceryBroken = (EventGroceryBroken)evtBase;
		// Derived rules see the break before any DestructionDerby it may trigger.
		GroceryBroken(evtGroceryBroken.groceryData);

		// Remove item from the queue
		if (destructionDerbyList.Count == DestructionDerbyItemCount)
			destructionDerbyList.Dequeue();
		
		// Add our item to the queue
		destructionDerbyList.Enqueue(evtGroceryBroken);

		int itemCount = 0;
		float durationTotal = 0.0f;
		// Sums the gaps between consecutive breaks in the window, so the total equals newest minus
		// oldest time. Example: with 5 breaks from 10.0 to 10.8 the total is 0.8, within a 1.0
		// limit.
		float lastEventTime = destructionDerbyList.Peek().timeBroken;
		foreach (EventGroceryBroken item in destructionDerbyList)
		{
			itemCount++;
			durationTotal += item.timeBroken - lastEventTime;
			lastEventTime = item.timeBroken;
			if (itemCount == DestructionDerbyItemCount)
			{
				if (durationTotal <= DestructionDerbyTimeLimit)
				{
					DestructionDerby(evtGroceryBroken.groceryData);
					// Clearing means the next derby needs a full new set of breaks rather than
					// sliding by one.
					destructionDerbyList.Clear();
					break;
				}
			}
		}
		
		// Added last so Update handles it on the next frame.
		brokenGroceryComboList.Add(evtGroceryBroken);
	}

	private void OnGroceryFellOffConveyor(EventBase evtBase)
	{
		EventGroceryFellOffConveyor evtGroceryFell = (EventGroceryFellOffConveyor)evtBase;
		GroceryFellOffConveyor(evtGroceryFell.groceryData);
	}

	private void OnBagCheckFinished(EventBase evtBase)
	{
		BagData bagData = (BagData)evtBase.userInfo;
		BagFinished(bagData);
	}

	private void OnCustomerFinished(EventBase evtBase)
	{
		CustomerData customerData = (CustomerData)evtBase.userInfo;
		CustomerFinished(customerData);
	}
	
	private void OnShiftFinished(EventBase evtBase)
	{
		// Only score writes are blocked; the ShiftFinished virtual is not called from here.
		allowScoreUpdates = false; // when the shift is over no more score can be awarded.
	}
	#endregion

	#region Star-Modifying Methods
	// All of the virtual methods are for derived classes to override
	public virtual void GroceryAdded(GroceryData grocery)
	{
	}

	public virtual void GroceryBroken(GroceryData grocery)
	{
	}

	public virtual void SpeedBagger(GroceryData grocery)
	{
	}

	public virtual void SuperSpeedBagger(GroceryData grocery)
	{
	}

	public virtual void DestructionDerby(GroceryData grocery)
	{
	}

	public virtual void GroceryBrokenCombo(int numInRow)
	{
	}
	
	public virtual void GroceryBrokenComboEnded(int numInRow)
	{
	}

	public virtual void GroceryFellOffConveyor(GroceryData grocery)
	{
	}

	public virtual void BagButtonPressed(BagData bag)
	{
	}

	public virtual void BagFinished(BagData bag)
	{
	}

	public virtual void CustomerFinished(CustomerData customer)
	{
	}

	public virtual void ShiftFinished(CustomerData[] customers)
	{
	}

	/// <summary>
	/// Show score VFX text at the center of the owner of the grocery object
	/// </summary>
	/// <param name="grocery"></param>
	/// <param name="scoreValue"></param>
	/// <param name="text"></param>
	public void ShowGroceryScoreVFX(GroceryData grocery, float scoreValue, string text, float delay = 0f)
	{
		Bounds ownerBounds = grocery.owner.GetColliderBounds();
		ShowScoreVFX(ownerBounds.center, scoreValue, text, delay);
	}
	
	/// <summary>
	/// Show a vfx at a specific position in the game world.
	/// </summary>
	/// <param name="position"></param>
	/// <param name="scoreValue"></param>
	/// <param name="text"></param>
	public void ShowScoreVFX(Vector3 position, float scoreValue, string text, float delay)
	{
		if (Managers.Game.currentShift.gameplayState != GameplayState.RESULTS)
		{
			string scoreText = scoreValue.ToString();
			Color color = Color.red;
			
			// Zero counts as a gain: shown green with "+0", but the number line is left off below.
			if (scoreValue >= 0)
			{
				scoreText = "+" + scoreText;							
				color = Color.green;
			}
			
			string finalText;
			
			if (scoreValue != 0)
			{
				finalText = text + "\n" + scoreText;				
			}
			else
			{
				finalText = text ;
			}
			
			Managers.Gui.CreateTextVFX(TextEffect.PopInTranslateFade, color, finalText, position, Vector3.up, delay, 1.0f, 1.0f,SpriteText.Anchor_Pos.Middle_Center);
		}
	}

	/// <summary>
	/// Show vfx based on screen-space position.
	/// </summary>
	/// <param name="screenPosition"></param>
	/// <param name="text"></param>
	/// <param name="effectType"></param>
	/// <param name="textColor"></param>
	/// <param name="duration"></param>
	/// <param name="scale"></param>
	/// <param name="delay"></param>
	/// <returns></returns>
	public BAG_TextEffect ShowTextVFX(Vector2 screenPosition, string text, TextEffect effectType, Color textColor, float duration, float scale, float delay)
	{
		return ShowTextVFX(screenPosition, text, effectType, textColor, duration, scale, delay, Vector3.up);
	}

	/// <summary>
	/// Show vfx based on screen-space position.
	/// </summary>
	/// <param name="screenPosition"></param>
	/// <param name="text"></param>
	/// <param name="effectType"></param>
	/// <param name="textColor"></param>
	/// <param name="duration"></param>
	/// <param name="scale"></param>
	/// <param name="delay"></param>
	/// <param name="moveDir"></param>
	/// <returns></returns>
	public BAG_TextEffect ShowTextVFX(Vector2 screenPosition, string text, TextEffect effectType, Color textColor, float duration, float scale, float delay, Vector3 moveDir)
	{
		return ShowTextVFX(screenPosition, text, effectType, textColor, duration, scale, delay, moveDir, SpriteText.Anchor_Pos.Middle_Center);
	}

	public BAG_TextEffect ShowTextVFX(Vector2 screenPosition, string text, TextEffect effectType, Color textColor, float duration, float scale, float delay, Vector3 moveDir, SpriteText.Anchor_Pos anchor, BAG_TextEffect textEffectInst)
	{
		if (textEffectInst != null)
			Destroy(textEffectInst.gameObject);

		return ShowTextVFX(screenPosition, text, effectType, textColor, duration, scale, delay, moveDir, anchor);
	}

	public BAG_TextEffect ShowTextVFX(Vector2 screenPosition, string text, TextEffect effectType, Color textColor, float duration, float scale, float delay, Vector3 moveDir, SpriteText.Anchor_Pos anchor)
	{
		if (Managers.Game.currentShift != null && (Managers.Game.currentShift.gameplayState != GameplayState.RESULTS))
		{
			Vector3 viewportPosition = Camera.main.ViewportToWorldPoint(screenPosition);
			// Places the text in front of the scene along the camera axis.
			viewportPosition.z = -4;
			
			return Managers.Gui.CreateTextVFX(effectType, textColor, text, viewportPosition, moveDir, delay, scale, duration, anchor);
		}
		return null;
	}
	#endregion
	
	#region Time Modifying Methods
	public void ApplyTimeBonus(float timeValueSeconds)
	{
		ApplyTimeBonus(timeValueSeconds, true);
	}
	
	/// <summary>
	/// Applies the time bonus to the game at the timer bar of the gui.
	/// </summary>
	/// <param name="timeValueSeconds">Time value seconds.</param>
	/// <param name="showVFX">Show vfx.</param>
	public void ApplyTimeBonus(float timeValueSeconds, bool showVFX)
	{
		if (timerFrameGO == null)
			timerFrameGO = GameObject.Find("TimerBar_Frame");
		
		if (timerFrameGO != null)
		{
			// Bottom-right corner of the timer bar's renderer bounds, with the text anchored to
			// its right.
			Vector3 pos = timerFrameGO.renderer.bounds.min;
			pos.x = timerFrameGO.renderer.bounds.max.x;
			ApplyTimeBonus(pos, timeValueSeconds, showVFX, SpriteText.Anchor_Pos.Middle_Right);
		}
	}
	
	/// <summary>
	/// Applies the time bonus at the owner position of the grocery.
	/// </summary>
	/// <param name="grocery">Grocery.</param>
	/// <param name="timeValueSeconds">Time value seconds.</param>
	/// <param name="anchor">Anchor.</param>
	public void ApplyTimeBonus(GroceryData grocery, float timeValueSeconds, SpriteText.Anchor_Pos anchor)
	{
		Bounds ownerBounds = grocery.owner.GetColliderBounds();
		ApplyTimeBonus(ownerBounds.center, timeValueSeconds, true, anchor);
	}
	
	/// <summary>
	/// Applies the time bonus to the game.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="timeValueSeconds">Time value seconds.</param>
	/// <param name="showVFX">Show vfx.</param>
	/// <param name="anchor">Anchor.</param>
	private void ApplyTimeBonus(Vector3 position, float timeValueSeconds, bool showVFX, SpriteText.Anchor_Pos anchor)
	{
		//	Ensure we're not in results state...
		if (Managers.Game.currentShift.gameplayState != GameplayState.RESULTS)
		{
			// Unlike ShowScoreVFX, zero time is shown in red without a plus sign.
			string scoreText = string.Format("{0} " + LanguageManager.String_TryGetValue("GamePlay.Scoring.Sec"), timeValueSeconds);
			Color color = Color.red;
			
			if (timeValueSeconds > 0)
			{
				scoreText = "+" + scoreText;							
				color = Color.green;
			}

			if (showVFX)
                Managers.Gui.CreateTextVFX(TextEffect.PopInTranslateFade, color, scoreText, position + (Vector3.back * 2.0f), Vector3.up, 0.0f, 0.8f, 1.0f, anchor);

			// Time is added only when a BAG_GoalTimeLimit exists in the scene; otherwise just the
			// text shows.
			BAG_GoalTimeLimit timeLimitGoal = FindObjectOfType(typeof(BAG_GoalTimeLimit)) as BAG_GoalTimeLimit;
			if (timeLimitGoal != null)
			{
				timeLimitGoal.AddTime(timeValueSeconds);
			}
		}
	}
	#endregion

	#region Strikeout Methods
	public void ApplyStrikeBonus(int numberOfStrikes)
	{
		//	Ensure we're not in results state...
		if (Managers.Game.currentShift.gameplayState != GameplayState.RESULTS)
		{
			BAG_GoalDontBreakGrocery[] breakableGoals = FindObjectsOfType(typeof(BAG_GoalDontBreakGrocery)) as BAG_GoalDontBreakGrocery[];
			foreach (BAG_GoalDontBreakGrocery goal in breakableGoals)
			{
				if (goal.showStrikes)
				{
					// Only goals that show strikes are awarded, one WonAStrike call per strike.
					for (int strikeCount = 0; strikeCount < numberOfStrikes; strikeCount++)
					{
						goal.WonAStrike();
					}
				}
			}
		}
	}
	#endregion
	
	#region other stuff
	public void ShowBagVFX(float scoreValue, string text, float delay = 0f)
	{
		if (Managers.Game.currentShift.gameplayState != GameplayState.RESULTS)
		{
            Vector3 position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0.0f));
            position.z = -8;
            
            string finalText;
	
			// Always prefixed with "+", even for a negative value.
			finalText = text + "\n" + "+" + scoreValue;				

			Managers.Gui.CreateTextVFX(TextEffect.RotateScaleIn, Color.green, finalText, position, Vector3.zero, delay, 1.25f, 1.0f,SpriteText.Anchor_Pos.Middle_Center);
		}
	}

	public void ApplyScoreDelay(float scoreValue, float delay)
	{
		StartCoroutine(DoApplyScoreDelay(scoreValue, delay));
	}

	private IEnumerator DoApplyScoreDelay(float scoreValue, float delay)
	{
		// Score rises after the delay; if the shift ends first the write is ignored.
		yield return new WaitForSeconds(delay);
		score += scoreValue;
	}
	#endregion
}
