/*
 * Shows a reward popup. The player drags a ribbon off a gift box with one finger, and this unwraps
 * the gift to reveal the reward and two buttons. Show fills the labels, picks which icons and
 * glows to show from the reward type, spawns an optional icon and brings the panel in. Input stays
 * off until the panel's bring-in transition ends. Update tracks the finger that grabbed the pull
 * collider and feeds its moves to UpdateRibbon, which starts UnwrapGift once the drag reaches 90%.
 * Go and Continue both call Hide, which dismisses the panel, fires the closed callback and
 * destroys the popup once the dismiss transition ends.
 */
using UnityEngine;
using System.Collections;

public class BAG_RewardPopup : MonoBehaviour {
	
	public delegate void RewardPopupCallback( BAG_RewardPopup pPopup );
	
	public GameObject congratsGO;
	public GameObject rewardGO;
	
	public UIPanel backgroundGlow;
	/// <summary>
	/// Built in Start so that raycasts hit only the HUD layer.
	/// </summary>
	private int hitMask; // mask for raycasting
	public UIPanel pullArrowPanel;
	
	public SpriteRoot rightRibbon;
	public SpriteRoot leftRibbon;
	public SpriteRoot bowCenter;
	public GameObject bowParent;
	public SpriteRoot bow1;
	public SpriteRoot bow2;
	public SpriteRoot horizontalRibbon;
	public SpriteRoot verticalRibbon;
	public GameObject giftbox;
	public Renderer giftboxMesh;
	public SpriteRoot openGlow;
	public Collider pullCollider;
	/// <summary>
	/// Set when a touch begins on the pull collider, and cleared when the tracked finger ends or is
	/// cancelled.
	/// </summary>
	private bool draggingRibbon;
	private int dragFingerId; // the finger that took the ribbon
	/// <summary>
	/// Screen position of the tracked finger at its last move; each move is measured against it and
	/// then replaces it.
	/// </summary>
	private Vector3 prevPos;
	
	/// <summary>
	/// Local offset of the right ribbon at a full pull. Its y times 100 is also the pixel distance
	/// the finger must drag for a full pull, so a y of -2 needs 200 pixels.
	/// </summary>
	public Vector2 pullOffset;
	private Vector3 initialRibbonPos;
	/// <summary>
	/// Drag distance in screen pixels collected since Start; downward moves add to it and upward
	/// moves subtract from it.
	/// </summary>
	private float offsetSoFar;
	
	/// <summary>
	/// Latches true once the unwrap starts, so later moves no longer touch the ribbon and
	/// UnwrapGift starts only once.
	/// </summary>
	private bool didUnwrap;
	
	// TEXT
	public SpriteText headerLabel;
	public SpriteText bannerLabel;
	
	// STUFF
	public PackedSprite starIcon;
	public PackedSprite medalIcon;
	public AutoSprite bagitIcon;
	
	// icon
	public UIPanel glowPanel;
	public PackedSprite glow2;
	public Transform iconSpot;
	private GameObject icon;
	
	// message
	public SpriteText messageLabel;
	
	// buttons
	public UIButton goButton;
	public UIButton continueButton;
	
	// events
	public RewardPopupCallback __opened;
	public RewardPopupCallback __closed;
	/// <summary>
	/// Set by Show and cleared only inside Hide's end-of-transition delegate.
	/// </summary>
	private RewardPopupCallback __go;
	private RewardPopupCallback __continue;
	
	void Start() {
		
		hitMask = 1 << LayerMask.NameToLayer( "HUD" );
		
		// UpdateRibbon lerps the ribbon from this rest position.
		initialRibbonPos = rightRibbon.transform.localPosition;
		offsetSoFar = 0;
		
		didUnwrap = false;
		
		// INPUT DELEGATES
		goButton.SetInputDelegate( GoButtonDelegate );
		continueButton.SetInputDelegate( ContinueButtonDelegate );
		
		// INITIAL STATE
		transform.localScale = Vector3.zero; // need scale 0,0,0 while we look for the popup atlas, and while the layout for this popup calculates (which has to wait a frame)
		
	}
	
