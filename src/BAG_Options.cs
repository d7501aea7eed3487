/*
 * Drives an expandable options menu. Start creates the social button for the primary platform and
 * wires the tap delegates. It then moves the trailer, sound, feedback, referral and social buttons
 * to the local origin and makes every child sprite transparent. OptionsButtonDelegate switches
 * between Show and Hide on a press, and the optionsExpanded flag lets each of them run only from
 * the opposite state. Show slides the buttons up into a column and right into a row while fading
 * them in; Hide brings them back to the origin and fades them out. In Lite builds, an upsell
 * button moves in the opposite direction to the menu through ShowLiteButton and HideLiteButton,
 * which share one tracked animation.
 */
using UnityEngine;

public class BAG_Options : MonoBehaviour
{
	public PackedSprite optionsButtonIcon;
	
	// Menu expands to display these
	public UIButton		soundButton;
	public PackedSprite	soundToggleIcon;
	public UIButton		trailerButton;
	public PackedSprite	trailerIcon;
	public UIButton		feedbackButton;
	public PackedSprite	feedbackIcon;
	/// <summary>
	/// Created in Start with a value of 3.0. A feedback tap goes through only when both its
	/// TimeCheck and ResumeCheck pass, and OnApplicationPause reports app resumes to it.
	/// </summary>
	private ButtonSpamProtector	feedbackBSP;
	public UIButton		referralButton;
	public PackedSprite	referralIcon;
	private ButtonSpamProtector	referralBSP;
	public GameObject 	gameCenterButtonPrefab;
	public GameObject 	skynetButtonPrefab;
	public GameObject 	openFeintButtonPrefab;
	/// <summary>
	/// Stays null when the primary platform is none of the three handled in Start, so Show and Hide
	/// check it before animating. The icon is found only for the Game Center prefab, as that
	/// prefab's first child, and is null for the other two.
	/// </summary>
	private UIButton		socialGamingButton;
	private PackedSprite	socialGamingIcon;

	public GameObject liteUpsellButtonPrefab;
	
	/// <summary>
	/// Created only in Lite builds, and parented to this menu's parent rather than to the menu
	/// itself.
	/// </summary>
	private UIButton3D liteUpsellButton;
	/// <summary>
	/// The hide position is the show position moved 4 units down. For example, if the menu's local
	/// y is 1, the show position is (0, 1, -2) and the hide position is (0, -3, -2).
	/// </summary>
	private Vector3 liteUpsellShowPos;
	private Vector3 liteUpsellHidePos;
	/// <summary>
	/// Holds the running slide animation of the upsell button so the next show or hide can stop it
	/// first. This keeps two position animations from acting on the button at once.
	/// </summary>
	private AnimatePosition liteUpsellAnim;
	
	private bool optionsExpanded = false;
	
	private SpriteRoot[] panelSprites;
	
	//***************************************************

