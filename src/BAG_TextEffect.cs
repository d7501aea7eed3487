/*
 * Plays one timed show-and-remove animation on the SpriteText beside it. PlaySelectedEffect stores
 * the text, start position, offset, delay, target scale, hold time, spin direction and anchor in
 * fields, then dispatches on effectToPlay to one of the Do methods. Each Do method puts the object
 * at startPosition with zero scale and queues EZAnimation tweens. Their start delays are computed
 * from the stored fields, so every phase is scheduled up front rather than chained. Every effect
 * ends with a completion callback that destroys the whole GameObject, so the object does not
 * outlive its effect.
 */
using UnityEngine;

//////////////////////////////////////////////////////////////
/// 
/// All text effects utilizing the cSpriteText format.
/// 
///////////////////////////////////////////////////////////////

public enum TextEffect
{
	PopIn = 0,
	PopInPunch,
	PopInTranslate,
	PopInTranslateFade,
	RotateScaleIn
}

/// <summary>
/// Makes Unity add a SpriteText alongside, so the GetComponent call in Awake has one to find.
/// </summary>
[RequireComponent(typeof(SpriteText))]
public class BAG_TextEffect : MonoBehaviour
{
	/// <summary>
	/// Read only when PlaySelectedEffect runs; changing it afterwards does not affect an effect
	/// already playing.
	/// </summary>
	public TextEffect effectToPlay;

	string text;
	Vector3 startPosition;
	Vector3 moveBy;
	float delay;
	float scale;
	float duration;
	bool clockwise;
	SpriteText.Anchor_Pos anchor;

	SpriteText spriteText;

	/// <summary>
	/// Tween handles kept only by DoPopinTranslateFade, so a repeat call can stop the previous
	/// run's tweens before starting new ones.
	/// </summary>
	AnimateScale ptfScaleIn;
	AnimatePosition ptfTranslate;
	FadeText ptfFadeOut;

	void Awake()
	{
		spriteText = GetComponent<SpriteText>();
	}

	public void PlaySelectedEffect( string text, Vector3 startPos, Vector3 moveBy, float delay, float endScale, float duration, bool clockwise, SpriteText.Anchor_Pos anchor  )
	{
		SetText(text);

		this.startPosition = startPos;
		this.moveBy = moveBy;
		this.delay = delay;
		this.scale = endScale;
		this.duration = duration;
		this.clockwise = clockwise;
		this.anchor = anchor;
		// The anchor is applied here for every effect; DoRotateScaleIn sets it again itself.
		spriteText.SetAnchor(anchor);

		// A value matching no case plays nothing, and the object is then never destroyed by this
		// component.
		switch (effectToPlay)
		{
			case TextEffect.PopIn:
				this.DoPopin();
				break;

			case TextEffect.PopInPunch:
				this.DoPopinPunch();
				break;

			case TextEffect.PopInTranslate:
				this.DoPopinTranslate();
				break;

			case TextEffect.PopInTranslateFade:
				this.DoPopinTranslateFade();
				break;

			case TextEffect.RotateScaleIn:
				this.DoRotateScaleIn();
				break;
		}
	}

	public void SetText(string text)
	{
		this.text = text;
		spriteText.Text = text;
	}

	public void SetTextColor( Color color )
	{
		spriteText.SetColor(color);
	}

	public void DoPopin()
	{
		spriteText.Text = text;
		transform.position = startPosition;
		// Zero scale keeps the text invisible until the first scale tween begins after delay.
		transform.localScale = Vector3.zero;

		// Current colour with alpha forced to 0, used as the fully transparent end of the fades.
		Color showingColor = spriteText.Color;
		showingColor.a = 0f;

		AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one * scale, EZAnimation.quarticOut, 0.4f, delay, null, null );

