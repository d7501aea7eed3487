/*
 * Shows a countdown ring that follows a fragile grocery and breaks the grocery if it is still
 * under too much weight when time runs out. StartTimer starts one countdown coroutine per object
 * and a warning sound; later calls only swap the caller and clear the cancel flag. The coroutine
 * ends on zero, on cancel, on a destroyed caller or in the results state, then stops the sound and
 * destroys this object. Pause and resume freeze the time, game-pause events pause the sound, and
 * the bag check caps the remaining time.
 */
using System.Collections;
using UnityEngine;

public class BAG_FragilityTimer : MonoBehaviour 
{
	public UIPanel ringPanel;
	public SpriteText timerLabel;
	
	private BAG_Fragility caller;
	private float timerValue;
	
	private bool timerStarted;
	private bool timerCancelled;
	private bool timerPaused;

	private AudioClip timerSound;
	private int countdownSoundInstance = -1;
	
	void Awake()
	{
		timerStarted = false;
	}
	
	void Start()
	{
		timerSound = (AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_Obj_Warning_Countdown_Long_04");
	}
	
	void OnEnable() {
		Managers.Events.AddListener(OnBagCheckStarted, EventKind.EventBagCheckStarted);
		Managers.Events.AddListener(OnGamePaused, EventKind.EventGamePaused);
	}
	
	void OnDisable() {
		Managers.Events.RemoveListener(OnBagCheckStarted, EventKind.EventBagCheckStarted);
		Managers.Events.RemoveListener(OnGamePaused, EventKind.EventGamePaused);
		Managers.Audio.StopSound(countdownSoundInstance);
	}

	private void OnGamePaused(EventBase evt) {
		bool paused = (bool) evt.userInfo;
		if (paused) {
			Managers.Audio.PauseSound(countdownSoundInstance);
		} else {
			Managers.Audio.ResumeSound(countdownSoundInstance);
		}
	}
	
	private void OnBagCheckStarted(EventBase evtBase) {
		// ensure that the timer is never greater than the stress timer value for bagging
		if(timerValue > Settings.Gameplay.stressTimerValueBagging)
		{
			timerValue = Settings.Gameplay.stressTimerValueBagging;
		}
	}
	
	public void StartTimer(float time, BAG_Fragility callingScript)
	{
		caller = callingScript;
		timerCancelled = false;

		// The sound is started only once; -1 marks that no instance is playing yet.
		if (timerSound != null && countdownSoundInstance == -1) {
			countdownSoundInstance = Managers.Audio.PlaySound(timerSound);
		}
		
		if(!timerStarted)
		{
			timerValue = time;
			timerStarted = true;
			
			ringPanel.BringIn();
			StartCoroutine( TimerCountdown() );
		}
	}
	
	public void PauseTimer()
	{
		timerPaused = true;
	}
	
	public void ResumeTimer()
	{
		timerPaused = false;
	}
	
	public void CancelTimer()
	{
		//stop the timer display, destroy data
		timerCancelled = true;
	}
	
	IEnumerator TimerCountdown()
	{		
		timerLabel.Text = timerValue.ToString();
		
		while(timerValue > 0 && ! timerCancelled && caller != null && Managers.Game.currentShift.gameplayState != GameplayState.RESULTS)
		{
			if(!timerPaused)
			{
				timerValue -= Time.deltaTime;
			}
			// The label shows whole seconds rounded up, so 2.3 shows 3 and 0.4 shows 1. Once the
			// value drops to 0 or below, the last number is left on screen.
			float timerValueCeil = Mathf.Ceil(timerValue);
			
			if(timerValueCeil > 0f)
			{
				timerLabel.Text = timerValueCeil.ToString();
			}
			
			if(caller.grocery.groceryData.orientation == Orientation.UP || caller.grocery.groceryData.orientation == Orientation.DOWN)
			{
				transform.position = caller.transform.TransformPoint(caller.fragilityTimerOffset) + Vector3.back*4f;
			}
			else if(caller.grocery.groceryData.orientation == Orientation.RIGHT)
			{		
				transform.position = caller.transform.TransformPoint(caller.fragilityTimerSidewaysOffset) + Vector3.back*4f;
			}
			else if(caller.grocery.groceryData.orientation == Orientation.LEFT)
			{
				// LEFT mirrors the sideways offset on x, so (1.5, 2, z) becomes (-1.5, 2, 0). In
				// every orientation the timer sits 4 units along negative z.
				Vector3 offset = new Vector3(-caller.fragilityTimerSidewaysOffset.x, caller.fragilityTimerSidewaysOffset.y, 0);
				transform.position = caller.transform.TransformPoint(offset) + Vector3.back*4f;	
			}
			yield return null;
		}
		
		//timer is up
		if( ! timerCancelled && caller != null && caller.weightFromAbove >= caller.stressThreshold)
		{
			caller.BecomeBroken();
		}
		
		if(caller != null)
		{
			caller.grocery.groceryAnim.StopFaceAnim(ReactionType.LookUp);
		}
		
		Managers.Audio.StopSound(countdownSoundInstance);
		
		Destroy (gameObject);
	}
}
