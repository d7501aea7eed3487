/*
 * Plays the looping padlock animation on a purchase-lock badge and opens the in-app purchase
 * upsell when its button is tapped. With scaleIn set, the padlock and glow first pop in from zero.
 * Either way, the glow and each sparkle then pulse back and forth, and the keyhole beams fade
 * between low alpha values.
 */
using UnityEngine;

public class PurchaseLock : MonoBehaviour
{

	public SpriteRoot padlock;
	public SpriteRoot glow;
	public GameObject sparkles;
	public GameObject keyholeBeams;
	public UIButton3D iapButton;
	public bool scaleIn = true;


	void Start()
	{
		if(iapButton != null)
		{
			iapButton.SetInputDelegate(IAPButtonDelegate);
		}
		
		PlayAnimation();
		
	}
	
	private void PlayAnimation()
	{
		if(scaleIn)
		{
			padlock.transform.localScale = Vector3.zero;
			glow.transform.localScale = Vector3.zero;
		}
		
		// Sparkles start fully transparent; their ping-pong fades then move them between 0.2 and 1
		// alpha.
		foreach(Transform s in sparkles.transform)
		{
			s.GetComponent<SpriteRoot>().SetColor(new Color(1f,1f,1f,0f));
		}
		
		// A random starting angle for the glow, drawn from 0 to 360 degrees.
		glow.transform.Rotate(0f,0f,Random.Range(0f,360f));
		
		if(scaleIn)
		{
			//scale pop
			AnimateScale.Do(padlock.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one * 1f, EZAnimation.quarticIn, 0.6f, 0.5f, null , null );
			
			//fade pop
			FadeSpriteAlpha.Do(padlock, EZAnimation.ANIM_MODE.FromTo, new Color(1f,1f,1f,0f), new Color(1f,1f,1f,1),EZAnimation.linear, 0.5f, 0f, null, null);
			
			//glow
			AnimateScale.Do(glow.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one, EZAnimation.quarticOut, 0.5f, 0.9f, null , null );
		}
		
		//pulse glow
		AnimateScale a = AnimateScale.Do(glow.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one, Vector3.one*0.9f, EZAnimation.quadraticIn, -1*Random.Range(0.6f,1f), 1.9f, null , null );
		a.pingPong = true;
		
		//sparkle random
		foreach(Transform s in sparkles.transform)
		{
			// Times are drawn separately for each sparkle, so the sparkles pulse out of step with
			// each other.
			float duration = Random.Range(0.6f,1.1f);
			float delay = -1*Random.Range(0.6f,1.4f);
			AnimateScale anim = AnimateScale.Do(s.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one*0.4f, Vector3.one, EZAnimation.linear, delay, duration, null , null );
			anim.pingPong = true;
			
			FadeSpriteAlpha fade = FadeSpriteAlpha.Do(s.GetComponent<SpriteRoot>(), EZAnimation.ANIM_MODE.FromTo, new Color(1f,1f,1f,0.2f), new Color(1f,1f,1f,1), EZAnimation.linear, delay, duration, null, null);
			fade.pingPong = true;
		}
		
		//keyhole beams
		if(keyholeBeams != null)
		{
			// One pair of times is drawn for all the beams, so they fade in step, between 0.2 and
			// 0.4 alpha.
			float duration = Random.Range(0.3f,0.8f);
			float delay = -1*Random.Range(0.6f,1.4f);
			
			foreach(Transform s in keyholeBeams.transform)
			{				
				FadeSpriteAlpha fade = FadeSpriteAlpha.Do(s.GetComponent<SpriteRoot>(), EZAnimation.ANIM_MODE.FromTo, new Color(1f,1f,1f,0.2f), new Color(1f,1f,1f,0.4f), EZAnimation.linear, delay, duration, null, null);
				fade.pingPong = true;
			}
		}
		
	}

	
	private void IAPButtonDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PopupManager.Popup_IAP_Upsell();
		}
	}
}