	private void Start()
	{
		// Only one platform branch runs. Each instantiated button is parented under this menu, so
		// the sprite search further down includes it.
		if (SocialGamingManager.PrimaryPlatform == SocialGamingManager.SocialPlatform.GameCenter)
		{
			GameObject itemGO = GameObject.Instantiate(gameCenterButtonPrefab) as GameObject;
			itemGO.transform.parent	= this.transform;
			
			socialGamingButton		= itemGO.GetComponent<UIButton>();
			socialGamingIcon		= itemGO.transform.GetChild(0).GetComponent<PackedSprite>();
			socialGamingButton.SetInputDelegate(SocialGamingButtonDelegate);
		}
		else if (SocialGamingManager.PrimaryPlatform == SocialGamingManager.SocialPlatform.SkyNet)
		{
			GameObject itemGO = GameObject.Instantiate(skynetButtonPrefab) as GameObject;
			itemGO.transform.parent	= this.transform;
			
			socialGamingButton		= itemGO.GetComponent<UIButton>();
			socialGamingIcon		= null;
			socialGamingButton.SetInputDelegate(SocialGamingButtonDelegate);
		}
		else if (SocialGamingManager.PrimaryPlatform == SocialGamingManager.SocialPlatform.OpenFeint)
		{
			GameObject itemGO = GameObject.Instantiate(openFeintButtonPrefab) as GameObject;
			itemGO.transform.parent	= this.transform;
			
			socialGamingButton		= itemGO.GetComponent<UIButton>();
			socialGamingIcon		= null;
			socialGamingButton.SetInputDelegate(SocialGamingButtonDelegate);
		}
		
		
		// Chinese builds show frame 1 of the trailer icon; all other languages show frame 0.
		if (BuildSettings.BuildLanguage == HVBuildLanguage.Chinese)
		{
			trailerIcon.SetState(1);
		}
		else
		{
			trailerIcon.SetState(0);
		}
		
		trailerButton.SetInputDelegate(TrailerButtonDelegate);
		soundButton.SetInputDelegate(SfxButtonDelegate);
		feedbackButton.SetInputDelegate(FeedbackButtonDelegate);
		referralButton.SetInputDelegate(ReferralButtonDelegate);
		
		feedbackBSP = new ButtonSpamProtector(3.0f);
		referralBSP = new ButtonSpamProtector(3.0f);
		
		// Starting every button at the origin stacks them under the options button. Show animates
		// them outward from there.
		trailerButton.transform.localPosition 	= Vector3.zero;
		soundButton.transform.localPosition		= Vector3.zero;
		feedbackButton.transform.localPosition	= Vector3.zero;
		referralButton.transform.localPosition	= Vector3.zero;
		
		if (socialGamingButton != null)
		{
			socialGamingButton.transform.localPosition 	= Vector3.zero;
		}
		
		
		
		
		// Collected after the social button is parented, so that button's sprites are included.
		// Alpha 0 keeps all of them invisible until Show fades them in.
		panelSprites = GetComponentsInChildren<SpriteRoot>();
		for (int i = 0; i < panelSprites.Length; ++i)
		{
			panelSprites[i].Color = new Color(1, 1, 1, 0);
		}
		
		
		
		// Not without CoPPA
		if (BuildSettings.BuildTarget == HVBuildTarget.Fuhu)
		{
			// On this build target, the trailer, feedback and referral controls are disabled and
			// hidden, and Show skips animating them.
			trailerButton.controlIsEnabled = false;
			trailerButton.Hide(true);
			trailerIcon.Hide(true);
			feedbackButton.controlIsEnabled = false;
			feedbackButton.Hide(true);
			feedbackIcon.Hide(true);
			referralButton.controlIsEnabled = false;
			referralButton.Hide(true);
			referralIcon.Hide(true);
		}
		
		
		
		if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
		{
			// The upsell button is put on the HUD layer and placed at x 0, at the menu's height,
			// with z -2.
			GameObject itemGO = GameObject.Instantiate(liteUpsellButtonPrefab) as GameObject;
			Util.SetLayerRecursively(itemGO, LayerMask.NameToLayer("HUD"));
			
			liteUpsellButton = itemGO.GetComponentInChildren<UIButton3D>();
			liteUpsellButton.transform.parent = this.transform.parent;
			liteUpsellButton.transform.localPosition = new Vector3(0, this.transform.localPosition.y, -2);
			liteUpsellButton.SetInputDelegate(LiteButtonDelegate);
			
			liteUpsellShowPos = liteUpsellHidePos = liteUpsellButton.transform.localPosition;
			liteUpsellHidePos.y -= 4;
			// Translate works in the button's own axes by default. This moves it down by 4 so the
			// button starts out of view.
			liteUpsellButton.transform.Translate(0, -4, 0);
		}

		
		optionsExpanded = false;
	}
	