		// Example: delay 1 and duration 2 give a grow from 1.0 s to 1.4 s, a hold, and a shrink
		// starting at 3.4 s.
		AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one * scale, Vector3.zero, EZAnimation.quarticOut, 0.4f, delay + 0.4f + duration, null, null );

		// The 0.2 s fade runs alongside the 0.4 s shrink, and its completion destroys the object
		// halfway through that shrink.
		FadeText.Do( spriteText, EZAnimation.ANIM_MODE.FromTo, spriteText.Color, showingColor, EZAnimation.linear, 0.2f, delay + 0.4f + duration, null, ( EZAnimation anim ) =>
		{
			Destroy(gameObject);
		});
	}

	public void DoPopinPunch()
	{
		spriteText.Text = text;
		transform.position = startPosition;
		transform.localScale = Vector3.zero;

		Color showingColor = spriteText.Color;
		showingColor.a = 0f;

		AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one * scale, EZAnimation.linear, 0.2f, delay, null, null );
		// Fades in from transparent over the same 0.2 s as the linear grow.
		FadeText.Do( spriteText, EZAnimation.ANIM_MODE.FromTo, showingColor, spriteText.Color, EZAnimation.linear, 0.2f, delay, null, null );

		// Starts exactly when the 0.2 s grow ends.
		PunchScale.Do( gameObject, Vector3.one * 0.5f, 1f, delay + 0.2f, null, null );

		AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one * scale, Vector3.zero, EZAnimation.quarticOut, 0.4f, delay + 0.4f + duration, null, null );

		FadeText.Do( spriteText, EZAnimation.ANIM_MODE.FromTo, spriteText.Color, showingColor, EZAnimation.linear, 0.2f, delay + 0.4f + duration, null, ( EZAnimation anim ) =>
		{
			Destroy(gameObject);
		});
	}

	public void DoPopinTranslate()
	{
		spriteText.Text = text;
		transform.position = startPosition;
		transform.localScale = Vector3.zero;

		Color showingColor = spriteText.Color;
		showingColor.a = 0f;

		AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one * scale, EZAnimation.quarticOut, 0.4f, delay, null, null );
		// By mode offsets the current position by moveBy over duration seconds, starting together
		// with the grow.
		AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.By, moveBy, EZAnimation.linear, duration, delay, null, null);

		// Unlike PopIn, there is no 0.4 s offset: the shrink starts at delay + duration, when the
		// move finishes.
		AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one * scale, Vector3.zero, EZAnimation.quarticOut, 0.4f, delay + duration, null, null);

		FadeText.Do( spriteText, EZAnimation.ANIM_MODE.FromTo, spriteText.Color, showingColor, EZAnimation.linear, 0.2f, delay + duration, null, ( EZAnimation anim ) =>
		{
			// Guards against the component or object having already been destroyed before the fade
			// completes.
			if( this != null &&  gameObject != null )
				Destroy(gameObject);
		});
	}
	
	public void DoPopinTranslateFade()
	{
		// Stops the tweens from an earlier call so old and new animations do not both drive scale,
		// position and colour.
		if( ptfScaleIn != null )
			ptfScaleIn.Stop();

		if( ptfTranslate != null )
			ptfTranslate.Stop();

		if( ptfFadeOut != null )
			ptfFadeOut.Stop();

		spriteText.Text = text;
		transform.position = startPosition;
		transform.localScale = Vector3.zero;

		Color showingColor = spriteText.Color;
		showingColor.a = 0f;

		ptfScaleIn = AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one * scale, EZAnimation.quarticOut, 0.4f, delay, null, null );
		ptfTranslate = AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.By, moveBy, EZAnimation.linear, duration, delay, null, null);
		// The fade starts 0.5 s after delay and lasts duration − 0.5 s, so it ends with the move.
		// For example, delay 0 and duration 2 fade from 0.5 s to 2.0 s.
		ptfFadeOut = FadeText.Do( spriteText, EZAnimation.ANIM_MODE.FromTo, spriteText.Color, showingColor, EZAnimation.linear, duration - .5f, delay + .5f, null, ( EZAnimation anim ) =>
		{
			Destroy(gameObject);
		});
	}

	public void DoRotateScaleIn()
	{
		spriteText.Text = text;
		spriteText.Anchor = anchor;
		transform.position = startPosition;
		transform.localScale = Vector3.zero;

		Color showingColor = spriteText.Color;
		showingColor.a = 0f;

		// Sign of the spin angle: +1 when clockwise, otherwise −1, giving a start angle of +90 or
		// −90 degrees on Z.
		float rotDir = -1f;

		if( clockwise == true )
			rotDir = 1f;

		AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one * scale, EZAnimation.quarticOut, 0.4f, delay, null, null );
		FadeText.Do( spriteText, EZAnimation.ANIM_MODE.FromTo, showingColor, spriteText.Color, EZAnimation.linear, 0.2f, delay, null, null );
		// Eases back from the tilted angle to zero over 0.6 s. This is the longest intro tween,
		// which is why the exit phase is offset by 0.6.
		AnimateRotation.Do( gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3( 0f, 0f, 90f * rotDir ), Vector3.zero, EZAnimation.backOut, 0.6f, delay, null, null );

		AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one * scale, Vector3.zero, EZAnimation.quarticOut, 0.4f, delay + 0.6f + duration, null, null );

		FadeText.Do( spriteText, EZAnimation.ANIM_MODE.FromTo, spriteText.Color, showingColor, EZAnimation.linear, 0.2f, delay + 0.6f + duration, null, null );
		// Turns back out to the tilted angle. This tween's completion, at delay + 1.2 + duration,
		// is what destroys the object.
		AnimateRotation.Do( gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, new Vector3( 0f, 0f, 90f * rotDir ), EZAnimation.backOut, 0.6f, delay + 0.6f + duration, null, ( EZAnimation anim ) =>
		{
			Destroy(gameObject);
		});
	}
}
