/*
 * Turns gameplay events into score, time and strike changes for each game mode, using the score,
 * starMode and effect helpers of BAG_BaseScoringRules. BAG_DefaultScoringHooks sets the shared
 * rules, where each event scores according to the star mode (SCORE, SAVE or DESTROY). Each mode
 * class listed under the BagIt_Rules component menu derives from it and overrides only the hooks
 * it changes, often calling base first and adding strike or time bonuses after. Overrides that
 * just call base keep the default behaviour, and empty overrides switch a rule off for that mode.
 */
using UnityEngine;

/// <summary>
/// SCORE mode adds or removes each grocery's own score value plus fixed bonuses, SAVE mode counts
/// items kept, and DESTROY mode here scores only five-in-a-row derbies.
/// </summary>
public class BAG_DefaultScoringHooks : BAG_BaseScoringRules
{
	public override void GroceryAdded(GroceryData grocery)
	{
		//Random Item
		if (starMode == StarMode.SCORE)
		{
			score += grocery.scoreValue;
			ShowGroceryScoreVFX(grocery, grocery.scoreValue, string.Empty);
		}
		else if (starMode == StarMode.SAVE)
		{
			// In SAVE mode every bagged item counts as one, whatever its score value.
			score += 1;
			ShowGroceryScoreVFX(grocery, 1f, string.Empty);
		}
	}

	public override void GroceryBroken(GroceryData grocery)
	{
		//Random Item
		if (starMode == StarMode.SCORE)
		{
			// Only SCORE mode loses points for a broken item; other modes ignore it here.
			score -= grocery.scoreValue;
			ShowGroceryScoreVFX(grocery, -grocery.scoreValue, string.Empty);
		}
	}

	public override void SpeedBagger(GroceryData grocery)
	{
		// Fixed bonus of 250 in SCORE mode or 3 in SAVE mode; DESTROY mode earns nothing.
		if (starMode == StarMode.SCORE)
		{
			score += 250;
			ShowGroceryScoreVFX(grocery, 250f, LanguageManager.String_TryGetValue("GamePlay.Scoring.SpeedBagger"), 1f);
		}
		else if (starMode == StarMode.SAVE)
		{
			score += 3;
			ShowGroceryScoreVFX(grocery, 3f, LanguageManager.String_TryGetValue("GamePlay.Scoring.SpeedBagger"), 1f);
		}
	}

	public override void SuperSpeedBagger(GroceryData grocery)
	{
		// Same pattern as SpeedBagger, with 500 and 5.
		if (starMode == StarMode.SCORE)
		{
			score += 500;
			ShowGroceryScoreVFX(grocery, 500f, LanguageManager.String_TryGetValue("GamePlay.Scoring.SuperSpeedBagger"), 1f);
		}
		else if (starMode == StarMode.SAVE)
		{
			score += 5;
			ShowGroceryScoreVFX(grocery, 5f, LanguageManager.String_TryGetValue("GamePlay.Scoring.SuperSpeedBagger"), 1f);
		}
	}

	public override void DestructionDerby(GroceryData grocery)
	{
		// Five broken in a row costs 500 in SCORE mode but earns 5 in DESTROY mode; SAVE mode is
		// unaffected.
		if (starMode == StarMode.SCORE)
		{
			score -= 500;
			ShowGroceryScoreVFX(grocery, -500f, LanguageManager.String_TryGetValue("GamePlay.Scoring.5InARow"), 1f);
		}
		else if (starMode == StarMode.DESTROY)
		{
			score += 5;
			ShowGroceryScoreVFX(grocery, 5f, LanguageManager.String_TryGetValue("GamePlay.Scoring.5InARow"), 1f);
		}
	}

	public override void GroceryFellOffConveyor(GroceryData grocery)
	{
		//Save
		if (starMode == StarMode.SAVE)
		{
			// Only SAVE mode counts a dropped item, taking one point back.
			score -= 1;
			ShowGroceryScoreVFX(grocery, -1f, string.Empty);
		}
	}

