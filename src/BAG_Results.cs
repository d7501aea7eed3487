/*
 * Runs the results screen shown when a shift ends. Show calls Setup to localize the titles, spawn
 * the pack icon and the tally prefab, collapse the buttons and fit them to the screen and ads. It
 * then animates the panel in and branches into a success or failure coroutine. The success branch
 * passes this component to the star goal's tally coroutine; SetTallyValue and AchieveStar are the
 * public hooks for updating the tally labels and filling stars, and Update lets a lifted finger
 * skip the tally. The level-select, replay and next buttons stay disabled until either branch ends
 * in ActivateButtons; their tap delegates then leave the screen.
 */
using UnityEngine;
using System.Collections;

public class BAG_Results : MonoBehaviour
{
	/// <summary>
	/// Localization keys that Setup assigns to levelCompleteLabel: the failure key when progression
	/// is not allowed or there is no current shift, the success key otherwise.
	/// </summary>
	private const string failureText = "GamePlay.Results.Fail.Title";
	private const string successText = "GamePlay.Results.Success.Title";
	public SpriteText shiftNameLabel;
	public SpriteText shiftNameLabelShadow;
	public SpriteText levelCompleteLabel;
	public Transform iconPosition;
	public Transform tallyPosition;
	public Sprite highScoreSprite;
	public GameObject starParent;
	public PackedSprite[] starSprites;
	public PackedSprite[] starFillSprites;
	public SpriteText[] starValueLabels;
	public SpriteText failureLabel;
	public BAG_MedalsUI medalsComponent;
	public UIPanel levelSelectButtonPanel;
	public UIButton levelSelectButton;
	public UIPanel replayButtonPanel;
	public UIButton replayButton;
	public UIPanel nextButtonPanel;
	public UIButton nextButton;
	public UIPanel leaderboardButtonPanel;
	public UIButton leaderboardButton;
	public UIButton feedbackButton;
	/// <summary>
	/// Built in Start with a 3-second argument; FeedbackButtonDelegate checks it, and
	/// OnApplicationPause tells it when the app resumes.
	/// </summary>
	private ButtonSpamProtector feedbackBSP;
	public GameObject scoreLabelPrefab;
	public GameObject savedLabelPrefab;
	public GameObject destroyedLabelPrefab;
	public GameObject clockIconPrefab;
	public GameObject timeLabelPrefab;
	public GameObject bagCountPrefab;
	public PackedSprite[] sparkleSprites;
	private UIPanel resultsPanel;
	/// <summary>
	/// One flag per star, set by AchieveStar so each star's animation and sound play once even if
	/// the same index is reported again.
	/// </summary>
	private bool[] starThresholdPassed;
	/// <summary>
	/// Filled by Setup only on the success path, with up to two labels from the tally prefab;
	/// SetTallyValue writes the same text to every entry.
	/// </summary>
	private SpriteText[] scoreLabels;
	/// <summary>
	/// Touch count from the previous frame, compared in Update to detect a finger leaving the
	/// screen.
	/// </summary>
	private int lastTouchCount;
	private PackedSprite modeIconSprite;
	private Color backgroundColor;
	/// <summary>
	/// Final scale the button panels spring to in Show; PositionUIForAds lowers it to 0.8, and it
	/// must do so in Setup before Show reads it.
	/// </summary>
	private float buttonScale = 1f;
	
	//Awake is called when the script instance is being loaded.
	private void Awake()
	{
		// Cached here because Show calls BringIn on it.
		resultsPanel = GetComponent<UIPanel>();
		starThresholdPassed = new bool[3];
		for(int i = 0; i < starThresholdPassed.Length; i++)
		{
			starThresholdPassed[i] = false;
		}
	}
	
	//Start is called just before any of the Update methods is called the first time.
	private void Start()
	{
		// Created before the Fuhu early return, so OnApplicationPause can reach it on every build
		// target.
		feedbackBSP = new ButtonSpamProtector(3f);
		
		// On Fuhu builds the feedback button and its child buttons are disabled and hidden, and
		// FeedbackButtonDelegate is never registered.
		if(BuildSettings.BuildTarget == HVBuildTarget.Fuhu)
		{
			//hide button
			feedbackButton.controlIsEnabled = false;
			UIButton[] buttons = feedbackButton.GetComponentsInChildren<UIButton>();
			for(int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Hide(true);
			}
			return;
		}
		
		feedbackButton.SetInputDelegate(FeedbackButtonDelegate);
	}
	
