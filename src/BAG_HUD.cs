/*
 * Drives the in-game HUD: pause and restart buttons and a row of star sprites that grow as the
 * shift's star goal progresses. Start registers the HUD on the current shift, creates the pause
 * panel and collapses every star to zero size. It also reads the goal's starting percentages into
 * both the current and previous arrays. Each frame, Update resizes the stars from the goal, and
 * when a star first reaches exactly 1 it plays a fly-in effect toward that star. A
 * bag-check-finished event disables pausing once the shift end is reached, and this listener is
 * active only while the HUD is enabled.
 */
using UnityEngine;

public class BAG_HUD : MonoBehaviour
{
	public GameObject topLeft;

	public GameObject	midRight;

	public UIButton		pauseButton;

	public GameObject	pausePanelPrefab;
	 
	public UIButton		restartButton;
	
	public PackedSprite[] stars;
	
	[HideInInspector]
	public UIProgressBar	timerBar;
	
	[HideInInspector]
	public BAG_BagButton	bagButton;
	
	/// <summary>
	/// Fill fraction for each star, from 0 to 1, read from the star goal every frame.
	/// </summary>
	private float[]				starPercents;

	private float[]				prevStarPercents;
	
	/// <summary>
	/// Set once a star's effect has played and never cleared, so each star's effect plays at most
	/// once per HUD.
	/// </summary>
	private bool[]				starsAchieved;
	
	private GameObject			pausePanelGO;
	private BAG_Paused			pauseScript;
	
	private BAG_StarGoal		starGoal;
	
	private float	starOriginalWidth;
	private float	starOriginalHeight;
	
	private AudioClip	starAchievedSound;	
	private AudioClip	starArrivedSound;	
	