	/// <summary>
	/// Fullness tiers are checked from the top, so a bag earns just one of 1000 (above 99), 500
	/// (above 89) or 250 (above 79) points, in SCORE mode only; 79 or below gets none. The two top
	/// tiers also play the bag-exit sound.
	/// </summary>
	public override void BagFinished(BagData bag)
	{
		//Completion
		if (bag.fullnessPercent > 99)
		{
			//Completion 100%
			if (starMode == StarMode.SCORE)
			{
				score += 1000;
				ShowBagVFX(1000f, LanguageManager.String_TryGetValue("GamePlay.Scoring.100PercentFull"));
				Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_Event_BagExit_Great_02"));
			}
		}
		else if (bag.fullnessPercent > 89)
		{
			//Completion 90%
			if (starMode == StarMode.SCORE)
			{
				score += 500;
				ShowBagVFX(500f, LanguageManager.String_TryGetValue("GamePlay.Scoring.90PercentFull"));
				Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_Event_BagExit_Great_02"));
			}
		}
		else if (bag.fullnessPercent > 79)
		{
			//Completion 80%
			if (starMode == StarMode.SCORE)
			{
				score += 250;
				ShowBagVFX(250f, LanguageManager.String_TryGetValue("GamePlay.Scoring.80PercentFull"));
			}
		}

		//Time Bonus
		if (starMode == StarMode.SCORE)
		{
			// Time bonus is 500 minus 10 per whole second beyond five. A bag started at 12.7 and
			// ended at 20.2 gives 20 - 12 - 5 = 3 seconds over, so 470 points. From 50 seconds
			// over, the bonus reaches zero and nothing is added. No effect is shown for it.
			float timeScore = 500f;
			int secondsOver = (int)bag.bagEndTime - (int)bag.bagStartTime - 5;
			if (secondsOver > 0)
				timeScore -= secondsOver * 10f;
			if (timeScore > 0f)
			{
				score += timeScore;
			}
		}
	}

	/// <summary>
	/// Pressing the bag button scores nothing under the default rules.
	/// </summary>
	public override void BagButtonPressed(BagData bag)
	{
	}

	public override void CustomerFinished(CustomerData customer)
	{
	}
	public override void ShiftFinished(CustomerData[] customers)
	{
	}
}

/// <summary>
/// Express lane gives broken items a strike text instead of a score effect, drops the derby rule,
/// and adds a strike bonus and flat completion points to every finished bag.
/// </summary>
[AddComponentMenu("BagIt_Rules/Express Lane Rules")]
public class BAG_ExpressLaneScoringHooks : BAG_DefaultScoringHooks
{
	//--Grocery
	public override void GroceryAdded(GroceryData grocery)
	{
		base.GroceryAdded(grocery);
	}

	public override void GroceryBroken(GroceryData grocery)
	{
		// Takes one point in any star mode and shows a zero value with the strike text instead of
		// a score.
		score -= 1;
		ShowGroceryScoreVFX(grocery, 0f, LanguageManager.String_TryGetValue("GamePlay.Scoring.Endless.Minus1Strike"));
	}

	//--Special
	public override void SpeedBagger(GroceryData grocery)
	{
		base.SpeedBagger(grocery);
	}

	public override void SuperSpeedBagger(GroceryData grocery)
	{
		base.SuperSpeedBagger(grocery);
	}

	/// <summary>
	/// Empty override removes both the default derby penalty and its reward.
	/// </summary>
	public override void DestructionDerby(GroceryData grocery)
	{
		//No Penalty / Strikes
	}

	//--Save
	public override void GroceryFellOffConveyor(GroceryData grocery)
	{
		base.GroceryFellOffConveyor(grocery);
	}

