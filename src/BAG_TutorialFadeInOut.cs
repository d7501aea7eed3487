/*
 * Fades a tutorial sprite and/or text in when a shift starts and out again later, driven by global
 * events. Start finds a SpriteBase and a SpriteText in the children and sets them to initialColor.
 * OnEnable and OnDisable add and remove the listeners for the shift-start and bag-check-start
 * events. A shift start tweens toward fadeInColor; on completion, a coroutine waits so the
 * fade-out begins about fadeOutDelay seconds after the event. A bag check forces a faster fade-out
 * instead, and the fadingOut flag lets only the first fade-out request run before both elements
 * are hidden.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("BagIt_Tutorial VFX/Fade InOut")]
public class BAG_TutorialFadeInOut : MonoBehaviour
{	
	public Color initialColor = new Color(1, 1, 1, 0);
	public float fadeInTime = 1f;
	public Color fadeInColor = new Color(1, 1, 1, .5f);
	
	public float fadeInDelay = 0;
	
	public float fadeOutDelay = 4f;
	public float fadeOutTime = 1f;
	public Color fadeOutColor = new Color(1, 1, 1, 0);
	
	private SpriteBase spriteBase;
	private SpriteText spriteText;
	/// <summary>
	/// With both a sprite and a text present, two fade-in callbacks each start a wait; this flag
	/// keeps the fade-out from running twice.
	/// </summary>
	private bool fadingOut = false; 
	
	void OnEnable()
	{
		Managers.Events.AddListener(OnShiftStarted, EventKind.EventShiftStarted);
		Managers.Events.AddListener(OnBagCheckStarted, EventKind.EventBagCheckStarted);
	}
	
	void OnDisable()
	{
		Managers.Events.RemoveListener(OnShiftStarted, EventKind.EventShiftStarted);
		Managers.Events.RemoveListener(OnBagCheckStarted, EventKind.EventBagCheckStarted);
	}
	
	// Use this for initialization
	void Start ()
	{
		spriteBase = GetComponentInChildren<SpriteBase>();
		spriteText = GetComponentInChildren<SpriteText>();
		if (spriteBase != null)
			spriteBase.SetColor(initialColor);
		if (spriteText != null)
			spriteText.SetColor (initialColor);
	}
	
	void OnShiftStarted(EventBase evt)
	{
		if (spriteBase != null) 
		{
			var fadeInSprite = FadeSprite.Do(spriteBase, EZAnimation.ANIM_MODE.To, fadeInColor, EZAnimation.linear, fadeInTime, fadeInDelay, null, (anim) => { FadeInCompleteDelegate(anim); });
			// The fade-in stalls while the game is paused instead of finishing in the background.
			fadeInSprite.UpdateWhenPaused = false;			
		}
		if (spriteText != null)
		{
			var fadeInText = FadeText.Do (spriteText, EZAnimation.ANIM_MODE.To, fadeInColor, EZAnimation.linear, fadeInTime, fadeInDelay, null, (anim) => { FadeInCompleteDelegate(anim); });
			fadeInText.UpdateWhenPaused = false;				
		}
	}
	
	void FadeInCompleteDelegate(EZAnimation anim)
	{
		// Skips when the component is destroyed or its object is inactive, where a coroutine
		// cannot be started.
		if (this != null && gameObject != null && gameObject.active == true) 
		{
			// Example: fadeOutDelay 4, fadeInTime 1 and fadeInDelay 0 wait 3 s, so fading out
			// starts 4 s after the event. A negative result is clamped to 0.
			float waitTime = Mathf.Clamp(fadeOutDelay - fadeInTime - fadeInDelay, 0, float.PositiveInfinity);
			StartCoroutine(WaitToFadeOut(waitTime));
		}
	}

	IEnumerator WaitToFadeOut( float fadeOutWaitTime )
	{
		yield return new WaitForSeconds(fadeOutWaitTime);
		StartCoroutine(FadeOut(fadeOutTime));
	}
	
	void OnBagCheckStarted(EventBase evt)
	{
		// Fades out at half the normal time; it is ignored if a fade-out has already begun.
		StartCoroutine(FadeOut(fadeOutTime * 0.5f));
	}
	
	IEnumerator FadeOut(float fadeTime)
	{
		if (fadingOut == false)
		{
			fadingOut = true;

			if( spriteBase != null )
			{
				FadeSprite.Do(spriteBase, EZAnimation.ANIM_MODE.To, fadeOutColor, EZAnimation.linear, fadeTime, 0f, null, null);
			}
			
			if( spriteText != null )
			{
				FadeText.Do(spriteText, EZAnimation.ANIM_MODE.To, fadeOutColor, EZAnimation.linear, fadeTime, 0f, null, null);
			}
	
			// Waits for the tween length before hiding, so the elements disappear only after they
			// are fully faded.
			yield return new WaitForSeconds(fadeTime);

			if( spriteBase != null )
			{
				spriteBase.Hide(true);
			}
			
			if( spriteText != null )
			{
				spriteText.Hide(true);
			}
		}
	}
}