	void Start()
	{
		Managers.Game.currentShift.hud = this;
		
		pauseButton.SetInputDelegate( PauseGameDelegate );
		
		// The pause panel is created up front at a fixed position and reused by Pause and by the
		// restart button.
		pausePanelGO = Instantiate( pausePanelPrefab, new Vector3( -30.0f, 0, -16.0f ), Quaternion.identity ) as GameObject;
		pauseScript = pausePanelGO.GetComponent<BAG_Paused>();
		
		restartButton.SetInputDelegate( RestartLevelDelegate );
		
		starPercents = new float[stars.Length];
		
		prevStarPercents = new float[stars.Length];

		// stars must have at least one entry, because every star is later sized against the first
		// star's dimensions.
		starOriginalWidth = stars[0].width;
		starOriginalHeight = stars[0].height;
		
		starsAchieved = new bool[stars.Length];
		
		for ( int i = 0; i < stars.Length; i++ )
		{
			stars[i].SetSize(0, 0);
			
			starsAchieved[i] = false;
		}
		
		starGoal = Managers.Game.currentShift.starGoal;
		
		starGoal.GetStarPercents(ref starPercents);
		// Filling both arrays from the same goal makes previous equal current, so a star already
		// at 1 when the HUD starts plays no effect.
		starGoal.GetStarPercents(ref prevStarPercents);
		
		starAchievedSound = (AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_UI_HUD_Star_Appear_02");
		starArrivedSound = (AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_UI_HUD_Star_Arrive_02");
	}
	
	void Update()
	{	
		UpdateHUDStars();
	}
	
	void OnEnable()
	{
		Managers.Events.AddListener(OnBagCheckFinished, EventKind.EventBagCheckFinished );		
	}
	
	void OnDisable()
	{
		// HideHUD deactivates the object, which triggers this, so a hidden HUD ignores bag-check
		// events.
		Managers.Events.RemoveListener(OnBagCheckFinished, EventKind.EventBagCheckFinished );	
	}
	
	void OnBagCheckFinished(EventBase evt)
	{
		if (Managers.Game.currentShift.ReachedShiftEnd())
		{
			pauseButton.controlIsEnabled = false;
		}
	}
	
	public void ShowHUD()
	{
		gameObject.SetActiveRecursively(true);			
	}
	
	public void HideHUD()
	{
		gameObject.SetActiveRecursively(false);			
	}

	public void UpdateHUDStars()
	{
		starGoal.GetStarPercents(ref starPercents);

		for (int i = 0; i < starPercents.Length; i++)
		{
			if (i < stars.Length)
			{
				// Size is a linear blend of the original size. For example, a width of 64 at 0.5
				// gives 32, and at 0 the star is invisible.
				float xval = Mathf.Lerp( 0f, starOriginalWidth, starPercents[i]);
				float yval = Mathf.Lerp( 0f, starOriginalHeight, starPercents[i]);
				
				stars[i].SetSize(xval, yval);
			}
			
			// Fires only on the frame the value rises from below 1 to exactly 1, and only for a
			// star not yet marked achieved.
			if (prevStarPercents[i] < 1 && starPercents[i] == 1 && !starsAchieved[i])
			{
				starsAchieved[i] = true;
				StarAchievedEffect(Vector3.zero, i);
			}
		}
		
		for (int i = 0; i < starPercents.Length; i++)
		{
			prevStarPercents[i] = starPercents[i];
		}
	}
	
	public void StarAchievedEffect( Vector3 startPos, int starIndex )
	{
		startPos.z = -8;

	    GameObject starAchievedObj = Instantiate(Settings.Gui.starBonusPrefab, startPos, Quaternion.identity) as GameObject;
		starAchievedObj.transform.parent = gameObject.transform;
		
        EZAnimation grow = AnimateScale.Do(starAchievedObj,EZAnimation.ANIM_MODE.To,Vector3.zero,Vector3.one,EZAnimation.circIn,0.5f,0f,null,null);
		// With UpdateWhenPaused off, these animations stop while the game is paused.
		grow.UpdateWhenPaused = false;

        EZAnimation punchScale = PunchScale.Do(starAchievedObj,Vector3.one * 0.5f,0.6f,0.5f,null,null );
		punchScale.UpdateWhenPaused = false;
		
		Managers.Audio.PlaySoundDelay(starAchievedSound, 0.5f);
		
		// In By mode the offset is the star's world position, so an effect starting at x and y 0
		// ends at the star's x and y. Timeline: grow 0–0.5 s, move 1.1–1.7 s, bounce and shake
		// from 1.7 s, shrink back from 2.0 s, destroyed at 2.5 s. The arrival sound at 1.7 s
		// matches the end of the move.
		EZAnimation move = AnimatePosition.Do( starAchievedObj, EZAnimation.ANIM_MODE.By, stars[starIndex].transform.position, EZAnimation.quarticOut, 0.6f, 1.1f, null, null );
		move.UpdateWhenPaused = false;		
		
		Managers.Audio.PlaySoundDelay(starArrivedSound, 1.7f);
		
		grow = AnimateScale.Do( starAchievedObj, EZAnimation.ANIM_MODE.By, Vector3.one * 1.25f, EZAnimation.spring, 0.3f, 1.7f, null, null );
		grow.UpdateWhenPaused = false;		
		
		EZAnimation shrink = AnimateScale.Do( starAchievedObj, EZAnimation.ANIM_MODE.To, Vector3.one * 1.25f, Vector3.one, EZAnimation.spring, 0.3f, 2f, null, null );
		shrink.UpdateWhenPaused = false;		

		EZAnimation shake = ShakeRotation.Do( starAchievedObj, Vector3.one * 4f, 4f, 0.3f, 1.7f, null, null );
		shake.UpdateWhenPaused = false;		
		
		Destroy( starAchievedObj, 2.5f );
	}

	private void PauseGameDelegate( ref POINTER_INFO ptr )
	{
		// Ignored while a grocery is being dragged.
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && !Managers.GroceryDrag.IsDraggingGrocery() )
		{
			Pause();
		}
	}
	
	public void Pause()
	{
		Managers.Game.PauseGame();
		
		pauseScript.Show();
		Managers.Gui.PlayForwardButtonPress();
	}	
	
	private void RestartLevelDelegate( ref POINTER_INFO ptr )
	{
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && !Managers.GroceryDrag.IsDraggingGrocery() )
		{
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.LevelHUDRestart);
			
			// The restart button is disabled first so further taps are ignored.
			restartButton.controlIsEnabled = false;
			
			pauseScript.Restart();
		}
	}
}