	//--Completion
	public override void BagFinished(BagData bag)
	{
		// The base SCORE-mode tiers and time bonus apply first; the strike bonus and the extra
		// points below apply in every star mode.
		base.BagFinished(bag);
		ApplyStrikeBonus(1);
		// A full bag adds 50 on top of the base payout, so in SCORE mode a 100% bag earns 1000 +
		// 50 plus its time bonus.
		if (bag.fullnessPercent > 99)
		{
			//Completion 100%
			score += 50;
			ShowTextVFX(new Vector2(0.5f, 0.5f), LanguageManager.String_TryGetValue("GamePlay.Scoring.Endless.100Full"), TextEffect.RotateScaleIn, Color.green, 1f, 1.3f, 0.5f);
			ShowTextVFX(new Vector2(0.5f, 0.45f), LanguageManager.String_TryGetValue("GamePlay.Scoring.Endless.50Points"), TextEffect.RotateScaleIn, Color.green, 1f, 0.75f, 0.75f);
		}
		else if (bag.fullnessPercent > 94)
		{
			//Completion 95%
			score += 20;
			ShowTextVFX(new Vector2(0.5f, 0.5f), LanguageManager.String_TryGetValue("GamePlay.Scoring.Endless.Over95Full"), TextEffect.RotateScaleIn, Color.green, 1f, 1.2f, 0.5f);
			ShowTextVFX(new Vector2(0.5f, 0.45f), LanguageManager.String_TryGetValue("GamePlay.Scoring.Endless.20Points"), TextEffect.RotateScaleIn, Color.green, 1f, 0.75f, 0.75f);
		}
		else
		{
			//Completion 85%
			score += 5;
			// This branch takes every bag at 94 or below, so any finished bag gets at least 5.
			ShowTextVFX(new Vector2(0.5f, 0.5f), LanguageManager.String_TryGetValue("GamePlay.Scoring.Endless.Over85Full"), TextEffect.RotateScaleIn, Color.green, 1f, 1f, 0.5f);
			ShowTextVFX(new Vector2(0.5f, 0.45f), LanguageManager.String_TryGetValue("GamePlay.Scoring.Endless.5Points"), TextEffect.RotateScaleIn, Color.green, 1f, 0.75f, 0.75f);
		}
	}

	public override void BagButtonPressed(BagData bag)
	{
		base.BagButtonPressed(bag);
	}

	public override void CustomerFinished(CustomerData customer)
	{
		base.CustomerFinished(customer);
	}
	public override void ShiftFinished(CustomerData[] customers)
	{
		base.ShiftFinished(customers);
	}
}

/// <summary>
/// Multi bag keeps the default rules and adds a strike bonus of one for each finished bag.
/// </summary>
[AddComponentMenu("BagIt_Rules/Multi Bag Rules")]
public class BAG_MultiBagScoringHooks : BAG_DefaultScoringHooks
{
	//--Grocery
	public override void GroceryAdded(GroceryData grocery)
	{
		base.GroceryAdded(grocery);
	}

	public override void GroceryBroken(GroceryData grocery)
	{
		base.GroceryBroken(grocery);
	}

	//--Special
	public override void SpeedBagger(GroceryData grocery)
	{
		base.SpeedBagger(grocery);
	}

	public override void SuperSpeedBagger(GroceryData grocery)
	{
		base.SuperSpeedBagger(grocery);
	}

	public override void DestructionDerby(GroceryData grocery)
	{
		base.DestructionDerby(grocery);
	}

	//--Save
	public override void GroceryFellOffConveyor(GroceryData grocery)
	{
		base.GroceryFellOffConveyor(grocery);
	}

	//--Completion
	public override void BagFinished(BagData bag)
	{
		base.BagFinished(bag);
		ApplyStrikeBonus(1);
	}

	public override void BagButtonPressed(BagData bag)
	{
		base.BagButtonPressed(bag);
	}

	public override void CustomerFinished(CustomerData customer)
	{
		base.CustomerFinished(customer);
	}
	public override void ShiftFinished(CustomerData[] customers)
	{
		base.ShiftFinished(customers);
	}
}

/// <summary>
/// Power surge makes broken and dropped items cost time and lets finished bags buy time by
/// fullness. The strike bonus comes from pressing the bag button.
/// </summary>
[AddComponentMenu("BagIt_Rules/Power Surge Rules")]
public class BAG_PowerSurgeScoringHooks : BAG_DefaultScoringHooks
{
	//--Grocery
	public override void GroceryAdded(GroceryData grocery)
	{
		base.GroceryAdded(grocery);
	}

	public override void GroceryBroken(GroceryData grocery)
	{
		// Costs one point and five seconds, replacing the default SCORE-mode penalty.
		score -= 1;
		ApplyTimeBonus(grocery, -5, SpriteText.Anchor_Pos.Middle_Center);
	}