	//Update is called every frame, if the MonoBehaviour is enabled.
	private void Update()
	{
		// A drop in touch count from the last frame means at least one finger lifted. For example,
		// 1 last frame and 0 now calls SkipTally; going from 0 to 1 does not.
		if(lastTouchCount > 0 && Input.touchCount < lastTouchCount)
		{
			//we just lifted our finger off the screen
			//this skips the tally sequence
			Managers.Game.currentShift.starGoal.SkipTally();
		}
		
		// Stored after the comparison so next frame compares against this frame's count.
		lastTouchCount = Input.touchCount;
	}
	
	//Initializes and hides buttons for animation
	private void Setup(bool allowProgression, ShiftData startShiftData, ShiftData endShiftData)
	{
		LanguageLocaliseSpriteTextValue locComponent = null;
		if(Managers.Game.currentShift != null && Managers.Game.currentShift.shiftData != null)
		{
			//localize shift name
			locComponent = shiftNameLabel.GetComponent<LanguageLocaliseSpriteTextValue>();
			locComponent.key = Managers.Game.currentShift.shiftData.name;
			locComponent.Refresh();
			
			locComponent = shiftNameLabelShadow.GetComponent<LanguageLocaliseSpriteTextValue>();
			locComponent.key = Managers.Game.currentShift.shiftData.name;
			locComponent.Refresh();
		}
		
		//instantiate icon prefab
		if(Managers.Game.currentShiftPack != null && Managers.Game.currentShiftPack.packTypePrefab != null)
		{
			// The icon is parented to this panel so it moves with it; if the pack has no prefab,
			// modeIconSprite stays null and Show skips the icon animation.
			GameObject iconObject = Instantiate(Managers.Game.currentShiftPack.packTypePrefab, iconPosition.position, Quaternion.identity) as GameObject;
			iconObject.transform.parent = transform;
			modeIconSprite = iconObject.GetComponent<PackedSprite>();
			modeIconSprite.SetSize(3.5f, 3.6f);
		}
		
		// Star fills start at zero scale; AchieveStar springs each one to full size when its
		// threshold is reached.
		for(int i = 0; i < starFillSprites.Length; i++)
		{
			starFillSprites[i].transform.localScale = Vector3.zero;
		}
		
		if(allowProgression && Managers.Game.currentShift != null)
		{
			//localize level complete
			locComponent = levelCompleteLabel.GetComponent<LanguageLocaliseSpriteTextValue>();
			locComponent.key = successText;
			locComponent.Refresh();
			
			//instantiate appropriate scoring prefab
			GameObject scoreLabelObject = null;
			// Picks the tally layout from the shift's star mode: SCORE, SAVE, DESTROY and TIME
			// each have their own prefab.
			switch(Managers.Game.currentShift.scoringRules.starMode)
			{
			case StarMode.SCORE:
				scoreLabelObject = scoreLabelPrefab;
				break;
			case StarMode.SAVE:
				scoreLabelObject = savedLabelPrefab;
				break;
			case StarMode.DESTROY:
				scoreLabelObject = destroyedLabelPrefab;
				break;
			case StarMode.TIME:
				scoreLabelObject = timeLabelPrefab;
				break;
			}
			
			GameObject scoringLabelsObject = Instantiate(scoreLabelObject, tallyPosition.position, Quaternion.identity) as GameObject;
			scoringLabelsObject.transform.parent = transform;
			
			//retrieve tally labels
			scoreLabels = new SpriteText[2];
			
			int index = 0;
			SpriteText[] tempSpriteTexts = scoringLabelsObject.GetComponentsInChildren<SpriteText>();
			foreach(SpriteText labels in tempSpriteTexts)
			{
				if(labels.name.Contains("ScoreLabel"))
				{
					scoreLabels[index] = labels;
					index++;
				}
			}
			
			//hide failure label
			failureLabel.Hide(true);
		}
		else
		{
			//localize failure label
			locComponent = levelCompleteLabel.GetComponent<LanguageLocaliseSpriteTextValue>();
			locComponent.key = failureText;
			locComponent.Refresh();
		}
		
		// Hidden at zero scale; the success branch fades and scales it in only on a new high
		// score.
		highScoreSprite.transform.localScale = Vector3.zero;
		
		if(Managers.Game.currentShift != null)
		{
			//setup medal UI
			medalsComponent.Setup(startShiftData);
		}
		
		for(int i = 0; i < sparkleSprites.Length; i++)
		{
			// Sparkles start fully transparent white; SparkleSequence fades them in and out.
			sparkleSprites[i].SetColor(new Color(1f,1f,1f,0f));
		}
		
		//set final button states to minimized
		levelSelectButtonPanel.transform.localScale = Vector3.zero;
		replayButtonPanel.transform.localScale = Vector3.zero;
		nextButtonPanel.transform.localScale = Vector3.zero;
		leaderboardButtonPanel.transform.localScale = Vector3.zero;
		
		// Screen-width placement must come first: PositionUIForAds translates from these positions
		// and sets buttonScale.
		PositionUIForScreenWidth();
		
		if(AdvertManager.IsDisplayingBanner() || BuildSettings.BuildVariant == HVBuildVariant.Lite)
		{
			PositionUIForAds();
		}
	}

