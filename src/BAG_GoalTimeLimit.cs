using UnityEngine;

[AddComponentMenu("BagIt_Goals/Time Limit")]
public class BAG_GoalTimeLimit : BAG_Goal
{
	public float timeLimit = 30.0f;									// basically length of the shift in seconds
	/// <summary>
	/// This field itself is consumed during play, so the delay runs only once.
	/// </summary>
	public float startDelay = 0.0f;									// displaying of timer and countdown will not begin until ~x~ passes after start is pressed
	public bool showTimer = false;									// should the time remaining be shown to the user
	public bool hideTimerOnCompletion = false;						// should the timer auto hide when 0 is reached
	
	private float timeRemaining;									// will countdown to 0 and fail the user
	
	private GameObject timerGO;										// instance of the prefab
	private GameObject frameGO;										// timer frame, animates around the timer, need this ref to animate it back off the screen
	private UIProgressBar timerProgressBar;							// the progress bar that is shown
	
	private bool canShowTimer = false;								// show the timer immediately?
	private bool timerVisible = false;
	
	
	//---------------------------------
	// lifecycle methods

	void Start()
	{
		timeRemaining = timeLimit;
		canShowTimer = false;
		timerVisible = false;
	}
	
	
		
	//---------------------------------
	// monobehavior methods
	
	void Update()
	{
		// only update if placement state is active
		if ( Managers.Game.currentShift.gameplayState != GameplayState.PLACEMENT )
		{
			// The timer is frozen outside placement, including while the start delay is pending.
			return;
		}
		
		if ( startDelay > 0.0f )
		{
			startDelay -= Time.deltaTime;
			return;
		}
		
		// show timer is game is no longer paused and it is requested
		if (canShowTimer && !timerVisible)
		{
			// Show only sets a flag, and the timer is built here after the delay so it never
			// appears early.
			BringInTimer();
		}
		
		timeRemaining -= Time.deltaTime;
		
		UpdateTimerBar();
		
		// The timer keeps counting past zero, and the bar value goes negative.
		if (timeRemaining <= 0.0f && hideTimerOnCompletion)
		{
			DismissTimer();
		}
	}

	
	//---------------------------------
	// goal interface methods
	
	public override void Show()
	{
		if (showTimer)
		{
			canShowTimer = true;
		}
	}
	
	public override void Hide()
	{
		DismissTimer();
	}
	
	
	private void BringInTimer() // animated position of timer to display, animate in frame first, then move the inner clock bar in, fade the frame
	{
		// scale the hud based on resolution
		Managers.Game.currentShift.hud.midRight.GetComponent<EZScreenPlacement>().PositionOnScreenRecursively();
		
		Vector3 pos = Managers.Game.currentShift.hud.midRight.transform.position;
		pos.x -= 1;pos.y -= 2;pos.z = 0;
		timerGO = Instantiate(Settings.Gui.timerBarPrefab, pos, Settings.Gui.timerBarPrefab.transform.rotation) as GameObject;
		timerProgressBar = timerGO.GetComponentInChildren<UIProgressBar>();
		// These lookups find objects by global name, so only one timer instance may exist at a
		// time.
		GameObject go = GameObject.Find("TimerBar_Clock");
		frameGO = GameObject.Find("TimerBar_Frame");
		
		// scale out
		AnimateScale.Do( go, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one, EZAnimation.spring, 0.6f, 0.0f, null, null);
		frameGO.transform.localScale = Vector3.zero;
		AnimateScale.Do( frameGO, EZAnimation.ANIM_MODE.FromTo, new Vector3(0.0f, 1.0f, 1.0f), new Vector3(1.0f, 1.0f, 1.0f), EZAnimation.spring, 0.6f, 0.4f, null, null);
		
		timerProgressBar.Value = 1.0f;
		// hide
		timerProgressBar.SetColor( Color.clear );
		// animate fade in
		FadeSprite.Do(timerProgressBar, EZAnimation.ANIM_MODE.FromTo, Color.clear, Color.white, EZAnimation.linear, 0.5f, 0.6f, null, null);
		
		timerVisible = true;
		
		// The HUD keeps its own reference to the bar.
		Managers.Game.currentShift.hud.timerBar = timerProgressBar;
	}
	
	private void DismissTimer()
	{
		if (timerGO != null)
		{
			timerGO.SetActiveRecursively(false);
		}
	}
	
	// timer bar tracks the percentage of time remaining
	private void UpdateTimerBar()
	{
		if (timerProgressBar != null)
		{
			// Example: 15 of 30 s left gives 0.5.
			timerProgressBar.Value = ( timeRemaining / timeLimit );
		}
	}
	
	public override bool MedalConditionsMet()
	{
		// The ceiling lets a remainder just above -1 still count as zero. Example: -0.4 becomes 0
		// and still earns the medal.
		if (Mathf.Ceil( timeRemaining ) >= 0.0f) // award medal as long as shift is not over (fail of goal)
		{
			return true;
		}
		return false;
	}
	
	public override bool EndConditionsMet()
	{
		if (timeRemaining <= 0.0f)
		{
			// The combo is ended before the shift fails so it is scored.
			Managers.Game.currentShift.scoringRules.EndCombo();
			if (timeRemaining <= 0.0f)
			{
				// fail shift
				return true;
			}
			return false;
		}
		
		return false;
	}
	
	public override GameObject GetMedalIcon()
	{
		return Settings.Gui.timeLimitMedalPrefab;
	}
	
	public override string GetFailMessage()
	{
		if (failMessage == string.Empty)
		{
			failMessage = "GamePlay.Goals.Time.Fail";
		}
		return LanguageManager.String_TryGetValue(failMessage);
	}
	
	//---------------------------------
	// goal modifier methods
	
	public void AddTime( float seconds )
	{
		// Added time never lifts the total above the limit or below zero.
		timeRemaining = Mathf.Clamp(timeRemaining + seconds, 0, timeLimit);
		UpdateTimerBar();
	}
	
	//---------------------------------
	// utility methods
	
	public string GetFormattedTimeLimit()
	{
		return Util.FormatMinSec(timeLimit);
	}
}