	//--Special
	public override void SpeedBagger(GroceryData grocery)
	{
		base.SpeedBagger(grocery);
	}

	public override void SuperSpeedBagger(GroceryData grocery)
	{
		base.SuperSpeedBagger(grocery);
	}

	public override void DestructionDerby(GroceryData grocery)
	{
		base.DestructionDerby(grocery);
	}

	//--Save
	public override void GroceryFellOffConveyor(GroceryData grocery)
	{
		// Costs two seconds. The base call is not made, so SAVE mode loses no point for a drop.
		ApplyTimeBonus(grocery, -2, SpriteText.Anchor_Pos.Middle_Right);
	}

	//--Completion
	public override void BagFinished(BagData bag)
	{
		// After the base scoring, every finished bag adds time: 60 seconds above 99, 30 above 94,
		// 15 above 74, and 10 for any other bag.
		base.BagFinished(bag);
		if (bag.fullnessPercent > 99)
		{
			//Completion 100%
			ShowTextVFX(new Vector2(0.5f, 0.5f), LanguageManager.String_TryGetValue("GamePlay.Scoring.PowerSurge.100Full"), TextEffect.RotateScaleIn, Color.green, 1f, 1.3f, 0.5f);
			ShowTextVFX(new Vector2(0.5f, 0.45f), LanguageManager.String_TryGetValue("GamePlay.Scoring.PowerSurge.60Sec"), TextEffect.RotateScaleIn, Color.green, 1f, 0.75f, 0.75f);
			ApplyTimeBonus(60f);
		}
		else if (bag.fullnessPercent > 94)
		{
			//Completion 95%
			ShowTextVFX(new Vector2(0.5f, 0.5f), LanguageManager.String_TryGetValue("GamePlay.Scoring.PowerSurge.Over95Full"), TextEffect.RotateScaleIn, Color.green, 1f, 1.2f, 0.5f);
			ShowTextVFX(new Vector2(0.5f, 0.45f), LanguageManager.String_TryGetValue("GamePlay.Scoring.PowerSurge.30Sec"), TextEffect.RotateScaleIn, Color.green, 1f, 0.75f, 0.75f);
			ApplyTimeBonus(30f);
		}
		else if (bag.fullnessPercent > 74)
		{
			//Completion 75%
			ShowTextVFX(new Vector2(0.5f, 0.5f), LanguageManager.String_TryGetValue("GamePlay.Scoring.PowerSurge.Over75Full"), TextEffect.RotateScaleIn, Color.green, 1f, 1f, 0.5f);
			ShowTextVFX(new Vector2(0.5f, 0.45f), LanguageManager.String_TryGetValue("GamePlay.Scoring.PowerSurge.15Sec"), TextEffect.RotateScaleIn, Color.green, 1f, 0.75f, 0.75f);
			ApplyTimeBonus(15f);
		}
		else
		{
			//Completion 50%
			ShowTextVFX(new Vector2(0.5f, 0.5f), LanguageManager.String_TryGetValue("GamePlay.Scoring.PowerSurge.Over50Full"), TextEffect.RotateScaleIn, Color.green, 1f, 1f, 0.5f);
			ShowTextVFX(new Vector2(0.5f, 0.45f), LanguageManager.String_TryGetValue("GamePlay.Scoring.PowerSurge.10Sec"), TextEffect.RotateScaleIn, Color.green, 1f, 0.75f, 0.75f);
			ApplyTimeBonus(10f);
		}
	}

	public override void BagButtonPressed(BagData bag)
	{
		base.BagButtonPressed(bag);
		// The strike bonus is tied to the button press here, not to the bag finishing.
		ApplyStrikeBonus(1);
	}

	public override void CustomerFinished(CustomerData customer)
	{
		base.CustomerFinished(customer);
	}
	public override void ShiftFinished(CustomerData[] customers)
	{
		base.ShiftFinished(customers);
	}
}