	/// <summary>
	/// Coroutine: a caller that yields on it resumes only after the success or failure branch has
	/// finished and the buttons are enabled.
	/// </summary>
	public IEnumerator Show(bool shiftSuccess, ShiftData startShiftData, ShiftData endShiftData)
	{
		// Must run first because it sets modeIconSprite, scoreLabels and buttonScale, which the
		// rest of this method and the branches rely on.
		Setup(shiftSuccess, startShiftData, endShiftData);
		
		if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
		{
			//show banner
			LiteManager.Banner_Show(false, LiteManager.LiteBannerDelegate_Results);
		}
				
		//bring in results panel
		resultsPanel.BringIn();
			
		//bring in level complete text
		AnimatePosition.Do(shiftNameLabel.gameObject, EZAnimation.ANIM_MODE.FromTo, shiftNameLabel.transform.localPosition + Vector3.right*4f, 
				shiftNameLabel.transform.localPosition, EZAnimation.backOut,
				0.5f, 0f, null, null);
		
		//shadow
		AnimatePosition.Do(shiftNameLabelShadow.gameObject, EZAnimation.ANIM_MODE.FromTo, shiftNameLabelShadow.transform.localPosition + Vector3.right*4f, 
				shiftNameLabelShadow.transform.localPosition, EZAnimation.backOut,
				0.5f, 0f, null, null);
		
		//set alpha to 0 to prep for fade-in
		Color prepColor = shiftNameLabel.Color;
		prepColor.a = 0f;
		
		//fade in text
		FadeText.Do(shiftNameLabel, EZAnimation.ANIM_MODE.FromTo, prepColor, shiftNameLabel.Color, EZAnimation.linear, 0.3f, 0f, null, null);
		// The fade target was read from the label's own color before this call makes it
		// transparent, so the label fades back to its authored color. Reversing the order would
		// fade to alpha 0.
		shiftNameLabel.SetColor(prepColor);
		
		//shadow
		prepColor = shiftNameLabelShadow.Color;
		prepColor.a = 0f;
		FadeText.Do(shiftNameLabelShadow, EZAnimation.ANIM_MODE.FromTo, prepColor, shiftNameLabelShadow.Color, EZAnimation.linear, 0.3f, 0f, null, null);
		shiftNameLabelShadow.SetColor(prepColor);

		AnimatePosition.Do(levelCompleteLabel.gameObject, EZAnimation.ANIM_MODE.FromTo, levelCompleteLabel.transform.localPosition + Vector3.right*4f, 
				levelCompleteLabel.transform.localPosition, EZAnimation.circOut,
				0.5f, 0.3f, null, null);
		
		//set alpha to 0 to prep for fade-in
		prepColor = levelCompleteLabel.Color;
		prepColor.a = 0f;
		
		//fade in text
		FadeText.Do(levelCompleteLabel, EZAnimation.ANIM_MODE.FromTo, prepColor, levelCompleteLabel.Color, EZAnimation.linear, 0.3f, 0.3f, null, null);
		levelCompleteLabel.SetColor(prepColor);
		
		//icon
		if(modeIconSprite != null)
		{
			AnimatePosition.Do(modeIconSprite.gameObject, EZAnimation.ANIM_MODE.FromTo, modeIconSprite.transform.localPosition + Vector3.right*4f, 
				modeIconSprite.transform.localPosition, EZAnimation.backOut,
				0.5f, 0f, null, null);
			
			//set alpha to 0 to prep for fade-in
			prepColor = modeIconSprite.Color;
			prepColor.a = 0f;
			
			//fade in icon
			FadeSprite.Do(modeIconSprite, EZAnimation.ANIM_MODE.FromTo, prepColor, modeIconSprite.Color, EZAnimation.linear, 0.3f, 0f, null, null);
			modeIconSprite.SetColor(prepColor);
		}
		
		//bring in buttons
		AnimateScale.Do(levelSelectButtonPanel.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one*buttonScale, EZAnimation.spring, 0.6f, 0f, null, null);
		levelSelectButton.SetInputDelegate(ShiftSelectButtonPressed);
		// Delegates are wired now but input stays off until ActivateButtons, so taps during the
		// intro and tally are ignored.
		levelSelectButton.controlIsEnabled = false;
		
		AnimateScale.Do(replayButtonPanel.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one*buttonScale, EZAnimation.spring, 0.6f, 0f, null, null);
		replayButton.SetInputDelegate(ResetButtonPressed);
		replayButton.controlIsEnabled = false;
		
		// Next is shown after a success in a pack with more than one shift, or whenever the next
		// shift is unlocked, even after a failure.
		bool allowProgression = false;
		if(shiftSuccess && Managers.Game.currentShiftPack != null && Managers.Game.currentShiftPack.shifts.Count > 1)
		{
			//there is more than one shift in this pack, so progression is allowed (if not locked)
			allowProgression = true;
		}
		
		//if the next shift is unlocked, show the button
		if(Managers.Game.currentShiftPack != null && Managers.Game.currentShiftPack.IsNextShiftUnlocked())
		{
			allowProgression = true;
		}
		
		if(allowProgression)
		{
			AnimateScale.Do(nextButtonPanel.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one*buttonScale, EZAnimation.spring, 0.6f, 0f, null, null);
			nextButton.SetInputDelegate(NextButtonPressed);
			nextButton.controlIsEnabled = false;
		}
		
		// The leaderboard button appears only for single-shift packs whose index maps to a
		// non-empty leaderboard ID. It is never disabled, so it is tappable as soon as it appears.
		if(SocialGamingManager.Leaderboards_Available()
			&& Managers.Game.currentShiftPack != null && Managers.Game.currentShiftPack.shifts.Count == 1
			&& SocialGamingManager.Leaderboards_IDFromPackIndex(Managers.Game.currentShiftPack.index) != string.Empty)
		{
			AnimateScale.Do(leaderboardButtonPanel.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one*buttonScale, EZAnimation.spring, 0.6f, 0f, null, null);
			leaderboardButton.SetInputDelegate(LeaderboardButtonPressed);
		}
		
		//show banner
		AdvertManager.Banner_Show(AdvertManager.BannerAdType.CenterBottom);
		
		//android buttons
		AndroidButtons_Set();
		
		if(shiftSuccess)
		{
			// Show finishes only after the chosen branch finishes.
			yield return StartCoroutine(DoResultsScreenSuccess(startShiftData, endShiftData));
		}
		else
		{
			yield return StartCoroutine(DoResultsScreenFailure());
		}
	}
	
