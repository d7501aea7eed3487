/*
 * Runs a shift in which customers are served one after another and their groceries may fill any
 * number of bags. PlayShift drives the shift: for each customer it feeds groceries onto the
 * conveyor, waits for the conveyor to empty, and then waits until OnBagFinished clears
 * waitingForFinalBag. That final bag is closed either automatically, through
 * OnFinalGrocerySettled, or by the player after an EventBagMinFull event when autobagAtEnd is off.
 * The bag button created in SetupHUD is shown in StartShift and hidden in EndShift. Every bag,
 * including the first, gets bagFullnessThreshold as its minimum fullness.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("BagIt_Modes/Multi Bag Mode")]
public class BAG_MultiBagMode : BAG_BaseMode
{
	private BAG_Customer customer;
		
	/// <summary>
	/// Set once a customer's groceries have all left the conveyor; PlayShift blocks on it until
	/// OnBagFinished clears it.
	/// </summary>
	protected bool waitingForFinalBag = false;
	/// <summary>
	/// Running total of bags across finished customers, added to after each EndCustomer.
	/// </summary>
	private int totalUsedBags;
	private BAG_BagButton bagButton;
	
	// user options
	public bool autobagAtEnd = true;
	/// <summary>
	/// Copied into each bag's minimumFullnessPercent, both in StartShift and in NewBag.
	/// </summary>
	public float bagFullnessThreshold = 40f;

	protected override void Initialize()
	{
		// A scoring rules component already on the object is used; the multi-bag hooks are added
		// only when there is none.
		scoringRules = GetComponent<BAG_BaseScoringRules>();
		if (scoringRules == null)
			scoringRules = gameObject.AddComponent<BAG_MultiBagScoringHooks>();

		base.Initialize();
	}

	protected override void SetupEnvironment()
	{
		AudioClip[] music = null;

		// PowerSurge levels take the rampage track and key the music by shift name; puzzle and
		// standard levels use fixed keys.
		if (levelType == LevelType.PowerSurge)
		{
			music = new AudioClip[1];
			music[0] = (AudioClip)ResourceManager.rampageBundle.RetrieveAsset("Bag_Music_Rampage_C_02");

			Managers.Audio.PlayMusicSequence("level." + this.shiftData.name, null, music, true, 0.5f, false);
		}
		else
		if (puzzleMode)
		{
			if (BuildSettings.BuildLanguage == HVBuildLanguage.Chinese && (BuildSettings.BuildTarget == HVBuildTarget.iOSUniversal || BuildSettings.BuildTarget == HVBuildTarget.SkyNet))
			{
				music = new AudioClip[2];
				music[0] = (AudioClip)ResourceManager.standardBundle.RetrieveAsset("Bag_Music_Gameplay_F_01_Layer1");
				music[1] = (AudioClip)ResourceManager.standardBundle.RetrieveAsset("Bag_Music_Gameplay_F_01_Layer3");
			}
			else
			{
				music = new AudioClip[1];
				music[0] = (AudioClip)ResourceManager.puzzleBundle.RetrieveAsset("Bag_Music_Puzzle_01");
			}
			
			Managers.Audio.PlayMusicSequence("level.puzzle", null, music, true, 0.5f, false);
		}
		else
		{
			music = new AudioClip[2];
			music[0] = (AudioClip)ResourceManager.standardBundle.RetrieveAsset("Bag_Music_Gameplay_F_01_Layer1");
			music[1] = (AudioClip)ResourceManager.standardBundle.RetrieveAsset("Bag_Music_Gameplay_F_01_Layer3");
			
			Managers.Audio.PlayMusicSequence("level.standard", null, music, true, 0.5f, false);
		}
		
		base.SetupEnvironment();
	}


	#region Event Listeners
	protected override void AddEventListeners()
	{
		base.AddEventListeners();
		Managers.Events.AddListener(new OnEventDelegate(OnFinalGrocerySettled), EventKind.EventFinalGrocerySettled);
		Managers.Events.AddListener(new OnEventDelegate(OnBagFinished), EventKind.EventBagFinished);
	}

	protected override void RemoveEventListeners()
	{
		base.RemoveEventListeners();
		Managers.Events.RemoveListener(new OnEventDelegate(OnFinalGrocerySettled), EventKind.EventFinalGrocerySettled);
		Managers.Events.RemoveListener(new OnEventDelegate(OnBagFinished), EventKind.EventBagFinished);
	}
	#endregion

	
	protected override void SetupHUD()
	{
		base.SetupHUD();

		BAG_GoalBagCount bagGoal = null;
		// The type comparison is exact, so subclasses of BAG_GoalBagCount are not matched; the
		// loop does not stop early, so the last match wins.
		for (int i = 0; i < endConditionGoals.Length; i++)
			if (endConditionGoals[i].GetType() == typeof(BAG_GoalBagCount))
				bagGoal = endConditionGoals[i] as BAG_GoalBagCount;

        GameObject tempObj;
		if (bagGoal != null)
		{
            // With a bag-count goal, the par variant of the button shows the allowed number of
            // bags.
            tempObj = GameObject.Instantiate(Settings.Gui.bagButtonParPrefab) as GameObject;
			bagButton = tempObj.GetComponent<BAG_BagButton>();
			bagButton.SetPar(bagGoal.maxNumBags);
		}
		else
		{
            tempObj = GameObject.Instantiate(Settings.Gui.bagButtonPrefab) as GameObject;
			bagButton = tempObj.GetComponent<BAG_BagButton>();
		}

		tempObj.transform.parent = hud.transform;
		Vector3 pos = tempObj.transform.localPosition;
		// Only the depth is changed; the prefab keeps its own x and y under the HUD.
		pos.z = 0.5f;
		tempObj.transform.localPosition = pos;
		// Kept hidden until StartShift activates it.
		tempObj.SetActiveRecursively(false);
	}

	protected override IEnumerator StartShift()
	{
		hud.ShowHUD();
		bagButton.gameObject.SetActiveRecursively(true);


		// The bag already present at shift start does not pass through NewBag, so the threshold is
		// applied here.
		bag.bagData.minimumFullnessPercent = bagFullnessThreshold;
		
		yield return null;
	}
	
	protected override IEnumerator PlayShift()
	{
		// With no customers there is no grocery source, so the coroutine ends at once.
		if (customers.Length == 0)
		{
			Debug.LogError("No customers defined!  A customer is needed to act as a source of groceries.");
			yield break;
		}

		while (currentCustomerIndex < customers.Length && !shiftEnded)
		{
			customer = customers[currentCustomerIndex];
			customer.BeginCustomer();
			
			gameplayState = GameplayState.PLACEMENT;
			// At most one grocery is spawned per frame, and only when the conveyor reports it is
			// ready.
			while (customer.HasGroceries() && !shiftEnded)
			{
				if (conveyor.ReadyToSpawnGrocery())
				{
					conveyor.SpawnGrocery(customer.GetNextGroceryObject());
				}
				yield return null;
			}

			// this is dead zone time, wait for the groceries to fall and finish scoring
			while (conveyor.HasGroceries() && !shiftEnded)
				yield return null;

			if (!shiftEnded)
			{
				waitingForFinalBag = true;

				if (!autobagAtEnd)
				{
					// Manual bagging: the current fill percentage is broadcast so the player can
					// close the bag.
					Managers.Events.FireEvent(new EventBase(EventKind.EventBagMinFull, bag.bagData.GetFullnessPercentage(grid.gridX, grid.gridY)));
				}

				// Released by OnBagFinished clearing the flag, or by the shift ending.
				while (!shiftEnded && waitingForFinalBag)
					yield return null;
			}

			customer.EndCustomer();
					
			// Bags are counted after EndCustomer, so the customer's final bag is included.
			totalUsedBags += customer.customerData.bags.Count;
			finishedCustomers[currentCustomerIndex] = customer.customerData;
			currentCustomerIndex++;

			yield return null;
		}
	}

	protected override IEnumerator EndShift()
	{
		hud.HideHUD();
		bagButton.gameObject.SetActiveRecursively(false);

		conveyor.enabled = false;

		yield return null;
	}

	public override void NewBag()
	{
		base.NewBag();
		bag.bagData.minimumFullnessPercent = bagFullnessThreshold;
	}

	#region Events
	public void OnFinalGrocerySettled(EventBase evt)
	{
		// Auto-bagging is skipped when turned off or once the shift is over.
		if (!autobagAtEnd || shiftEnded)
			return;

		// disable the bag button while we're bagging
		bagButton.DisableButton();
		// The button is disabled first, so the player cannot bag at the same time as the automatic
		// finish.
		StartCoroutine(FinishCurrentBag());
	}
	
	public virtual void OnBagFinished(EventBase evt)
	{
		// Releases PlayShift's wait for the final bag; on any other bag it changes nothing.
		if (waitingForFinalBag)
		{
			waitingForFinalBag = false;
		}

		// Placement resumes only while the shift continues.
		if (!ReachedShiftEnd())
			gameplayState = GameplayState.PLACEMENT;
	}
	#endregion
	
	override public bool ReachedShiftEnd()
	{
		if (shiftEnded)
			return true;

		if (IsShiftFailed())
			return true;

		// True once the current customer and the conveyor are both out of groceries, even if more
		// customers remain.
		if (!customer.HasGroceries() && !conveyor.HasGroceries())
			return true;

		return false;
	}
	
	override public bool ShouldSpawnNewBag()
	{
		// New bags keep coming for the whole shift, which is what allows several bags per
		// customer.
		if (shiftEnded)
			return false;
		else
			return true;
	}
}