/// <summary>
/// Rampage lane counts broken items in DESTROY mode, gives time for combos of breaks, and scores
/// nothing for finished bags.
/// </summary>
[AddComponentMenu("BagIt_Rules/Rampage Lane Rules")]
public class BAG_RampageLaneScoringHooks : BAG_DefaultScoringHooks
{
	/// <summary>
	/// Holds the combo effect last returned by ShowTextVFX; it is passed back in on the next combo
	/// update.
	/// </summary>
	BAG_TextEffect comboTextEffect = null;

	//--Grocery
	public override void GroceryAdded(GroceryData grocery)
	{
		base.GroceryAdded(grocery);
	}

	public override void GroceryBroken(GroceryData grocery)
	{
		//Destruction Count
		if (starMode == StarMode.DESTROY)
		{
			// Breaking scores only in DESTROY mode; SCORE mode has no penalty here.
			score += 1;
			ShowGroceryScoreVFX(grocery, 1f, string.Empty);
		}
	}

	//--Special
	public override void SpeedBagger(GroceryData grocery)
	{
		base.SpeedBagger(grocery);
	}

	public override void SuperSpeedBagger(GroceryData grocery)
	{
		base.SuperSpeedBagger(grocery);
	}

	public override void DestructionDerby(GroceryData grocery)
	{
		//No Penalty / Strikes
	}

	public override void GroceryBrokenCombo(int numInRow)
	{
		// A single break shows no combo text; from two up, the count is drawn at the upper left in
		// red.
		if (numInRow > 1)
			comboTextEffect = ShowTextVFX(new Vector2(0f, 0.9f), " " + numInRow.ToString() + LanguageManager.String_TryGetValue("GamePlay.Scoring.EndlessRampage.ItemCombo"), TextEffect.PopInTranslate, new Color(1f, 0f, 0f), 2f, 0.75f, 0f, new Vector3(4f, 0f, 0f), SpriteText.Anchor_Pos.Upper_Left, comboTextEffect);
	}

	/// <summary>
	/// For example, a run of 8 fails the 10 test and takes the 7 tier, adding 20 seconds; runs
	/// under 3 earn nothing.
	/// </summary>
	public override void GroceryBrokenComboEnded(int numInRow)
	{
		// Tiers are checked from highest down so a run earns only its largest bonus.
		if (numInRow >= 10)
		{
			ApplyTimeBonus(30f, false);
			ShowTextVFX(new Vector2(0.5f, 0.5f), LanguageManager.String_TryGetValue("GamePlay.Scoring.EndlessRampage.Funstoppable"), TextEffect.RotateScaleIn, Color.green, 1f, 1.2f, 0.5f);
			ShowTextVFX(new Vector2(0.5f, 0.45f), LanguageManager.String_TryGetValue("GamePlay.Scoring.EndlessRampage.30Sec"), TextEffect.RotateScaleIn, Color.green, 1f, 1f, 0.75f);
		}
		else if (numInRow >= 7)
		{
			ApplyTimeBonus(20f, false);
			ShowTextVFX(new Vector2(0.5f, 0.5f), LanguageManager.String_TryGetValue("GamePlay.Scoring.EndlessRampage.Crushapalooza"), TextEffect.RotateScaleIn, Color.green, 1f, 1.15f, 0.5f);
			ShowTextVFX(new Vector2(0.5f, 0.45f), LanguageManager.String_TryGetValue("GamePlay.Scoring.EndlessRampage.20Sec"), TextEffect.RotateScaleIn, Color.green, 1f, 0.75f, 0.75f);
		}
		else if (numInRow >= 5)
		{
			ApplyTimeBonus(10f, false);
			ShowTextVFX(new Vector2(0.5f, 0.5f), LanguageManager.String_TryGetValue("GamePlay.Scoring.EndlessRampage.Slamtastic"), TextEffect.RotateScaleIn, Color.green, 1f, 1.1f, 0.5f);
			ShowTextVFX(new Vector2(0.5f, 0.45f), LanguageManager.String_TryGetValue("GamePlay.Scoring.EndlessRampage.10Sec"), TextEffect.RotateScaleIn, Color.green, 1f, 0.75f, 0.75f);
		}
		else if (numInRow >= 3)
		{
			ApplyTimeBonus(5f, false);
			ShowTextVFX(new Vector2(0.5f, 0.5f), LanguageManager.String_TryGetValue("GamePlay.Scoring.EndlessRampage.Smashing"), TextEffect.RotateScaleIn, Color.green, 1f, 1f, 0.5f);
			ShowTextVFX(new Vector2(0.5f, 0.45f), LanguageManager.String_TryGetValue("GamePlay.Scoring.EndlessRampage.5Sec"), TextEffect.RotateScaleIn, Color.green, 1f, 0.75f, 0.75f);
		}
	}

