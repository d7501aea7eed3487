/*
 * Plays two staggered ring pulses. Each circle is collapsed in Awake, then in Start it scales from
 * 0 to 1.75 while fading from white to transparent, and the second ring is delayed by one second.
 */
using UnityEngine;

public class BAG_Highlight : MonoBehaviour
{
	public PackedSprite	circle1;
	public PackedSprite	circle2;
	
	void Awake()
	{
		// Collapsing the circles in Awake keeps them hidden before Start's animations begin.
		circle1.transform.localScale = Vector3.zero;
		circle2.transform.localScale = Vector3.zero;
	}
	
	void Start()
	{
		EZAnimation scale = AnimateScale.Do(circle1.gameObject,EZAnimation.ANIM_MODE.To,Vector3.zero,Vector3.one * 1.75f,EZAnimation.circOut,-2f,0f,null,null);
		scale.UpdateWhenPaused = false;
		scale.pingPong = false;
		
		EZAnimation fade = FadeSprite.Do((SpriteRoot)circle1,EZAnimation.ANIM_MODE.To,Color.white,new Color(1,1,1,0),EZAnimation.circInOut,-2f,0f,null,null);
		fade.UpdateWhenPaused = false;
		fade.pingPong = false;
		
		scale = AnimateScale.Do(circle2.gameObject,EZAnimation.ANIM_MODE.To,Vector3.zero,Vector3.one * 1.75f,EZAnimation.circOut,-2f,1f,null,null);
		scale.UpdateWhenPaused = false;
		scale.pingPong = false;
		scale.repeatDelay = false;
		
		fade = FadeSprite.Do((SpriteRoot)circle2,EZAnimation.ANIM_MODE.To,Color.white,new Color(1,1,1,0),EZAnimation.circInOut,-2f,1f,null,null);
		fade.UpdateWhenPaused = false;
		fade.pingPong = false;
		fade.repeatDelay = false;
	}	
}
