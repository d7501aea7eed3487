using UnityEngine;
using System.Collections;

public abstract class BAG_BaseMode : MonoBehaviour {
    
    /// <summary>
    /// The shift data
    /// </summary>
	public ShiftData shiftData;
    
    /// <summary>
    /// The copy of an initial shiftdata
    /// </summary>
    public ShiftData shiftDataStart;
    
    /// <summary>
    /// Show the bagging tutorial or not
    /// </summary>
    public bool showBaggingTutorial;
    
    /// <summary>
    /// Show the bagging icon or not
    /// </summary>
    public bool showBaggingIcon;
    
    /// <summary>
    /// The puzzle mode
    /// </summary>
    public bool puzzleMode;
    
    /// <summary>
    /// The end conditions list
    /// </summary>
    public GameObject[] endConditions;
    
    /// <summary>
    /// The goal list
    /// </summary>
	public BAG_GoalList goalList;
    
    /// <summary>
    /// The customer list
    /// </summary>
	public BAG_CustomerList customerList;
    
    /// <summary>
    /// The scoring rules
    /// </summary>
	[HideInInspector]
	public BAG_BaseScoringRules scoringRules;

    /// <summary>
    /// The state of the current gameplay
    /// </summary>
    public GameplayState gameplayState;

    /// <summary>
    /// The grouping setting
    /// </summary>
    public bool groupingsEnabled = true;

    /// <summary>
    /// The conveyor settings
    /// </summary>
	[HideInInspector]
	public BAG_ConveyorSettings conveyorSettings;
    
    /// <summary>
    /// The conveyor manager
    /// </summary>
	[HideInInspector]
	public BAG_Conveyor conveyor;
    
    /// <summary>
    /// The background gameobject
    /// </summary>
    [HideInInspector]
    public GameObject backgroundGO = null;
    
    /// <summary>
    /// The bag instance
    /// </summary>
    [HideInInspector]
    public BAG_Bag bag = null;
    
    /// <summary>
    /// The grid in the bag
    /// </summary>
    [HideInInspector]
    public BAG_Grid grid;
    
    /// <summary>
    /// The HUD
    /// </summary>
    [HideInInspector]
    public BAG_HUD hud;
    
    /// <summary>
    /// The goals list
    /// </summary>
    [HideInInspector]
    public BAG_Goal[] goals = null;
    
    /// <summary>
    /// The star goals
    /// </summary>
    [HideInInspector]
    public BAG_StarGoal starGoal = null;

    /// <summary>
    /// The customers data
    /// </summary>
    [HideInInspector]
    public BAG_Customer[] customers = null;
    
    /// <summary>
    /// current customer index, the current customer data
    /// </summary>
    protected int currentCustomerIndex = 0;
    
    /// <summary>
    /// The finished customers
    /// </summary>
    [HideInInspector]
    public CustomerData[] finishedCustomers = null;
    
    /// <summary>
    /// The end condition goals
    /// </summary>
    [HideInInspector]
    public BAG_Goal[] endConditionGoals = null;

    /// <summary>
    /// The result of shif has ended or no
    /// </summary>
    protected bool shiftEnded = false;
    
    /// <summary>
    /// The state of the shif end success is true
    /// </summary>
    protected bool shiftSuccess = true;

    /// <summary>
    /// The result panel
    /// </summary>
    [HideInInspector]
    public BAG_Results resultsPanel = null;

    /// <summary>
    /// The type of the level
    /// </summary>
    public LevelType levelType;
    
    /// <summary>
    /// The fail type of the level
    /// </summary>
    public LevelFailType levelFailType;

    /// <summary>
    /// The current level pack finished
    /// </summary>
    public float levelPackFinished = 0;

    /// <summary>
    /// Whether the level was ended by force
    /// </summary>
    private bool forceStop = false;

    /// <summary>
    /// the state of the level has stopped or not by system (not by player)
    /// </summary>
    private bool adsSafetyStop = false;
    
    /// <summary>
    /// The count tick of the safety stop
    /// </summary>
    private int adsSafetyStopTick = 0;

    /// <summary>
    /// Start of the shift, supplied by the subclass
    /// </summary>
    protected abstract IEnumerator StartShift();

    /// <summary>
    /// Gameplay of the shift, supplied by the subclass
    /// </summary>
    protected abstract IEnumerator PlayShift();

    /// <summary>
    /// End of the shift, supplied by the subclass
    /// </summary>
    protected abstract IEnumerator EndShift();

