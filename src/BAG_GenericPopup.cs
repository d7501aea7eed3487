/*
 * Shows a modal popup with a header, an optional icon, a message and up to two buttons, and
 * removes itself when either button is tapped. Show blocks game input, fills the labels and places
 * the message midway between the top of the go button and the bottom of the header or icon. It
 * then brings the panel in over a dark overlay, and input returns once that transition ends.
 * Tapping a button plays a press sound, calls Hide and then runs that button's callback. Hide
 * dismisses the panel; when the dismiss transition ends it clears the callbacks, runs the closed
 * callback, clears PopupManager.popupGeneric and destroys the object.
 */
using UnityEngine;

public class BAG_GenericPopup : MonoBehaviour
{
	public delegate void PopUpCallback( BAG_GenericPopup pPopup );
	
	public SpriteText	headerLabel;
	public Transform	iconTransform;
	public SpriteText	messageLabel;
	public UIButton		goButton;
	public UIButton		continueButton;
		
	/// <summary>
	/// Payload owned by the caller. Hide sets it to null at its start, so the closed callback
	/// already sees it cleared.
	/// </summary>
	public object		data;
	
	public PopUpCallback __opened;	
	public PopUpCallback __closed;	
	
	PopUpCallback __go;
	PopUpCallback __continue;

	void Start ()
	{
		goButton.SetInputDelegate( GoButtonDelegate );
		continueButton.SetInputDelegate( ContinueButtonDelegate );
		
		// Kept at zero scale until Show brings the panel in.
		transform.localScale = Vector3.zero;
	}
		
	public void Show(string headerText, GameObject icon, Vector3 iconScale, string messageText, string goButtonText, string continueButtonText, PopUpCallback pOpenedCallback, PopUpCallback pClosedCallback, PopUpCallback pGoButtonCallback, PopUpCallback pContinueButtonEvent)
	{
		Managers.Game.inputActive = false;
		
		__opened = pOpenedCallback;
		__closed = pClosedCallback;

		headerLabel.Text = headerText;
		
		messageLabel.Text = messageText;
		
		float goMax = goButton.renderer.bounds.max.y;
		// By default the region above the message ends at the header's bottom edge. A non-null
		// icon with at least one renderer replaces this with the bottom of its combined bounds.
		float iconMin = headerLabel.renderer.bounds.min.y;
		
		if ( icon != null )
		{
			icon.transform.position = iconTransform.position;
			icon.transform.parent = transform;
			icon.transform.localScale = iconScale;
			
			Renderer[] iconRenderers = icon.GetComponentsInChildren<Renderer>();

			if ( iconRenderers.Length > 0 )
			{
				Bounds iconBounds = iconRenderers[0].bounds;
			
				for ( int i = 1; i < iconRenderers.Length; i++ )
				{
					iconBounds.Encapsulate(iconRenderers[i].bounds);
				}
				
				iconMin = iconBounds.min.y;
			}
		}
		
		// Midpoint between the go button's top and the header or icon bottom. For example, goMax
		// -2 and iconMin 4 give -2 + 6 * 0.5 = 1.
		float centerY = goMax + (iconMin - goMax) * 0.5f;
		
		messageLabel.transform.position = new Vector3(messageLabel.transform.position.x, centerY, messageLabel.transform.position.z); 
		
		bool goShown = true;
		bool continueShown = true;
		
		// An empty string hides the button, and this call then stores no go callback.
		if ( goButtonText != string.Empty )
		{
			goButton.gameObject.SetActiveRecursively(true);			
			goButton.Text = goButtonText;
			
			__go = pGoButtonCallback;			
		}
		else
		{
			goButton.gameObject.SetActiveRecursively(false);			
			goShown = false;
		}
		
		if ( continueButtonText != string.Empty )
		{
			continueButton.gameObject.SetActiveRecursively(true);			
			continueButton.Text = continueButtonText;

			__continue = pContinueButtonEvent;
		}
		else
		{
			continueButton.gameObject.SetActiveRecursively(false);			
			continueShown = false;
		}
		
		// When only one button is visible, it is moved to local x 0 so it sits centred on the
		// panel.
		if ( goShown && !continueShown )
		{
			Vector3 pos = goButton.transform.localPosition;
			pos.x = 0;
			goButton.transform.localPosition = pos;
		}
		
		if ( continueShown && !goShown )
		{
			Vector3 pos = continueButton.transform.localPosition;
			pos.x = 0;
			continueButton.transform.localPosition = pos;
		}

		GetComponent<UIPanel>().BringIn();
		
		// Runs after the bring-in transition: it re-enables input and raises the opened callback.
		GetComponent<UIPanel>().AddTempTransitionDelegate( delegate (UIPanelBase panel, EZTransition transition)
		{
			Managers.Game.inputActive = true;
			
			if ( __opened != null )
			{
				__opened( this );
			}			
		}
		);
		
		StartCoroutine( Managers.Gui.ShowPopupOverlay( 0.5f, new Color( 0, 0, 0, 0.80f ) ) );
		
		Managers.Audio.PlaySound((AudioClip)ResourceManager.commonBundle.RetrieveAsset("BAG_SFX_UI_FrontEnd_PopUp_GiftAcquired_01"));
	}
	
	public void Hide()
	{
		Managers.Game.inputActive = false;
		
		data = null;
		
		// Only an active popup is dismissed; in that case input is re-enabled at the end of the
		// transition.
		if ( gameObject != null && gameObject.active )
		{
			// Clean-up waits for the end of the dismiss transition. Because of this, the callbacks
			// are still set when Go or Continue invokes them right after Hide returns.
			GetComponent<UIPanel>().AddTempTransitionDelegate( delegate (UIPanelBase panel, EZTransition transition)
			{										
				__go = null;
			
				__continue = null;
				
				__opened = null;
				
				if ( __closed != null )
				{
					__closed( this );
				
					__closed = null;
				}
						
				PopupManager.popupGeneric = null;
				
				Util.DestroyObjectRecursively( gameObject );
				
				Destroy( gameObject );
				
				Managers.Game.inputActive = true;
			}
			);
			
			
			GetComponent<UIPanel>().Dismiss();
			
			StartCoroutine( Managers.Gui.HidePopupOverlay( 0.5f ) );
		}
	}
	
		
	public void Go()
	{
		// The popup starts hiding before the callback runs, so anything the callback opens appears
		// while this popup is being dismissed.
		Hide ();
		
		if ( __go != null )
		{
			__go( this );
		}
	}
	
	public void Continue()
	{
		Hide ();
		
		if ( __continue != null )
		{
			__continue( this );
		}
	}
	
	/// <summary>
	/// Only TAP events act; other pointer events on the go button are ignored.
	/// </summary>
	public void GoButtonDelegate( ref POINTER_INFO ptr )
	{
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			Managers.Gui.PlayForwardButtonPress();
			
			Go ();
		}
	}
	
	public void ContinueButtonDelegate( ref POINTER_INFO ptr )
	{
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			Managers.Gui.PlayForwardButtonPress();

			Continue ();
		}
	}	
}