	/// <summary>
	/// Blue overlay: RGB 79/193/237 at alpha 150/255. The sparkles are queued with delays and run
	/// without being waited on.
	/// </summary>
	private IEnumerator DoResultsScreenSuccess(ShiftData startShiftData, ShiftData endShiftData)
	{
		BAG_StarGoal starGoal = Managers.Game.currentShift.starGoal;
		
		//show success overlay (blue)
		backgroundColor = new Color((79f/255f),(193f/255f),(237f/255f),150f/255f);
		StartCoroutine(Managers.Gui.ShowPanelOverlay(0.5f, backgroundColor));
		
		//do sparkle
		SparkleSequence();
		
		if(starGoal != null)
		{
			//set labels
			for(int i = 0; i < starValueLabels.Length; i++)
			{
				// All threshold labels get their text, then collapse; only the first springs in
				// now, and AchieveStar reveals each following one.
				starValueLabels[i].Text = starGoal.GetFormattedStarValue(i);
			}
			
			//hide labels
			for(int i = 0; i < starValueLabels.Length; i++)
			{
				starValueLabels[i].transform.localScale = Vector3.zero;
			}
			
			AnimateScale.Do(starValueLabels[0].gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one, EZAnimation.spring, 0.3f, 0f, null, null);
			
			//do tally
			yield return StartCoroutine(starGoal.DoResultsPanelTally(this));
			
			//"New High Score!" catchee?
			bool newHighScore = false;
			
			// For BAG_GoalTimeElapsed a lower value is better, and a start value of 0 counts as no
			// record. For example, start 0 and end 42 is new, and start 50 and end 42 is new. For
			// other goals only a strictly higher end value counts.
			if(starGoal.GetType() == typeof(BAG_GoalTimeElapsed))
			{
				if(endShiftData.highScore < startShiftData.highScore || startShiftData.highScore == 0)
					newHighScore = true;
			}
			else
			{
				if(endShiftData.highScore > startShiftData.highScore)
					newHighScore = true;
			}
			
			if(newHighScore)
			{
				// The badge fades in over 0.2s while shrinking from 2x to 1.2x, then shakes at
				// 0.4s as the impact sound plays with the same delay. The 0.5s wait lets this land
				// before the medals.
				FadeSprite.Do(highScoreSprite, EZAnimation.ANIM_MODE.FromTo, Color.clear, Color.white, EZAnimation.linear, 0.2f, 0f, null, null);
				AnimateScale.Do(highScoreSprite.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one*2f, Vector3.one*1.2f, EZAnimation.quinticIn, 0.4f, 0f, null, null);
				Crash.Do(highScoreSprite.gameObject, Vector3.one*0.2f, 0.2f, 0.4f, null, null); // Shaking
				Managers.Audio.PlaySoundDelay((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_Obj_Impact_Heavy_01"), 0.4f);
				
				yield return new WaitForSeconds(0.5f);
			}
			
			//do medal tally, if applicable
			yield return StartCoroutine(medalsComponent.ShowMedals(startShiftData, endShiftData));
		}
		
		// Reached even when there is no star goal, so the buttons always become usable.
		ActivateButtons();
	}
	
	/// <summary>
	/// Runs synchronously and ends with yield break; it is a coroutine only so Show can yield on
	/// either branch the same way.
	/// </summary>
	private IEnumerator DoResultsScreenFailure()
	{
		BAG_StarGoal starGoal = Managers.Game.currentShift.starGoal;
		BAG_Goal[] endConditions = Managers.Game.currentShift.endConditionGoals;
		
		//show failure overlay (red)
		backgroundColor = new Color((180f/255f),(50f/255f),(36f/255f),0.92f);
		StartCoroutine(Managers.Gui.ShowPanelOverlay(0.5f, backgroundColor));
		
		Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_Event_Shift_Fail_Vox_01"));
		
		//check if end condition caused failure
		BAG_Goal endCondition = null;
		bool endConditionCausedFailure = false;
		// The first end condition that is met and blocks progression on failure is taken as the
		// cause; any later ones are ignored.
		for(int i = 0; i < endConditions.Length; i++)
		{
			if(endConditions[i].EndConditionsMet() && endConditions[i].progressionResult == ProgressionResult.Block_Progression_OnFailure)
			{
				endCondition = endConditions[i];
				endConditionCausedFailure = true;
				break;
			}
		}
		
		if(endConditionCausedFailure && endCondition != null)
		{
			// The star row is hidden and replaced by an indicator for the condition type: a clock
			// with the time limit, a row of strikes, or the bag limit.
			starParent.SetActiveRecursively(false);
			failureLabel.Text = endCondition.GetFailMessage();
			if(endCondition.GetType() == typeof(BAG_GoalTimeLimit))
			{
				GameObject timeGO = Instantiate(clockIconPrefab, starParent.transform.position, Quaternion.identity) as GameObject;
				SpriteText[] spriteTexts = timeGO.GetComponentsInChildren<SpriteText>();
				// Every SpriteText in the clock prefab shows the same formatted limit.
				for(int i = 0; i < spriteTexts.Length; i++)
					spriteTexts[i].Text = ((BAG_GoalTimeLimit)endCondition).GetFormattedTimeLimit();
			}
			else if(endCondition.GetType() == typeof(BAG_GoalDontBreakGrocery))
			{
				// One more strike than allowed breaks. For example, a max of 2 spawns 3 strikes at
				// x offsets 0, 1.8 and 3.6, each at 1.5 scale and sprite state 1.
				int strikeCount = ((BAG_GoalDontBreakGrocery)endCondition).maxBrokenGroceries+1;
				
				GameObject[] strikes = new GameObject[strikeCount];
				
				float xOffset = 0f;
				for(int i = 0; i < strikeCount; i++)
				{
					Vector3 spawnPos = starParent.transform.position;
					spawnPos.x += xOffset;
					strikes[i] = Instantiate(Settings.Gui.strikePrefab, spawnPos, Quaternion.identity) as GameObject;
					strikes[i].transform.localScale = Vector3.one*1.5f;
					strikes[i].GetComponent<PackedSprite>().SetState(1);
					xOffset += 1.8f;
				}
				
				//find global position
				Bounds strikeBounds = strikes[0].renderer.bounds;
				for(int i = 1; i < strikeCount; i++)
				{
					strikeBounds.Encapsulate(strikes[i].renderer.bounds);
				}
				
				GameObject strikeContainer = new GameObject("Strike_Container");
				strikeContainer.transform.position = strikeBounds.center;
				for(int i = 0; i < strikeCount; i++)
				{
					strikes[i].transform.parent = strikeContainer.transform;
				}
				
				strikeContainer.transform.position = starParent.transform.position;
				strikeContainer.transform.parent = starParent.transform;
			}
			else if(endCondition.GetType() == typeof(BAG_GoalBagCount))
			{
				GameObject bagCountGO = Instantiate(bagCountPrefab, starParent.transform.position, Quaternion.identity) as GameObject;
				bagCountGO.GetComponent<UIButton>().Text = ((BAG_GoalBagCount)endCondition).maxNumBags.ToString();
			}
		}
		else
		{
			//loss by fewer-than-minimum-stars
			if(starGoal.GetStarsAchieved() == 0)
			{
				failureLabel.Text = starGoal.GetFailMessage();
				starValueLabels[0].Text = starGoal.GetFormattedStarValue(0);
				for(int i = 1; i < starValueLabels.Length; i++)
				{
					starValueLabels[i].Hide(true);
				}
			}
		}
		
		ActivateButtons();
		yield break;
	}
	
	public void SetTallyValue(string tallyValue)
	{
		// Needs the success-path Setup to have filled scoreLabels, and the tally prefab to supply
		// both labels.
		for(int i = 0; i < scoreLabels.Length; i++)
		{
			scoreLabels[i].Text = tallyValue;
		}
	}
	
	public void AchieveStar(int starIndex)
	{
		// Fills the star, shrinks and fades its threshold label, and springs in the next star's
		// label if starSprites has one. The sound ID is built from starIndex+1, so index 0 plays
		// the Star1 clip.
		if(!starThresholdPassed[starIndex])
		{
			AnimateScale.Do(starFillSprites[starIndex].gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one, EZAnimation.spring, 0.3f, 0f, null, null);
			AnimateScale.Do(starValueLabels[starIndex].gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.circOut, 0.3f, 0f, null, null);
			FadeText.Do(starValueLabels[starIndex], EZAnimation.ANIM_MODE.To, new Color(1f,1f,1f,0f), EZAnimation.linear, 0.2f, 0f, null, null);
			if(starSprites.Length > starIndex+1)
				AnimateScale.Do(starValueLabels[starIndex+1].gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one, EZAnimation.spring, 0.3f, 0f, null, null);
			
			string sfxID = "BAG_SFX_UI_Results_Star" + (starIndex+1) + "_04";
			Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset(sfxID));
			
			starThresholdPassed[starIndex] = true;
		}
	}
	
	private void PositionUIForScreenWidth()
	{
		// Scene objects found by name give the screen edges. Level select sits 0.3 inside the left
		// slot and Next 0.3 inside the right one. Leaderboard takes Next's position, and feedback
		// sits 0.6 right of the right slot; only x is changed.
		Vector3 bottomLeftPos = GameObject.Find("Bottom_Left_Slot1").transform.position;
		Vector3 bottomRightPos = GameObject.Find("Bottom_Right_Slot1").transform.position;
		
		Vector3 setPos = levelSelectButtonPanel.transform.localPosition;
		setPos.x = bottomLeftPos.x + 0.3f;
		levelSelectButtonPanel.transform.localPosition = setPos;
		
		setPos = nextButtonPanel.transform.localPosition;
		setPos.x = bottomRightPos.x - 0.3f;
		nextButtonPanel.transform.localPosition = setPos;
		
		leaderboardButtonPanel.transform.localPosition = setPos;
		
		setPos = feedbackButton.transform.localPosition;
		setPos.x = bottomRightPos.x + 0.6f;
		feedbackButton.transform.localPosition = setPos;
	}
	
	private void PositionUIForAds()
	{
		//resize buttons
		buttonScale = 0.8f;
		
		// With an adHeight of 1, buttons rise 0.8 and spring to 0.8 scale, medals rise 0.5 and
		// shrink to 0.9, and stars rise 0.2 and shrink to 0.8.
		levelSelectButtonPanel.transform.Translate(0f,AdvertManager.adHeight*buttonScale,0f, Space.World);
		replayButtonPanel.transform.Translate(0f,AdvertManager.adHeight*buttonScale,0f, Space.World);
		nextButtonPanel.transform.Translate(0f,AdvertManager.adHeight*buttonScale,0f, Space.World);
		leaderboardButtonPanel.transform.Translate(0f,AdvertManager.adHeight*buttonScale,0f, Space.World);
		medalsComponent.transform.Translate(0f,AdvertManager.adHeight*0.5f,0f,Space.World);
		medalsComponent.transform.localScale *= 0.9f;
		
		//move stars
		starParent.transform.Translate(0f,AdvertManager.adHeight*0.2f,0f,Space.World);
		starParent.transform.localScale *= 0.8f;
	}
	
	public void SparkleSequence()
	{
		float delay = 1f;
		
		// Three rounds, each round starting 1.2s after the previous one. Round one: sprite 0 at
		// 1.0s, sprites 1 and 2 together at 1.3s, then 3, 4 and 5 at 1.6s, 1.9s and 2.2s. Round
		// two starts together with sprite 5. This needs at least six sparkle sprites.
		for(int i = 0; i < 3; i++)
		{
			SparkleFadeInOut(sparkleSprites[0], delay);
			delay += 0.3f;
			
			for(int j = 1; j < 3; j++)
			{
				SparkleFadeInOut(sparkleSprites[j], delay);
			}
			
			delay += 0.3f;
			SparkleFadeInOut(sparkleSprites[3], delay);
			
			delay += 0.3f;
			SparkleFadeInOut(sparkleSprites[4], delay);
			
			delay += 0.3f;
			SparkleFadeInOut(sparkleSprites[5], delay);
		}
	}
	
	/// <summary>
	/// Enables the three buttons Show disabled; the leaderboard button was never disabled, and the
	/// feedback button is handled in Start.
	/// </summary>
	public void ActivateButtons()
	{
		levelSelectButton.controlIsEnabled = true;
		replayButton.controlIsEnabled = true;
		nextButton.controlIsEnabled = true;
	}
	
	private void SparkleFadeInOut(PackedSprite sparkle, float delay)
	{
		// Fades in over 0.3s, then fades out starting exactly when the fade-in ends, so each
		// sparkle lasts 0.6s after its delay.
		FadeSprite.Do(sparkle, EZAnimation.ANIM_MODE.FromTo, new Color(1f,1f,1f,0f), new Color(1f,1f,1f,1f), EZAnimation.quarticIn,
				0.3f, delay, null, null);
		FadeSprite.Do(sparkle, EZAnimation.ANIM_MODE.FromTo, new Color(1f,1f,1f,1f), new Color(1f,1f,1f,0f), EZAnimation.quarticOut,
				0.3f, delay+0.3f, null, null);
	}
	
	/// <summary>
	/// Shared by the level-select button and the Android back button. It hides the overlay and
	/// banners and shows the loading popup before changing the game state.
	/// </summary>
	public void LevelSelect()
	{
		Managers.Gui.PlayBackwardButtonPress();
		
		StartCoroutine(Managers.Gui.HidePanelOverlay(0.5f));
		
		AdvertManager.Banner_Hide();
		
		if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
		{
			LiteManager.Banner_Hide(false);
		}
		
		PopupManager.PopUp_Show_Loading();
		
		// Standard, Rampage and Puzzle levels return to level selection; other level types return to
		// pack selection.
		if(Managers.Game.currentShift.levelType == LevelType.Standard 
			|| Managers.Game.currentShift.levelType == LevelType.Rampage
			|| Managers.Game.currentShift.levelType == LevelType.Puzzle)
			Managers.Game.SetState(GameState.SHIFT_SELECT);
		else
			Managers.Game.SetState(GameState.PACK_SELECT);
	}
	
	public void AndroidButtons_Set()
	{
		DeviceManager.Android_Buttons_Set(LevelSelect);
	}
	
	public void ShiftSelectButtonPressed(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			LevelSelect();
		}
	}
	