    /// <summary>
    /// Awake methode
    /// </summary>
    private void Awake() {
        //Get the conveyor settings
        conveyorSettings = GetComponent<BAG_ConveyorSettings>();
		
        //Find our shift data and attach it to our current shift
        shiftData = Managers.Game.FindShiftData();
        // Registered in Awake so that other components can reach the current shift during their
        // Start.
        Managers.Game.currentShift = this;

        //Grab the end condition goals
        endConditionGoals = new BAG_Goal[endConditions.Length];
        // Keeps the same indices as endConditions. A null entry leaves a null goal slot.
        for(int i = 0; i < endConditions.Length; i++)
		{
			if (endConditions[i] != null)
			{
                endConditionGoals[i] = endConditions[i].GetComponent<BAG_Goal>();
			}
        }

        //Do our setup tasks
        Managers.Grouping.SetGroupingsEnabled(groupingsEnabled);
        Managers.Grouping.ResetAll();

        //Do our custom user set up code
        Initialize();

        //Do our Analytics code
        AnalyticsManager.State_Set(AnalyticsManager.AnalyticsState.Level);
        AnalyticsManager.Level_Start(shiftData, levelType);
    }

    // Use this for initialization
    private IEnumerator Start()
    {
        Managers.Events.FireEvent(new EventBase(EventKind.EventLevelStarted));
        
        //Spawn our enviroment and setup unique components
        SetupEnvironment();
        // Waits one frame after spawning the environment so the conveyor and background exist
        // before the bag and HUD look for them.
        yield return null;
        
        //Spawn our bag and find all items possibly attached to it from the editor
        SetupBag();

        //Spawn our HUD
        SetupHUD();

        //Find our customer list
        FindCustomers();
        currentCustomerIndex = 0;
        finishedCustomers = new CustomerData[customers.Length];

        //Find our goals and hook up our star profiling
        FindGoals();
        scoringRules.SetStarMode(starGoal);

        //Save our start state
        shiftDataStart = shiftData.Copy();
        
        //Get the current level pack progress
        if (shiftDataStart.shiftPack != null)
        {
            levelPackFinished = shiftDataStart.shiftPack.GetFinished();
        }
        
        //Save our start state
        levelFailType = LevelFailType.None;
        
        // Waits a frame before prepopulating, so the customers found above (disabled in
        // FindCustomers) are set up first.
        yield return null;

        //Prepopulate our conveyor if need be
        if (conveyorSettings.prepopulateConveyor)
            conveyor.Prepopulate(customers[currentCustomerIndex]);
        
        //Start our intro.  If we see that we came back to this level from a restart, then skip it and just go for gameplay
        if (!Managers.Game.restartedShift)
        {
            //Show our intro panel and wait till it's done.  The user can press pause here, wait the duration, or click continue to klep us going
            yield return StartCoroutine(ShowIntroScreen());
            
            //If we transitioned out of gameplay state while the panel was on screen, abort the rest of the gameplay
            if (Managers.Game.gameState != GameState.GAMEPLAY)
                yield break;
        }
        else
        {
            // The restart flag is one-shot, so the next entry to a level shows the intro again.
            Managers.Game.restartedShift = false;
        }
        
        AndroidButtons_Set();

        //Turn our input back on and start playing
        Managers.Game.inputActive = true;
        Managers.Events.FireEvent(new EventBase(EventKind.EventShiftStarted));

        //Do our start shift subclass code in complete (Timing we supply in subclass, Hud stars, meters, gauges, etc.)
        yield return StartCoroutine(StartShift());

        //Show all our ending goals and the star goal
        for (int i = 0; i < endConditionGoals.Length; i++)
        {
            if (endConditionGoals[i] != null)
            {
                endConditionGoals[i].Show();
            }
        }
        if (starGoal != null)
        {
            starGoal.Show();
        }

        //Wait till our level is done
        yield return StartCoroutine(PlayShift());

        //Hide our goal panels
        for (int i = 0; i < endConditionGoals.Length; i++)
        {
            if (endConditionGoals[i] != null)
            {
                endConditionGoals[i].Hide();
            }
        }

        //Do a final check
        if(!forceStop)
        {
            CheckEndConditions(true);
        }

        //Set our flag here
        shiftEnded = true;

        //Do our end shift subclass code (star calculations, wait for more star/meter actions, etc.)
        yield return StartCoroutine(EndShift()); 

        //Fire an event letting everyone know the shift is done
        Managers.Events.FireEvent(new EventBase(EventKind.EventShiftFinished));

        //Save the shift data
        SaveShiftData();
        
        //Analysis - Level end
        levelFailType = shiftSuccess == true ? LevelFailType.None : (GetStars() == 0 && levelFailType == LevelFailType.None ? LevelFailType.NoStar : levelFailType);
        AnalyticsManager.Level_Finish(shiftDataStart, levelFailType, (int)scoringRules.score, GetStars(), shiftData.GetMedals(), GetBrokenItems(), GetBrokenItemList());
        
        // Fires the pack-finished event only when this shift moved the pack from below 1 to at
        // least 1. A shift of no pack has no pack to finish, as in Start.
        if (shiftDataStart.shiftPack != null && levelPackFinished < 1 && shiftDataStart.shiftPack.GetFinished() >= 1)
        {
            AnalyticsManager.LevelPackEvent_Finish(shiftDataStart.shiftPack);
        }

        //Enable the next shift and check if we need to move on to the next pack
        //Save off a record of newly unlocked packs for use later
        System.Collections.Generic.List<ShiftPack> unlockedPacks = null;
        System.Collections.Generic.List<ShiftData> unlockedLevels = null;
        // Unlocks use the profile totals after SaveShiftData, so this run's stars and medals
        // count.
        if (shiftSuccess)
        {
            //Figure out our final values
            int totalStars = Managers.Profile.GetTotalStarsEarned();
            int totalMedals = Managers.Profile.GetTotalMedalsEarned();

            unlockedPacks = Managers.Game.UnlockQualifiedPacks(totalStars, totalMedals);
            unlockedLevels = Managers.Game.UnlockQualifiedLevels(totalStars, totalMedals);
        }
        
        //Unlock our next shift in the current shift pack
        if (shiftSuccess && Managers.Game.currentShiftPack != null)
        {
            Managers.Game.currentShiftPack.AttemptUnlockNextShift();
        }

        //Show our results screen
        yield return StartCoroutine(ShowResultsScreen());
        
        //Check for reward popups if we won
        if (shiftSuccess)
        {
            // A purchase popup suppresses the pack and level unlock popups below.
            bool showingIAPPopup = false;
            
            //Check Game-unlock trial end popup
            
            if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && 
                !MoneyManager.GameUnlock_IsUnlocked() && Managers.Game.currentShiftPack.CompletedTrialLevels())
            {
                showingIAPPopup = true;

                //Show custom popup that blocks the pack unlock popup.  Just offer a buy or quit option
                switch (Managers.Game.currentShiftPack.id)
                {
                    case 1:
                        PopupManager.Popup_IAP_FinishedPack1Trial(false);
                        break;
                    case 2:
                        PopupManager.Popup_IAP_FinishedPack2Trial(false);
                        break;
                    case 3:
                        PopupManager.Popup_IAP_FinishedPack3Trial(false);
                        break;
                }
            }
            
            //Check Lite IAP end popup
            
            if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
            {
                bool completedAllLevels = true;
                
                //Count our lite pack's shifts and see if we've completed them
                for (int i=0; i < Managers.Game.shiftPacks.Length; i++)
                {
                    ShiftPack pack = Managers.Game.shiftPacks[i];
                       
                    for (int j=0; j < pack.shifts.Count; j++)
                    {
                        // The Lite end popup appears only when every lite-flagged shift in every
                        // pack has been completed.
                        if (pack.shifts[j].lite && !pack.shifts[j].HasCompleted())
                        {
                            completedAllLevels = false;
                        }
                    }
                }

                if (completedAllLevels)
                {
                    showingIAPPopup = true;
                    
                    PopupManager.Popup_Lite_CompletedAllLevels();
                }
            }
            
            //Now people can access this method before we've loaded our shift packs in game, so we must keep track when we've shown an
            //reward popup and shorent circuit the existing code.
            bool xRewarded = false;
            
            //Check pack unlock popups
            
            if (!showingIAPPopup)
            {
                // Only the first newly unlocked pack gets a popup. A single-shift pack unlocked
                // while the game is still locked is the purchase pack, and its popup is suppressed
                // here.
                if (unlockedPacks != null && unlockedPacks.Count > 0)
                {
                    //This case is where the Free build unlocks the game_unlock IAP pack when you complete pack2 (or 1)
                    //In this case the IAP block should take precedence and we shouldn't show the granmmas pack story popup
                    if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock)
                    {
                        // The purchase popup shown for the trial takes precedence over the story
                        // popup of the pack.
                        if (!MoneyManager.GameUnlock_IsUnlocked() && unlockedPacks[0].shifts.Count == 1)
                        {
                            //Do nothing
                        }
                        //A special case to take care of when we've completed game unlock levels and give it precedence (like above)
                        else
                        {
                            ShowPackUnlockPopup();
                        }
                    }
                    //Handle the lite pack unlock case similarily
                    else if (BuildSettings.BuildVariant == HVBuildVariant.Lite && unlockedPacks[0].shifts.Count == 1)
                    {
                        //Do nothing
                    }
                    //Process this just like we would normally
                    else
                    {
                        ShowPackUnlockPopup();
                    }
                }
                //In this case, IAP pack 3/4/5 is unlocked
                else if (unlockedLevels != null && unlockedLevels.Count > 0)
                {
                    if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && !MoneyManager.GameUnlock_IsUnlocked())
                    {
                        //Do nothing
                    }
                    else if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
                    {
                        //Do nothing
                    }
                    else
                    {
                        // Only the first newly unlocked level row is announced, and only when that
                        // content is playable in this build.
                        PopupManager.Popup_Reward_LevelRowUnlock(unlockedLevels[0]);
                        xRewarded = true;
                    }
                }
            }
            
            //Ask for a rating if we weren't awarded a new level/levelpack
            
            if (!xRewarded)
            {
                //Just ask for a rating normally
                RatingManager.Process(GetStars() > 1, shiftDataStart.earnedGoldMedal != shiftData.earnedGoldMedal, false, null);
            }
            
            //Wraps up the unlock pack popup conditional
            void ShowPackUnlockPopup()
            {
                PopupManager.RewardType 
                    rewardType = PopupManager.RewardType.None;

                if (unlockedPacks[0].starsToUnlock > 0)
                {
                    rewardType = PopupManager.RewardType.Stars;
                }
                else if (unlockedPacks[0].medalsToUnlock > 0)
                {
                    rewardType = PopupManager.RewardType.Medals;
                }

                PopupManager.Popup_Reward_PackUnlock(unlockedPacks[0], rewardType);
                xRewarded = true;
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        CheckEndConditions(false);
    }

    /// <summary>
    /// The methode to show the intro screen
    /// </summary>
    private IEnumerator ShowIntroScreen() 
    {
        GameObject introPanelGO = Instantiate(Settings.Gui.introPanelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        BAG_Intro introPanel = introPanelGO.GetComponent<BAG_Intro>();
        yield return StartCoroutine(introPanel.Show(starGoal, goals, shiftDataStart));
    }

    /// <summary>
    /// The methode to show the result screen
    /// </summary>
    private IEnumerator ShowResultsScreen() 
    {
        //Set our game state appropriately
        gameplayState = GameplayState.RESULTS;

        //Show our results panel
        GameObject resultsPanelGO = Instantiate(Settings.Gui.resultsPanelPrefab) as GameObject;
        resultsPanel = resultsPanelGO.GetComponent<BAG_Results>();
        
        //If we lost, apply physics to our bag
        if(!shiftSuccess && bag != null)
		{
            bag.ApplyPhysics();
        }

        yield return StartCoroutine(resultsPanel.Show(shiftSuccess, shiftDataStart, shiftData));
    }

    /// <summary>
    /// Check all end conditions goal. Stop the level if it has completed and failed
    /// </summary>
    /// <param name="finalCheck">final check</param>
    private void CheckEndConditions(bool finalCheck) 
    {
        for (int i = 0; i < endConditionGoals.Length; i++)
        {
            if (endConditionGoals[i] != null && endConditions[i].active)
            {
                // During play, goals with No_Effect are skipped, so they are only judged on the
                // final check after PlayShift returns.
                if (!finalCheck && endConditionGoals[i].gameplayResult == GameplayResult.No_Effect)
                    continue;

                if (endConditionGoals[i].EndConditionsMet())
                {
                    StartCoroutine(EndConditionMet(endConditionGoals[i]));
                    // Only goals marked Block_Progression_OnFailure turn a met condition into a
                    // failed shift. Other goals end or autobag the shift but leave shiftSuccess
                    // alone.
                    if (endConditionGoals[i].progressionResult == ProgressionResult.Block_Progression_OnFailure)
                        shiftSuccess = false;
                    
                    //Cache off our active state of our end condition so that we don't call this more than once on accident
                    endConditions[i].active = false;
                }
            }
        }
        // On the final check a shift that earned no stars is a failure, even if every end
        // condition passed. This dereferences starGoal, so a level with no star goal throws here.
        if (finalCheck && starGoal.GetStarsAchieved() == 0)
        {
            shiftSuccess = false;
        }
    }

    /// <summary>
    /// The methode to save level data. if level have successfully completed shiftData will be set and saved 
    /// </summary>
    private void SaveShiftData() 
    {
        // Without shift data, play counts are also not saved.
        if (shiftData == null)
            return;

        //Update our data if we won
        if (shiftSuccess)
        {
            // For elapsed-time star goals a lower value is better, so the best time is the
            // smallest. A stored 0 means no time recorded yet.
            if (starGoal.GetType() == typeof(BAG_GoalTimeElapsed))
            {
                if ((int)starGoal.goalValue < shiftData.highScore || shiftData.highScore == 0)
                {
                    shiftData.highScore = (int)starGoal.goalValue;
                }
            }
            else
            {
                // For every other star goal a higher value is the better high score.
                if ((int)starGoal.goalValue > shiftData.highScore)
                {
                    shiftData.highScore = (int)starGoal.goalValue;
                }
            }

            if (starGoal.GetStarsAchieved() > shiftData.starsEarned)
            {
                shiftData.starsEarned = starGoal.GetStarsAchieved();
            }

            //Set our medal earned flags
            if (!shiftData.earnedSilverMedal)
            {
                shiftData.earnedSilverMedal = goals[0].MedalConditionsMet();
            }
            if (!shiftData.earnedGoldMedal)
            {
                shiftData.earnedGoldMedal = goals[1].MedalConditionsMet();
            }
            
            //Report our score to the correct leaderboard. Multiple goal types so we need to construct it by hand
            if (Managers.Game.currentShiftPack != null && SocialGamingManager.Leaderboards_IDFromPackIndex(Managers.Game.currentShiftPack.index) != string.Empty)
            {
                SocialGamingManager.Leaderboards_ReportScore(SocialGamingManager.Leaderboards_IDFromPackIndex(Managers.Game.currentShiftPack.index), (int)starGoal.goalValue);
            }
        }
        
        //Update our play counts
        if (shiftSuccess)
        {
            shiftData.successfulPlaythroughs++;
        }
        else
        {
            shiftData.failedPlaythroughs++;
        }
        
        //Commit our value
        shiftData.SaveData();
    }

    /// <summary>
    /// Set and initialize level by level type & puzzle mode
    /// </summary>
    protected virtual void Initialize() 
    {
        ResourceBundle bundle = null;
        // The level type must be set first, because the bundle choice below depends on it.
        ParseType();

        // Picks the art bundle by level type. The gameplay bundle is always loaded with it.
        if (levelType == LevelType.Standard || levelType == LevelType.UltimateBagger)
        {
            bundle = ResourceManager.standardBundle;
        }
        else if (levelType == LevelType.Rampage || levelType == LevelType.EndlessRampage || levelType == LevelType.PowerSurge)
        {
            bundle = ResourceManager.rampageBundle;
        }
        else if (levelType == LevelType.Puzzle)
        {
            // Chinese iOS builds use the standard bundle for puzzle levels.
            if (BuildSettings.BuildLanguage == HVBuildLanguage.Chinese && (BuildSettings.BuildTarget == HVBuildTarget.iOSUniversal || BuildSettings.BuildTarget == HVBuildTarget.SkyNet))
            {
                bundle = ResourceManager.standardBundle;
            }
            else
            {
                bundle = ResourceManager.puzzleBundle;
            }
        }

        //Load our bundles
        ResourceManager.Swap(new ResourceBundle[] { 
            ResourceManager.gameplayBundle,
            bundle,
        });
    }

    /// <summary>
    /// Add event listeners
    /// </summary>
    protected virtual void AddEventListeners() 
    {}

    /// <summary>
    /// Remove event listeners
    /// </summary>
    protected virtual void RemoveEventListeners() 
    {}

    /// <summary>
    /// The methode to set base environment
    /// </summary>
    protected virtual void SetupEnvironment() 
    {
	    //Make our enviroment
		Instantiate(Settings.Gameplay.baseEnvironmentPrefab);

        //Make our conveyor
		Instantiate(Settings.Gameplay.conveyorPrefab);

        //Create the background
        backgroundGO = Instantiate(Settings.Gameplay.storeBackgroundPrefab) as GameObject;
		
		//Coupling Removal___________________________________________________________________________
        //Grab the conveyor from this background
        conveyor = GameObject.FindGameObjectWithTag("Conveyor").GetComponent<BAG_Conveyor>();
		//Coupling Removal end_______________________________________________________________________

        //Change our colors if we're in puzzle mode
        if (puzzleMode)
        {
            foreach (Transform child in backgroundGO.transform)
            {
                SpriteRoot childSpriteRoot = child.GetComponent<SpriteRoot>();
                if(childSpriteRoot != null)
                {
                    childSpriteRoot.SetColor(new Color(0.5f, 0.96f, 0.5f, 1));
                }
            }
        }
    }

    /// <summary>
    /// The methode to spawn the HUD
    /// </summary>
    protected virtual void SetupHUD()
    {
        GameObject hudGO = Instantiate(Settings.Gui.hudPrefab) as GameObject;
        hudGO.transform.position = new Vector3(0, 0, -8);
        hud = hudGO.GetComponent<BAG_HUD>();
        hud.HideHUD();
    }

    /// <summary>
    /// The methode to set and spawn the bag
    /// </summary>
    private void SetupBag() 
    {
        //Create our bag
        if(bag == null)
        {
            //First check for an instantiated instance in the scene
            GameObject bagGO = GameObject.FindGameObjectWithTag("Bag");
            if (bagGO != null)
                bag = bagGO.GetComponent<BAG_Bag>();
        }
        
        if(bag != null)
        {
            //Move our bag to our user defined position
            bag.transform.position = Settings.Gameplay.bagPrefab.transform.position;

            //Setup our bag references
            grid = bag.GetComponentInChildren<BAG_Grid>();

            //Adjust our objects to the appropriate layers and sort. 
            BAG_Grocery[] groceries = GameObject.FindObjectsOfType(typeof (BAG_Grocery)) as BAG_Grocery[];
            for (int i = 0, groceryCount = groceries.Length; i < groceryCount; ++i)
            {
                // Scenery groceries are left out of the bag setup.
                if(groceries[i].notGameplayRelated)
                    continue;
				
                // Groceries placed in the scene by hand are treated as already bagged. They are
                // snapped to the grid, their dynamic colliders are turned off, and they are added
                // to the bag.
                Util.SetLayerRecursively(groceries[i].gameObject, "InBag");
                groceries[i].isBagged = true;
                groceries[i].GotoState(GroceryState.RELEASED);
                grid.SnapGroceryToGrid(groceries[i], true, true);

                //Disable any colliders the groceries have
                foreach (Transform childTransform in groceries[i].transform)
                {
                    if (childTransform.tag == "Collision_Dynamic")
                        childTransform.gameObject.SetActiveRecursively(false);
                }

                //Stuff our bag
                bag.AddGrocery(groceries[i]);
            }
        }
        else
        {
            //Spawn a bag here.  For certain scenes
            NewBag();
        }
    }

    /// <summary>
    /// Handle an end condition that has been met
    /// </summary>
	protected virtual IEnumerator EndConditionMet(BAG_Goal endCondition)
	{
        //Cache off the current not enough items end event
        if (endCondition.gameplayResult == GameplayResult.EndShift_Immediate && endCondition is BAG_GoalTimeLimit)
            levelFailType = LevelFailType.Time;
        else if (endCondition.gameplayResult == GameplayResult.EndShift_Immediate && endCondition is BAG_GoalDontBreakGrocery)
            levelFailType = LevelFailType.Strikes;

        // The fail type is recorded before this check, so a condition met after the shift ended
        // can still set the reason. No further gameplay action is taken, though.
        if (shiftEnded)
            yield break;

        switch (endCondition.gameplayResult)
        {
            case GameplayResult.Autobag:
                // Not awaited. Bagging continues in parallel and the shift goes on.
                StartCoroutine(FinishCurrentBag());
                break;
            case GameplayResult.Autobag_And_EndShift:
                // The bag check finishes before the shift is marked ended, so its results are
                // counted.
                yield return StartCoroutine(FinishCurrentBag());
                shiftEnded = true;
                break;
            case GameplayResult.EndShift_Immediate:
                //Coupling Removal___________________________________________________________________________
                //If we are in the middle of bagging, lets fire a bag failure so that machine is alerted that bagging has ended.
                if (bag != null && gameplayState == GameplayState.PLACEMENT)
                    Managers.Events.FireEvent(new EventBase(EventKind.EventBagFinished, bag.bagData));
                //Coupling Removal end_______________________________________________________________________

                //Need to make sure we stop dragging the current item if we have one.  Otherwise the grid will not be updated with the current grocery placement
                Managers.GroceryDrag.StopDragging();
                shiftEnded = true;
                break;
        }

        yield return null;
    }

    /// <summary>
    /// Whether the shift has ended
    /// </summary>
	public virtual bool ReachedShiftEnd()
	{
        if (shiftEnded)
            return true;

        return false;
    }

    /// <summary>
    /// The result of shift is failed or has end not by winning state
    /// </summary>
    /// <returns></returns>
	public bool IsShiftFailed()
	{
        return !shiftSuccess;
    }

    /// <summary>
    /// To spawn a new bag or no in a level
    /// </summary>
	public virtual bool ShouldSpawnNewBag()
	{
        return true;
    }

    /// <summary>
    /// The methode to create a new bag if level has no bag
    /// </summary>
    public virtual void NewBag() 
    {
        GameObject bagGO = Instantiate(Settings.Gameplay.bagPrefab, Settings.Gameplay.bagPrefab.transform.position, Settings.Gameplay.bagPrefab.transform.rotation) as GameObject;
        bag = bagGO.GetComponent<BAG_Bag>();
		
		//Setup our bag references
		grid = bagGO.GetComponentInChildren<BAG_Grid>();
    }

    /// <summary>
    /// The methode to stop dragging a current grocey and play a bagging check
    /// </summary>
	public IEnumerator FinishCurrentBag() 
    {
		// A bag check is already running, so a second one is not started.
		if(bag.beingBagged)
			yield break;
		
        //Make sure to stop dragging if we're still holding onto some ground beef or what not.  Subclasses also don't know when a bag is finished
        //so it's best to do it here.
        Managers.GroceryDrag.StopDragging();
        gameplayState = GameplayState.BAGCHECK;

        yield return StartCoroutine(bag.DoBagCheck());
    }

    /// <summary>
    /// Find the customer list in the current level
    /// </summary>
    private void FindCustomers()
    {
        GameObject customersGO = GameObject.FindGameObjectWithTag("Customers");
        if (customersGO == null)
        {
            customersGO = GameObject.Find("Customers");
        }
        if (customersGO == null)
        {
            Debug.LogError("Couldn't find a customer list in this level.  Make sure you have a customer list with the 'Customers' tag!");
            return;
        }

        customerList = customersGO.GetComponent<BAG_CustomerList>();

        if (customerList != null)
        {
            customers = new BAG_Customer[customerList.customers.Length];

            for (int i = 0; i < customerList.customers.Length; ++i)
            {
                BAG_Customer customer = customerList.customers[i].GetComponent<BAG_Customer>();
                if (customer == null)
                {
                    Debug.LogError("Customer named " + customerList.customers[i].name + " does not have a customer component! Skipping...");
                    continue;
                }

                //Make sure to set them to not process when start is called and we happen to have completed one or more customers before applying GameplaySaveData
                customer.enabled = false;
                // A slot whose object has no customer component stays null.
                customers[i] = customer;
            }
		}	
    }

    /// <summary>
    /// Find all goals in the current level
    /// </summary>
    private void FindGoals()
    {
		//If we weren't of a specified goal list, grab it from the scene instead
		if(goalList == null)
		{
			//Don't know if there will be a specified tag and we can't change it anyways.  Using the find method
			GameObject goalsGO = GameObject.FindGameObjectWithTag("Goals");
			if(goalsGO == null)
			{
				goalsGO = GameObject.Find("Goals");
				
				if(goalsGO == null)
				{
					Debug.LogError ("No goals found for this level!");
					return;
				}
			}
			
			goalList = goalsGO.GetComponent<BAG_GoalList>();
		}
		
        if (goalList != null)
        {
            starGoal = goalList.starGoal;
            if (starGoal == null)
            { 
				//Didn't see if we wanted first OR of a certain type, so I went the old school path and grabbed our type manually (Under time constraints its always acceptable to do these hacks, right?)
                BAG_StarGoal sg = GameObject.FindObjectOfType(typeof(BAG_StarGoal)) as BAG_StarGoal;
                if (sg != null)
                {
                    starGoal = sg;
                }
                else
                {
                    Debug.LogError("A star goal couldn't be found in this level!");
                }
            }

            if (goalList.goals.Length > 0)
            {
                goals = new BAG_Goal[goalList.goals.Length];

                for (int i = 0; i < goalList.goals.Length; ++i)
                {
                    goals[i] = goalList.goals[i].GetComponent<BAG_Goal>();
                    // A null slot left here causes an exception in SaveShiftData if it is index 0
                    // or 1.
                    if (goals[i] == null)
                    {
                        Debug.LogError("Object " + i + " in BAG_GoalList has no goal component!");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parse level type
    /// </summary>
	protected void ParseType()
	{
        // Single-bag scoring counts as Puzzle only when puzzleMode is set. Otherwise it falls
        // through to Standard.
        if (scoringRules is BAG_SingleBagScoringHooks && puzzleMode)
            levelType = LevelType.Puzzle;
        else if (scoringRules is BAG_RampageScoringHooks)
            levelType = LevelType.Rampage;
        else if (scoringRules is BAG_RampageLaneScoringHooks)
            levelType = LevelType.EndlessRampage;
        else if (scoringRules is BAG_ExpressLaneScoringHooks)
            levelType = LevelType.UltimateBagger;
        else if (scoringRules is BAG_PowerSurgeScoringHooks)
            levelType = LevelType.PowerSurge;
        else
            levelType = LevelType.Standard;
    }

    /// <summary>
    /// Get a star achieved 
    /// </summary>
	protected int GetStars()
	{
        int stars = new int();

        if (starGoal != null)
        {
            // Counts the star thresholds, indices 0 to 2, that the score has reached. Example:
            // thresholds 100, 200 and 300 with a score of 250 give 2 stars.
            for (int medal = 0; medal < 3; medal++)
                if (scoringRules.score >= starGoal.GetStarValue(medal)) stars++;
        }
		
		return stars;
	}

    /// <summary>
    /// Get number of destroyed grocey
    /// </summary>
	protected int GetBrokenItems()
	{
        int broken = new int();

        //Find all broken groceries in every bag excluding the most recent but including every item possibly missing due to autobagging when out of time
        for (int i = 0; i < finishedCustomers.Length; i++)
        {
            if(finishedCustomers[i] != null)
            {
                for (int x = 0; x < finishedCustomers[i].bags.Count; x++)
                {
                    for (int j = 0; j < finishedCustomers[i].bags[x].groceries.Count; j++)
                    {
                        if (finishedCustomers[i].bags[x].groceries[j].isBroken)
                            broken++;
                    }
                }
            }
        }
		
		//Now prepare for the scenario where we autobagged all the way through or are breaking items right at the checkpoint.  Skip the count if we've already counted this bag.
        CustomerData lastCustomer = finishedCustomers[finishedCustomers.Length - 1];
        if(bag != null)
        {
            // The live bag is counted only when it is not already the last bag stored for the last
            // customer. This keeps a bag from being counted twice when it was recorded at a
            // checkpoint.
            if (lastCustomer == null || lastCustomer.bags.Count == 0 || bag.bagData != lastCustomer.bags[lastCustomer.bags.Count - 1])
            {
                for (int j = 0; j < bag.bagData.groceries.Count; j++)
                {
                    if (bag.bagData.groceries[j].isBroken)
                        broken++;
                }
            }
        }

        return broken;
	}

    /// <summary>
    /// Get the broken items counted by grocery type
    /// </summary>
    protected string GetBrokenItemList()
	{
        string brokenResults = string.Empty;
		// One slot per grocery type value, indexed by the integer value of groceryType. A type
		// whose value is 10 or more throws an index exception here.
		int[] brokenItems = new int[10];

        //Find all broken groceries in every bag excluding the most recent but including every item possibly missing due to autobagging when out of time
        for (int i = 0; i < finishedCustomers.Length; i++)
        {
            if(finishedCustomers[i] != null)
            {
                for (int x = 0; x < finishedCustomers[i].bags.Count; x++)
                {
                    for (int j = 0; j < finishedCustomers[i].bags[x].groceries.Count; j++)
                    {
                        if (finishedCustomers[i].bags[x].groceries[j].isBroken)
                            brokenItems[(int) finishedCustomers[i].bags[x].groceries[j].groceryType]++;
                    }
                }
            }
        }
		
		//Now prepare for the scenario where we autobagged all the way through or are breaking items right at the checkpoint.  Skip the count if we've already counted this bag.
        CustomerData lastCustomer = finishedCustomers[finishedCustomers.Length - 1];
        if(bag != null)
        {
            if (lastCustomer == null || lastCustomer.bags.Count == 0 || bag.bagData != lastCustomer.bags[lastCustomer.bags.Count - 1])
            {
                for (int j = 0; j < bag.bagData.groceries.Count; j++)
                {
                    if (bag.bagData.groceries[j].isBroken)
                        brokenItems[(int) bag.bagData.groceries[j].groceryType]++;
                }
            }
        }

        //Create string representation of the broken item types
        for (int i = 0; i < brokenItems.Length; i++)
        {
            if (brokenItems[i] > 0)
            {
                brokenResults += i + "=" + brokenItems[i] + ", ";
            }
        }
        // Drops the trailing ", " left by the loop. Example: counts of 2 at index 1 and 1 at index
        // 4 give "{1=2, 4=1}". With nothing broken the result is "{}".
        brokenResults = "{" + (brokenResults.Length > 0 ? brokenResults.Substring(0, brokenResults.Length - 2) : brokenResults) + "}";

        brokenItems = null;

        return brokenResults;
    }
    
    /// <summary>
    /// The method for the Android back button event
    /// </summary>
    public void AndroidButtons_Set()
    {
        // The Android back and menu buttons both open the pause screen.
        DeviceManager.Android_Buttons_Set(delegate() { hud.Pause(); }, null, delegate() { hud.Pause(); });
    }
    
    public void EndLevel_Success()
    {
        forceStop = true;
        shiftSuccess = true;
        shiftEnded = true;
    }
    
    public void EndLevel_Failure()
    {
        forceStop = true;
        shiftSuccess = false;
        shiftEnded = true;
    }

    /// <summary>
    /// OnEnable method
    /// </summary>
    private void OnEnable() {
        AddEventListeners();
    }

    /// <summary>
    /// OnDisable method
    /// </summary>
    private void OnDisable() {
        RemoveEventListeners();
    }

    /// <summary>
    /// OnApplicationPause method
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if (Managers.Game.gameState == GameState.GAMEPLAY)
            {
            	if (gameplayState == GameplayState.PLACEMENT || gameplayState == GameplayState.BAGCHECK)
            	{
                    // During a restart the shift is not yet running, so the pause is not opened.
                    if (!Managers.Game.restartedShift)
                    {
                        hud.Pause();
                    }
            	}    
            }
        }
    }
}