	// Expand menu
	public void Show()
	{
		// Guards against a second expand while already open, which would spin the icon another 180
		// degrees.
		if (optionsExpanded == false)
		{
			Managers.Gui.PlayForwardButtonPress();
			
			if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
			{
				// The upsell button slides away over 0.5 seconds while the menu opens.
				HideLiteButton(0.5f, 0);
			}
			
			// The sound icon follows the current setting: frame 0 when effects are enabled, frame
			// 1 when they are muted.
			if (Settings.Audio.sfxEnabled)
			{
				soundToggleIcon.SetState(0);
			}
			else
			{
				soundToggleIcon.SetState(1);
			}
			
			// The sprites are unhidden before the fades start, because they were all set to alpha
			// 0 in Start.
			for (int i = 0; i < panelSprites.Length; ++i)
			{
				panelSprites[i].Hide(false);
			}
			
			// Rotates the options icon by +180 degrees about z over 0.2 seconds; Hide rotates it
			// back by -180.
			AnimateRotation.Do(optionsButtonIcon.gameObject, EZAnimation.ANIM_MODE.By, 180 * Vector3.forward, EZAnimation.linear, 0.2f, 0);
			
			// Each button in the column sits 2.5 units above the one before: sound at 2.5, trailer
			// at 5, social at 7.5. When the trailer is skipped, social moves down to 5.
			float yPos = 2.5f;
			AnimatePosition.Do(soundButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.up * yPos, EZAnimation.quadraticOut, 0.2f, 0);
			FadeSpriteAlpha.Do(soundButton, 	EZAnimation.ANIM_MODE.FromTo, new Color(1,1,1,0), new Color(1,1,1,1), EZAnimation.linear, 0.2f, 0);
			FadeSpriteAlpha.Do(soundToggleIcon,	EZAnimation.ANIM_MODE.FromTo, new Color(1,1,1,0), new Color(1,1,1,1), EZAnimation.linear, 0.2f, 0);
			
			yPos += 2.5f;
			if (BuildSettings.BuildTarget != HVBuildTarget.Fuhu)
			{
				AnimatePosition.Do(trailerButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.up * yPos, EZAnimation.quadraticOut, 0.2f, 0);
				FadeSpriteAlpha.Do(trailerButton, 	EZAnimation.ANIM_MODE.FromTo, new Color(1,1,1,0), new Color(1,1,1,1), EZAnimation.linear, 0.2f, 0);
				FadeSpriteAlpha.Do(trailerIcon,		EZAnimation.ANIM_MODE.FromTo, new Color(1,1,1,0), new Color(1,1,1,1), EZAnimation.linear, 0.2f, 0);
				
				yPos += 2.5f;
			}
			
			
			if (socialGamingButton != null)
			{
				AnimatePosition.Do(socialGamingButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.up * yPos, EZAnimation.quadraticOut, 0.2f, 0);
				FadeSpriteAlpha.Do(socialGamingButton, EZAnimation.ANIM_MODE.FromTo, new Color(1,1,1,0), new Color(1,1,1,1), EZAnimation.linear, 0.2f, 0);
				if (socialGamingIcon != null)
				{
					FadeSpriteAlpha.Do(socialGamingIcon,	EZAnimation.ANIM_MODE.FromTo, new Color(1,1,1,0), new Color(1,1,1,1), EZAnimation.linear, 0.2f, 0);
				}
			}
			
			
			if (BuildSettings.BuildTarget != HVBuildTarget.Fuhu)
			{
				// Feedback and referral form a row to the right, at x 2.5 and 5.
				AnimatePosition.Do(feedbackButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.right * 2.5f, EZAnimation.quadraticOut, 0.2f, 0);
				FadeSpriteAlpha.Do(feedbackButton, 	EZAnimation.ANIM_MODE.FromTo, new Color(1,1,1,0), new Color(1,1,1,1), EZAnimation.linear, 0.2f, 0);
				FadeSpriteAlpha.Do(feedbackIcon,	EZAnimation.ANIM_MODE.FromTo, new Color(1,1,1,0), new Color(1,1,1,1), EZAnimation.linear, 0.2f, 0);
				
				AnimatePosition.Do(referralButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.right * 5f, EZAnimation.quadraticOut, 0.2f, 0);
				FadeSpriteAlpha.Do(referralButton, 	EZAnimation.ANIM_MODE.FromTo, new Color(1,1,1,0), new Color(1,1,1,1), EZAnimation.linear, 0.2f, 0);
				FadeSpriteAlpha.Do(referralIcon,	EZAnimation.ANIM_MODE.FromTo, new Color(1,1,1,0), new Color(1,1,1,1), EZAnimation.linear, 0.2f, 0);
			}
			
			
			optionsExpanded = true;
		}
	}
	
	public void Hide()
	{
		// Only collapses an open menu, which keeps the icon rotation in balance with Show.
		if (optionsExpanded == true)
		{
			Managers.Gui.PlayBackwardButtonPress();
			
			if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
			{
				// The upsell button slides back into view over 0.5 seconds.
				ShowLiteButton(0.5f, 0);
			}

			
			AnimateRotation.Do(optionsButtonIcon.gameObject, EZAnimation.ANIM_MODE.By, 180 * -Vector3.forward, EZAnimation.linear, 0.2f, 0);
			
			
			// Unlike Show, every button is returned and faded here whatever the build target; the
			// social button is only skipped when it is null.
			if (socialGamingButton != null)
			{
				AnimatePosition.Do(socialGamingButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.quadraticOut, 0.2f, 0);
				FadeSpriteAlpha.Do(socialGamingButton, EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, 0.2f, 0);
				if (socialGamingIcon != null)
				{
					FadeSpriteAlpha.Do(socialGamingIcon,	EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, 0.2f, 0);
				}
			}
			
			
			AnimatePosition.Do(trailerButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.quadraticOut, 0.2f, 0);
			FadeSpriteAlpha.Do(trailerButton, 	EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, 0.2f, 0);
			FadeSpriteAlpha.Do(trailerIcon,		EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, 0.2f, 0);
			
			AnimatePosition.Do(soundButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.quadraticOut, 0.2f, 0);
			FadeSpriteAlpha.Do(soundButton, 	EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, 0.2f, 0);
			FadeSpriteAlpha.Do(soundToggleIcon,	EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, 0.2f, 0);
			
			AnimatePosition.Do(referralButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.quadraticOut, 0.2f, 0);
			FadeSpriteAlpha.Do(referralButton, 	EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, 0.2f, 0);
			FadeSpriteAlpha.Do(referralIcon,	EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, 0.2f, 0);
			
			AnimatePosition.Do(feedbackButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.quadraticOut, 0.2f, 0);
			FadeSpriteAlpha.Do(feedbackButton, 	EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, 0.2f, 0);
			FadeSpriteAlpha.Do(feedbackIcon,	EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, 0.2f, 0);
			
			optionsExpanded = false;
		}
	}
	
	
	public void OnApplicationPause(bool pPaused)
	{
		// A call with false means the app has resumed. Both protectors are told so their
		// ResumeCheck can take the resume into account.
		if (!pPaused)
		{
			feedbackBSP.Event_Resume();
			referralBSP.Event_Resume();
		}
	}
	