	/// <summary>
	/// Input is switched off here and turned back on only by the delegate that runs when the
	/// bring-in transition ends.
	/// </summary>
	public void Show( PopupManager.RewardType pRewardType, string pRewardValue, string pTitle, GameObject pIconPrefab, Vector3 pIconScale, string pMessage, string pButtonGoTitle, string pButtonContinueTitle, RewardPopupCallback pOpenedEvent, RewardPopupCallback pClosedEvent, RewardPopupCallback pGoEvent, RewardPopupCallback pContinueEvent ) {
		
		Managers.Game.inputActive = false;
		__opened = pOpenedEvent;
		__closed = pClosedEvent;
		__go = pGoEvent;
		__continue = pContinueEvent;
		
		headerLabel.Text = pTitle;
		messageLabel.Text = pMessage;
		goButton.Text = pButtonGoTitle;
		continueButton.Text = pButtonContinueTitle;
		
		// The banner shows the reward value except for Prefab and Purchase rewards. The star,
		// medal and bagit icons each stay visible only for their own reward type.
		if ( pRewardType == PopupManager.RewardType.Prefab || pRewardType == PopupManager.RewardType.Purchase ) {
			bannerLabel.Hide(true);
		} else {
			bannerLabel.Text = pRewardValue;
		}
		
		if ( pRewardType != PopupManager.RewardType.Stars ) {
			starIcon.Hide(true);
		}
		
		if ( pRewardType != PopupManager.RewardType.Medals ) {
			medalIcon.Hide(true);
		}
		
		if ( pRewardType != PopupManager.RewardType.Purchase ) {
			bagitIcon.Hide(true);
		}
		
		// Prefab rewards get no glow. Purchase rewards get a scale pulse between 0.8 and 0.7 on
		// glow2 with pingPong set. Every other type hides glow2 and brings in glowPanel.
		if ( pRewardType == PopupManager.RewardType.Prefab ) {
			glowPanel.gameObject.SetActiveRecursively(false);
			glow2.gameObject.SetActiveRecursively(false);
		} else if ( pRewardType == PopupManager.RewardType.Purchase ) {
			
			glowPanel.gameObject.SetActiveRecursively(false);
			
			AnimateScale glow2ScaleUp = AnimateScale.Do(glow2.gameObject,EZAnimation.ANIM_MODE.FromTo,Vector3.one * 0.8f,Vector3.one * 0.7f,EZAnimation.quadraticIn,-1 * Random.Range(0.6f,1f),0,null,null);
			glow2ScaleUp.pingPong = true;
			
		} else {
			
			glow2.gameObject.SetActiveRecursively(false);
			glowPanel.BringIn();
		}
		
		// The icon sits at the origin of iconSpot with the given scale; UnwrapGift later measures
		// its renderers to place the message.
		if ( pIconPrefab != null ) {
			icon = Instantiate( pIconPrefab, iconSpot.position, Quaternion.identity ) as GameObject;
			icon.transform.parent = iconSpot.transform;
			icon.transform.localScale = pIconScale;
			icon.transform.localPosition = Vector3.zero;
		}
		
		GetComponent<UIPanel>().BringIn();
		// Runs when the bring-in transition ends: it re-enables game input and then calls the
		// opened callback.
		GetComponent<UIPanel>().AddTempTransitionDelegate( delegate( UIPanelBase panel, EZTransition transition ) {
			Managers.Game.inputActive = true;
			if ( __opened != null ) __opened( this );
		} );
		
		pullArrowPanel.BringIn();
		
		StartCoroutine( Managers.Gui.ShowPopupOverlay( 0.5f, new Color(0f,0f,0f,0.8f) ) );
		
		Managers.Audio.PlaySound( ResourceManager.commonBundle.RetrieveAsset("BAG_SFX_UI_FrontEnd_PopUp_GiftAcquired_01") as AudioClip );
		
		// The material is shared, so its color belongs to every renderer that uses it. UnwrapGift
		// fades that same material.
		giftboxMesh.sharedMaterial.color = Color.gray;
		
		// Reward content stays hidden until UnwrapGift swaps congratsGO for rewardGO.
		rewardGO.SetActiveRecursively(false);
		
	}
	
	public void Hide() {
		
		Managers.Game.inputActive = false;
		
		StartCoroutine( Managers.Gui.HidePopupOverlay( 0.5f ) );
		
		// At the end of the dismiss transition, every callback is cleared, the closed callback
		// fires at most once, the manager's reference is dropped and the popup object is
		// destroyed.
		GetComponent<UIPanel>().AddTempTransitionDelegate( delegate( UIPanelBase panel, EZTransition transition ) {
			Managers.Game.inputActive = true;
			__go = null;
			__continue = null;
			__opened = null;
			if ( __closed != null ) {
				__closed( this );
				__closed = null;
			}
			
			PopupManager.popupReward = null;
			
			Util.DestroyObjectRecursively(gameObject);
			Destroy(gameObject);
			
		} );
		
		GetComponent<UIPanel>().Dismiss();
		
	}
	