	/// <summary>
	/// Same teardown as LevelSelect but with the forward sound, then restarts the current level.
	/// </summary>
	public void ResetButtonPressed(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Managers.Gui.PlayForwardButtonPress();
			
			StartCoroutine(Managers.Gui.HidePanelOverlay(0.5f));
			
			if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
			{
				LiteManager.Banner_Hide(false);
			}
			
			AdvertManager.Banner_Hide();
			
			PopupManager.PopUp_Show_Loading();
			
			Managers.Game.ResetLevel();
		}
	}
	
	/// <summary>
	/// If the next index is inside the pack and locked, a popup is chosen by build variant;
	/// otherwise, including past the last shift, LoadNextShift is called. For example, index 4 in a
	/// 5-shift pack gives 5, which is not below 5, so it loads directly.
	/// </summary>
	public void NextButtonPressed(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Managers.Gui.PlayForwardButtonPress();
			
			if(BuildSettings.BuildVariant == HVBuildVariant.Lite)
			{
				LiteManager.Banner_Hide(false);
			}
			
			AdvertManager.Banner_Hide();
			
			ShiftPack currentPack = Managers.Game.currentShiftPack;
			
			int nextShiftIndex = currentPack.currentShiftIndex+1;
			if(nextShiftIndex < currentPack.shifts.Count && !currentPack.IsShiftUnlocked(nextShiftIndex))
			{
				//not unlocked - show error popup
				
				if(BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && !MoneyManager.GameUnlock_IsUnlocked() && currentPack.shifts[nextShiftIndex].iapOnly)
				{
					//Game Unlock demo shift
					currentPack.LoadNextShift();
				}
				else if(BuildSettings.BuildVariant == HVBuildVariant.PackUnlock
						||(BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && MoneyManager.GameUnlock_IsUnlocked()))
				{
					// Remaining requirement, with stars taking priority over medals: needing 30
					// stars with 22 earned gives 8. Only pack ids 2 and 3 get a popup here, and
					// both callbacks return to shift select.
					int locksUntil = 0;
					
					if(currentPack.shifts[nextShiftIndex].starsToUnlock > 0)
						locksUntil = currentPack.shifts[nextShiftIndex].starsToUnlock-Managers.Profile.GetTotalStarsEarned();
					else if(currentPack.shifts[nextShiftIndex].medalsToUnlock > 0)
						locksUntil = currentPack.shifts[nextShiftIndex].medalsToUnlock-Managers.Profile.GetTotalMedalsEarned();
					
					if(currentPack.id == 2)
					{
						PopupManager.Popup_PackUnlock_RampageLevelsLocked(locksUntil, delegate (BAG_IAPPopup pPopup) {
							Managers.Game.SetState(GameState.SHIFT_SELECT);
						});
					}
					else if(currentPack.id == 3)
					{
						PopupManager.Popup_PackUnlock_PuzzleLevelsLocked(locksUntil, delegate (BAG_IAPPopup pPopup) {
							Managers.Game.SetState(GameState.SHIFT_SELECT);
						});
					}
				}
				else if(BuildSettings.BuildVariant == HVBuildVariant.Lite && !currentPack.shifts[nextShiftIndex].lite)
				{
					PopupManager.Popup_Lite_NextLevelLocked();
				}
				else if(currentPack.shifts[nextShiftIndex].starsToUnlock > 0)
				{
					// These popups receive the total required, not the remaining amount.
					Managers.Profile.PopUp_CantProgress(BAG_Profile.CantProgressPopUpType.Stars, currentPack.shifts[nextShiftIndex].starsToUnlock);
				}
				else if(currentPack.shifts[nextShiftIndex].medalsToUnlock > 0)
				{
					Managers.Profile.PopUp_CantProgress(BAG_Profile.CantProgressPopUpType.Medals, currentPack.shifts[nextShiftIndex].medalsToUnlock);
				}
			}
			else
			{
				currentPack.LoadNextShift();
			}
		}
	}
	
	public void LeaderboardButtonPressed(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Managers.Gui.PlayForwardButtonPress();
			
			// The ID is checked again at tap time. The analytics event follows pack id 4, 5 or 6
			// and defaults to the first. An unauthenticated player is only prompted to sign in;
			// the board is not shown on that tap.
			if(SocialGamingManager.Leaderboards_IDFromPackIndex(Managers.Game.currentShiftPack.index) != string.Empty)
			{
				AnalyticsManager.AnalyticsButtonEvent evt = AnalyticsManager.AnalyticsButtonEvent.GameCenterUltimateBagger;
				
				switch(Managers.Game.currentShiftPack.id)
				{
				case 4: evt = AnalyticsManager.AnalyticsButtonEvent.GameCenterUltimateBagger; break;
				case 5: evt = AnalyticsManager.AnalyticsButtonEvent.GameCenterEndlessRampage; break;
				case 6: evt = AnalyticsManager.AnalyticsButtonEvent.GameCenterPowerSurge; break;
				}
				
				AnalyticsManager.ButtonEvent_Set(evt);
				
				if(SocialGamingManager.IsPlayerAuthenticated())
				{
					SocialGamingManager.Leaderboards_Show(SocialGamingManager.Leaderboards_IDFromPackIndex(Managers.Game.currentShiftPack.index));
				}
				else
				{
					SocialGamingManager.AuthenticatePlayer();
				}
			}
		}
	}
	
	public void FeedbackButtonDelegate(ref POINTER_INFO ptr)
	{
		// Requires a tap and both protector checks; sends the localized shift name.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && feedbackBSP.TimeCheck() && feedbackBSP.ResumeCheck())
		{
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.FeedbackLevel);
			
			WWWManager.FeedbackLevel_Show(LanguageManager.String_GetValue(Managers.Game.currentShift.shiftData.name));
		}
	}
	
	public void OnApplicationPause(bool pPaused)
	{
		// Only resuming notifies the protector; pausing does nothing.
		if(pPaused == false)
		{
			feedbackBSP.Event_Resume();
		}
	}
}