	public void ShowLiteButton(float duration, float delay)
	{
		// Any running slide is stopped and cleared so that only the newest target applies.
		if (liteUpsellAnim != null)
		{
			liteUpsellAnim.Stop();
			liteUpsellAnim = null;
		}
		
		// With zero duration and zero delay, the button snaps straight to the show position
		// instead of animating.
		if (duration == 0 && delay == 0)
		{
			liteUpsellButton.transform.localPosition = liteUpsellShowPos;
		}
		else
		{
			liteUpsellAnim = AnimatePosition.Do(liteUpsellButton.gameObject,
			                                              EZAnimation.ANIM_MODE.To, liteUpsellShowPos,
			                                              EZAnimation.quadraticOut, duration, delay);
		}
	}
	
	public void HideLiteButton(float duration, float delay)
	{
		// Mirrors ShowLiteButton: stop the running slide, then snap or animate to the hide
		// position.
		if (liteUpsellAnim != null)
		{
			liteUpsellAnim.Stop();
			liteUpsellAnim = null;
		}
		
		if (duration == 0 && delay == 0)
		{
			liteUpsellButton.transform.localPosition = liteUpsellHidePos;
		}
		else
		{
			liteUpsellAnim = AnimatePosition.Do(liteUpsellButton.gameObject,
			                                              EZAnimation.ANIM_MODE.To, liteUpsellHidePos,
			                                              EZAnimation.quadraticOut, duration, delay);
		}
	}
	
	//***************************************************
	//* Delegates
	//***************************************************
	public void OptionsButtonDelegate(ref POINTER_INFO ptr)
	{
		// This delegate reacts to PRESS, while every other delegate here reacts to TAP.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.Options);
			
			if (optionsExpanded)
			{
				Hide();
			}
			else
			{
				Show();
			}
		}
	}
	
	public void SocialGamingButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
	    {
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.GameCenterMainMenu);
			
			SocialGamingManager.Dashboard_Show();
	    }
	}
	
	public void TrailerButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
	    {
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.Trailer);
			
			WWWManager.Trailer_Show();
	    }
	}
	
	public void SfxButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
	    {
			// Mute receives the setting as read before the call. The icon and the analytics event
			// read the setting again afterwards, so they show whatever value Mute leaves.
			Managers.Audio.Mute(Settings.Audio.sfxEnabled);
			soundToggleIcon.SetState(Settings.Audio.sfxEnabled ? 0 : 1);
			
			AnalyticsManager.ButtonEvent_Set(Settings.Audio.sfxEnabled ? AnalyticsManager.AnalyticsButtonEvent.SoundOn :
			                                                    		 AnalyticsManager.AnalyticsButtonEvent.SoundOff);
	    }
	}
	
	public void FeedbackButtonDelegate(ref POINTER_INFO ptr)
	{
		// The && short-circuits: ResumeCheck is evaluated only after the tap check and TimeCheck
		// have both passed.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && feedbackBSP.TimeCheck() && feedbackBSP.ResumeCheck())
	    {
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.FeedbackGeneral);
			
			WWWManager.Feedback_Show();
	    }
	}
	
	public void ReferralButtonDelegate(ref POINTER_INFO ptr)
	{
		// Gated in the same way as feedback, but with its own protector, so each button is
		// throttled separately.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && referralBSP.TimeCheck() && referralBSP.ResumeCheck())
	    {
			AnalyticsManager.ButtonEvent_Set(AnalyticsManager.AnalyticsButtonEvent.Recommend);
			
			WWWManager.Referral_Show();
	    }
	}
	
	public void LiteButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Logs the upsell tap as coming from the main menu before linking to the paid version.
			AnalyticsManager.Lite_Set(AnalyticsManager.AnalyticsLite.MainMenuButton);
			
			LiteManager.LinkToPaidVersion();
		}
	}
}