	//--Save
	public override void GroceryFellOffConveyor(GroceryData grocery)
	{
		base.GroceryFellOffConveyor(grocery);
	}

	//--Completion
	public override void BagFinished(BagData bag)
	{
	}

	public override void BagButtonPressed(BagData bag)
	{
		base.BagButtonPressed(bag);
	}

	public override void CustomerFinished(CustomerData customer)
	{
		base.CustomerFinished(customer);
	}
	public override void ShiftFinished(CustomerData[] customers)
	{
		base.ShiftFinished(customers);
	}
}

/// <summary>
/// Rampage lets broken items score in both SCORE and DESTROY mode, scores nothing for finished
/// bags, and keeps the default derby rule.
/// </summary>
[AddComponentMenu("BagIt_Rules/Rampage Rules")]
public class BAG_RampageScoringHooks : BAG_DefaultScoringHooks
{
	//--Grocery
	public override void GroceryAdded(GroceryData grocery)
	{
		base.GroceryAdded(grocery);
	}

	public override void GroceryBroken(GroceryData grocery)
	{
		//Random Item
		if (starMode == StarMode.SCORE)
		{
			// In SCORE mode a broken item adds its score value, where the default rules subtract
			// it, and shows no effect.
			score += grocery.scoreValue;
		}
		//Destruction Count
		else if (starMode == StarMode.DESTROY)
		{
			score += 1;
			ShowGroceryScoreVFX(grocery, 1f, string.Empty);
		}
	}

	//--Special
	public override void SpeedBagger(GroceryData grocery)
	{
		base.SpeedBagger(grocery);
	}

	public override void SuperSpeedBagger(GroceryData grocery)
	{
		base.SuperSpeedBagger(grocery);
	}

	public override void DestructionDerby(GroceryData grocery)
	{
		base.DestructionDerby(grocery);
	}

	//--Save
	public override void GroceryFellOffConveyor(GroceryData grocery)
	{
		base.GroceryFellOffConveyor(grocery);
	}

	//--Completion
	public override void BagFinished(BagData bag)
	{
	}

	public override void BagButtonPressed(BagData bag)
	{
		base.BagButtonPressed(bag);
	}

	public override void CustomerFinished(CustomerData customer)
	{
		base.CustomerFinished(customer);
	}
	public override void ShiftFinished(CustomerData[] customers)
	{
		base.ShiftFinished(customers);
	}
}

/// <summary>
/// Single bag defers every hook to the default rules; BagButtonPressed is not overridden, so the
/// default empty one applies.
/// </summary>
[AddComponentMenu("BagIt_Rules/Single Bag Rules")]
public class BAG_SingleBagScoringHooks : BAG_DefaultScoringHooks
{
	//--Grocery
	public override void GroceryAdded(GroceryData grocery)
	{
		base.GroceryAdded(grocery);
	}

	public override void GroceryBroken(GroceryData grocery)
	{
		base.GroceryBroken(grocery);
	}

	//--Special
	public override void SpeedBagger(GroceryData grocery)
	{
		base.SpeedBagger(grocery);
	}

	public override void SuperSpeedBagger(GroceryData grocery)
	{
		base.SuperSpeedBagger(grocery);
	}

	public override void DestructionDerby(GroceryData grocery)
	{
		base.DestructionDerby(grocery);
	}

	//--Completion
	public override void BagFinished(BagData bag)
	{
		base.BagFinished(bag);
	}

	//--Save
	public override void GroceryFellOffConveyor(GroceryData grocery)
	{
		base.GroceryFellOffConveyor(grocery);
	}

	public override void CustomerFinished(CustomerData customer)
	{
		base.CustomerFinished(customer);
	}
	public override void ShiftFinished(CustomerData[] customers)
	{
		base.ShiftFinished(customers);
	}
}