	void Update() {
		
		// Only the finger that took the ribbon moves it, and its lift stops the drag.
		foreach ( Touch touch in Input.touches ) {
			// A new touch on the pull collider takes over the drag from any finger, because
			// dragFingerId is replaced. A new touch that misses the collider changes nothing.
			if ( touch.phase == TouchPhase.Began ) {
				if ( IsTouchingPullArea(touch.position) ) {
					draggingRibbon = true;
					dragFingerId = touch.fingerId;
					prevPos = touch.position;
				}
			} else if ( touch.fingerId != dragFingerId ) {
				continue;
			} else if ( touch.phase == TouchPhase.Moved ) {
				// Moves from the tracked finger are ignored after the unwrap has started, and
				// while no drag is active.
				if ( draggingRibbon && !didUnwrap ) {
					UpdateRibbon( touch.position );
				}
			} else if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ) {
				draggingRibbon = false;
			}
		}
		
	}
	
	// BUTTONS
	public void Go() {
		Hide();
		if ( __go != null ) __go( this );
	}
	
	public void Continue() {
		Hide();
		if ( __continue != null ) __continue( this );
	}
	
	private bool IsTouchingPullArea( Vector3 touchPos ) {
		
		RaycastHit hitInfo = new RaycastHit();
		// The ray runs from the main camera through the touch point for up to 100 units. It counts
		// only when the nearest HUD hit is pullCollider, so another HUD collider in front blocks
		// it.
		if ( Physics.Raycast(Camera.main.ScreenPointToRay(touchPos),out hitInfo,100,hitMask) ) {
			if ( hitInfo.collider == pullCollider ) {
				return true;
			}
		}
		return false;
		
	}
	
	/// <summary>
	/// Example with a pullOffset of (0,-2): a full pull is 200 pixels. After 180 pixels down,
	/// percentComplete is 0.9, so the ribbon has moved 90% of the way, the bow is at scale 0.46,
	/// the box is tilted -7.2 degrees, and the unwrap starts. Both Lerp calls clamp t to 0..1, so
	/// dragging above the start holds everything at rest.
	/// </summary>
	private void UpdateRibbon( Vector3 newPos ) {
		
		Vector3 slide = newPos - prevPos;
		// Unity screen y grows upward, so negating slide.y makes a downward drag count as positive
		// progress.
		offsetSoFar += (slide.y * -1);
		
		float percentComplete = offsetSoFar / Mathf.Abs(pullOffset.y * 100); // 100 is our screenHeight, used for pullCollider raycasting which we assume we are doing in a 100 height space regardless of device resolution
		rightRibbon.transform.localPosition = Vector3.Lerp( initialRibbonPos, initialRibbonPos + (Vector3)pullOffset, percentComplete );
		bowParent.transform.localScale = Vector3.Lerp( Vector3.one, new Vector3(0.4f,0.4f,0.4f), percentComplete );
		
		giftbox.transform.rotation = Quaternion.Lerp( Quaternion.identity, Quaternion.Euler(new Vector3(0,0,-8)), percentComplete );
		
		prevPos = newPos;
		
		// IF SLIDED ~90% done with drag, then autocomplete the slide and unwrap the gift		
		if ( percentComplete >= 0.9f ) {
			didUnwrap = true;
			StartCoroutine( UnwrapGift() );
		}
		
	}
	
	/// <summary>
	/// Pushes the ribbon on by twice pullOffset, shrinks the bow to zero and fades every ribbon
	/// sprite over 0.3 seconds. After a 0.2 second delay the box scales to 4 and turns 40 more
	/// degrees, and the open glow grows to 28 before fading. After a 0.6 second wait it swaps in
	/// the reward content and places the message.
	/// </summary>
	private IEnumerator UnwrapGift() {
		
		// TRANSITION RIBBON OUT
		AnimatePosition newPosition = AnimatePosition.Do(rightRibbon.gameObject,EZAnimation.ANIM_MODE.By,(Vector3)(pullOffset * 2),EZAnimation.circOut,0.5f,0f,null,null);
		AnimateScale bowScale = AnimateScale.Do(bowParent,EZAnimation.ANIM_MODE.To,Vector3.zero,EZAnimation.linear,0.5f,0f,null,null);
		
		Managers.Audio.PlaySound( ResourceManager.commonBundle.RetrieveAsset("BAG_SFX_UI_FrontEnd_PopUp_Ribbon_02") as AudioClip );
		Managers.Audio.PlaySound( ResourceManager.commonBundle.RetrieveAsset("BAG_SFX_UI_FrontEnd_PopUp_Unwrap_01") as AudioClip );
		
		// Transparent white is the target for every fade below.
		Color fadeColor = new Color(1,1,1,0);
		FadeSprite fadeRibbonR = FadeSprite.Do(rightRibbon,EZAnimation.ANIM_MODE.To,fadeColor,EZAnimation.linear,0.3f,0f,null,null);
		FadeSprite fadeRibbonL = FadeSprite.Do(leftRibbon,EZAnimation.ANIM_MODE.To,fadeColor,EZAnimation.linear,0.3f,0f,null,null);
		FadeSprite fadeBow1 = FadeSprite.Do(bowCenter,EZAnimation.ANIM_MODE.To,fadeColor,EZAnimation.linear,0.3f,0f,null,null);
		FadeSprite fadeBow2 = FadeSprite.Do(bow1,EZAnimation.ANIM_MODE.To,fadeColor,EZAnimation.linear,0.3f,0f,null,null);
		FadeSprite fadeBow3 = FadeSprite.Do(bow2,EZAnimation.ANIM_MODE.To,fadeColor,EZAnimation.linear,0.3f,0f,null,null);
		FadeSprite fadeHorizental = FadeSprite.Do(horizontalRibbon,EZAnimation.ANIM_MODE.To,fadeColor,EZAnimation.linear,0.3f,0f,null,null);
		FadeSprite fadeVertical = FadeSprite.Do(verticalRibbon,EZAnimation.ANIM_MODE.To,fadeColor,EZAnimation.linear,0.3f,0f,null,null);
		
		// GIFTBOX OPENS
		AnimateScale giftboxScale = AnimateScale.Do(giftbox.gameObject,EZAnimation.ANIM_MODE.To,Vector3.one * 4,EZAnimation.circOut,0.5f,0.2f,null,null);
		AnimateRotation giftboxRot = AnimateRotation.Do(giftbox.gameObject,EZAnimation.ANIM_MODE.FromTo,giftbox.transform.rotation.eulerAngles,giftbox.transform.rotation.eulerAngles + new Vector3(0,0,40),EZAnimation.linear,0.5f,0.2f,null,null);
		// This fades the shared material, so every renderer using it fades too; the end of this
		// method sets it back to gray.
		FadeMaterial giftboxFade = FadeMaterial.Do(giftboxMesh.sharedMaterial,EZAnimation.ANIM_MODE.To,fadeColor,EZAnimation.linear,0.3f,0.3f,null,null);
		
		AnimateScale openedScale = AnimateScale.Do(openGlow.gameObject,EZAnimation.ANIM_MODE.To,Vector3.one * 28,EZAnimation.linear,0.5f,0.2f,null,null);
		FadeSprite openedFade = FadeSprite.Do(openGlow,EZAnimation.ANIM_MODE.To,fadeColor,EZAnimation.linear,0.2f,0.9f,null,null);
		
		backgroundGlow.BringIn();
		
		yield return new WaitForSeconds(0.6f);
		
		Managers.Audio.PlaySoundDelay( ResourceManager.commonBundle.RetrieveAsset("BAG_SFX_UI_FrontEnd_PopUp_NewContentUnlock_03") as AudioClip, 0.5f );
		
		congratsGO.SetActiveRecursively(false);
		rewardGO.SetActiveRecursively(true);
		
		// POSITION MESSAGE LABEL
		if ( icon != null ) {
			
			Renderer[] renderers = icon.GetComponentsInChildren<Renderer>();
			if ( renderers.Length > 0 ) {
				
				float bottomY = goButton.renderer.bounds.max.y;
				
				// The bounds start from the first renderer, not from a default Bounds, so the
				// world origin is not pulled into the union.
				Bounds b = renderers[0].bounds;
				for ( int i = 1; i < renderers.Length; i++ ) {
					b.Encapsulate(renderers[i].bounds);
				}
				float topY = b.min.y;
				
				float newMessageY = bottomY + ((topY - bottomY) * 0.6f);
				messageLabel.transform.position = new Vector3( messageLabel.transform.position.x, newMessageY, messageLabel.transform.position.z );
				
			}
		}
		
		giftboxMesh.sharedMaterial.color = Color.gray;
		
	}
	
	// DELEGATES
	public void GoButtonDelegate( ref POINTER_INFO ptr ) {
		// Acts only on taps: it plays the press sound, then hides the popup and fires the go
		// callback.
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
			Managers.Gui.PlayForwardButtonPress();
			Go();
		}
	}
	
	public void ContinueButtonDelegate( ref POINTER_INFO ptr ) {
		// Acts only on taps: it plays the press sound, then hides the popup and fires the continue
		// callback.
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
			Managers.Gui.PlayForwardButtonPress();
			Continue();
		}
	}
	
	// STATIC STUFF
	public static void GoToReward( MonoBehaviour oContext, ShiftPack oPack, GameState oTo ) {
		if ( oPack != null ) {
			oContext.StartCoroutine( Managers.Gui.HidePanelOverlay( 0.5f ) );
			Managers.Game.currentShiftPack = oPack;
			Managers.Game.SetState( oTo );
		}
	}
}
