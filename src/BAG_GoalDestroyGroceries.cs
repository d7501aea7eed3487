/*
 * Shows goalValue, a float kept by the star-goal base, on HUD labels and turns it into zero to
 * three stars against three set thresholds. Show builds the labels, Update rewrites them only when
 * goalValue differs from the last value shown, and DoResultsPanelTally rolls the count up on the
 * results screen until it reaches goalValue or SkipTally sets the flag that ends it early.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("BagIt_StarGoals/Destroy Groceries")]
public class BAG_GoalDestroyGroceries : BAG_StarGoal
{
	public int destroyedForOneStar;					// star threshold increments
	public int destroyedForTwoStars;				// star threshold increments
	public int destroyedForThreeStars;				// star threshold increments

	/// <summary>
	/// Set only by SkipTally and read by the tally loop; nothing here resets it.
	/// </summary>
	private bool skipTally;
	private SpriteText[] scoreLabels;
	
	/// <summary>
	/// Starts at 0 to match the "0" text Show writes, so labels change only once goalValue moves.
	/// </summary>
	private float prevGoalValue = 0;
			
	//---------------------------------
	// monobehavior methods
	
	void Update()
	{
		if ( prevGoalValue != goalValue )
		{
			foreach ( SpriteText label in scoreLabels )
			{
				label.Text = string.Format("{0}", goalValue);
			}
			prevGoalValue = goalValue;
		}
	}
	
	//---------------------------------
	// goal interface methods
	
	public override void Show()
	{
		GameObject go = GameObject.Instantiate(Settings.Gui.itemsDestroyedPrefab) as GameObject;
		go.transform.parent = Managers.Game.currentShift.hud.topLeft.transform;
		go.transform.localPosition = new Vector3(0.3f, -0.55f, 0.0f);
		
		// get the child labels
		scoreLabels = go.GetComponentsInChildren<SpriteText>();
		foreach (SpriteText text in scoreLabels)
		{
			text.Text = "0";
		}
	}
	
	public override void Hide()
	{
		foreach (SpriteText text in scoreLabels)
		{
			text.Hide(true);
		}
	}
	
	public override float GetStarValue( int starIndex )
	{
		switch ( starIndex )
		{
			case 0:
				return destroyedForOneStar;
			case 1:
				return destroyedForTwoStars;
			case 2:
				return destroyedForThreeStars;
		}
		// Any index outside 0 to 2 yields 0.
		return 0;
	}
	
	public override int GetStarsAchieved()
	{
		// Checked highest first, so with thresholds 5, 10 and 20 a goalValue of 12 fails the first
		// test and returns 2.
		if ( goalValue >= destroyedForThreeStars )
		{
			return 3;	
		}
		else if ( goalValue >= destroyedForTwoStars )
		{
			return 2;
		}
		else if ( goalValue >= destroyedForOneStar )
		{
			return 1;
		}
		return 0;
	}
	
	public override IEnumerator DoResultsPanelTally( BAG_Results resultsScreen )
	{
		DateTime lastTime = System.DateTime.Now;
		int tallySoundInstance = Managers.Audio.PlaySound( (AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_UI_Results_ScoreRoll_02"), true, true);
		
		float tallyValue = 0.0f;
		resultsScreen.SetTallyValue("0");
		while ( tallyValue < goalValue && !skipTally )
		{
			DateTime currentTime = System.DateTime.Now;
			// Wall-clock time between frames sets the roll speed, e.g. a tallySpeed of 10 over a
			// 0.5 s frame adds 5.
			float elapsedTime = (float)(currentTime - lastTime).TotalSeconds;
			lastTime = currentTime;
			
			tallyValue += (tallySpeed * elapsedTime);
			tallyValue = Mathf.Clamp(tallyValue, 0, goalValue); // clamping here to prevent "overshoot"
			// The all-# custom format prints nothing for zero and rounds away fractions, which is
			// why "0" is written before the loop.
			resultsScreen.SetTallyValue( string.Format("{0:######}", tallyValue) );
			
			if ( tallyValue >= destroyedForOneStar )
			{
				resultsScreen.AchieveStar(0);
			}
			if ( tallyValue >= destroyedForTwoStars )
			{
				resultsScreen.AchieveStar(1);
			}
			if ( tallyValue >= destroyedForThreeStars )
			{
				resultsScreen.AchieveStar(2);
			}
			
			yield return null;
		}
		
		// make sure the values are set just in case the tally speed and timing allows it to not "hit" the exact value (overshoot was not allowed so thats not it)
		if (goalValue > 0)
		{
			resultsScreen.SetTallyValue( string.Format("{0:######}", goalValue) );
		}
		
		// Repeated after the loop because a skipped tally exits before the running value reaches
		// these thresholds.
		if ( goalValue >= destroyedForOneStar )
		{
			resultsScreen.AchieveStar(0);
		}
		if ( goalValue >= destroyedForTwoStars )
		{
			resultsScreen.AchieveStar(1);
		}
		if ( goalValue >= destroyedForThreeStars )
		{
			resultsScreen.AchieveStar(2);
		}
		
		Managers.Audio.StopSound( tallySoundInstance );
	}
	
	public override string GetFailMessage()
	{
		if (failMessage == string.Empty)
		{
			failMessage = "GamePlay.Goals.Destroy.Fail";
		}
		return LanguageManager.String_TryGetValue(failMessage);
	}
	
	public override void SkipTally()
	{
		skipTally = true;
	}
}
