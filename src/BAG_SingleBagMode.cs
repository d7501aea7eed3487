/*
 * Runs a shift with a single customer and a single bag, ending as soon as that bag is finished.
 * PlayShift feeds the first customer's groceries onto the conveyor until shiftEnded is set. When
 * autobagAtEnd is on, the last settled grocery starts FinishCurrentBag. The EventBagFinished
 * listener then ends the shift, whether the bag was closed automatically or by the player.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("BagIt_Modes/Single Bag Mode")]
public class BAG_SingleBagMode : BAG_BaseMode
{
	private BAG_Customer customer;
	// user options
	public bool autobagAtEnd = true;
	// Use this for initialization
	protected override void Initialize()
	{
		// A scoring rules component on the object is reused; single-bag hooks are added only when
		// there is none.
		scoringRules = GetComponent<BAG_BaseScoringRules>();
		if (scoringRules == null)
		{
			scoringRules = gameObject.AddComponent<BAG_SingleBagScoringHooks>();
		}
		base.Initialize();
	}

	protected override void SetupEnvironment()
	{
		AudioClip[] music = null;

		if (puzzleMode)
		{
			// Chinese builds for these targets get the two standard gameplay layers instead of the
			// puzzle track.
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
	
	protected override IEnumerator StartShift()
	{
		hud.ShowHUD();
		
		yield return null;
	}
	
	protected override IEnumerator PlayShift()
	{
		customer = customers[0];
		if (customer == null)
		{
			Debug.LogError("No customers defined!  A customer is needed to act as a source of groceries.");
			yield break;
		}

		customer.BeginCustomer();

		gameplayState = GameplayState.PLACEMENT;
		// Groceries keep spawning, one per ready frame, until a finished bag sets shiftEnded.
		while (!shiftEnded)
		{
			if (customer.HasGroceries() &&
			    conveyor.ReadyToSpawnGrocery())
			{
				conveyor.SpawnGrocery(customer.GetNextGroceryObject());
			}
			yield return null;
		}
		
		customer.EndCustomer();
		// The single customer's data goes into the slot at currentCustomerIndex.
		finishedCustomers[currentCustomerIndex] = customer.customerData;
	}
	
	protected override IEnumerator EndShift()
	{
		hud.HideHUD();
		
		yield return null;
	}
	
	#region Events
	public void OnFinalGrocerySettled(EventBase evt)
	{
		if (!autobagAtEnd || shiftEnded)
			return;
		
		StartCoroutine(FinishCurrentBag());
	}
	
	public void OnBagFinished(EventBase evt)
	{
		// Any finished bag ends the shift, because this mode has only one.
		shiftEnded = true;
	}
	#endregion
	
	override public bool ReachedShiftEnd()
	{
		if (shiftEnded)
			return true;
		
		// Unlike the multi-bag mode, this check does not consult IsShiftFailed.
		if (!customer.HasGroceries() && !conveyor.HasGroceries())
			return true;
		
		return false;
	}
	
	override public bool ShouldSpawnNewBag()
	{
		return false;
	}
}
