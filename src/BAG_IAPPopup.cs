/*
 * Modal two-button popup with header and message text and no icon. Show blocks input, stores all
 * four callbacks, sets the texts, hides any button with empty text and centres a lone remaining
 * button. It then brings the panel in over a dark overlay. Tapping a button plays a press sound,
 * calls Hide and then runs that button's callback. Hide fades the overlay and dismisses the panel;
 * when the transition ends it clears the callbacks, runs the closed callback, clears
 * PopupManager.popupIAP and destroys the object.
 */
using UnityEngine;

public class BAG_IAPPopup : MonoBehaviour
{
	public delegate void PopUpCallback( BAG_IAPPopup pPopup );
	
	public SpriteText	headerLabel;
	
	public SpriteText	messageLabel;
	
	public UIButton		leftButton;
	public UIButton		rightButton;
		
	public object		data;
	
	public PopUpCallback __opened;	
	public PopUpCallback __closed;	
	
	PopUpCallback __left;
	PopUpCallback __right;

	void Start ()
	{
		leftButton.SetInputDelegate( LeftButtonCallback );
		rightButton.SetInputDelegate( RightButtonCallback );
		
		transform.localScale = Vector3.zero;
	}
	
	public void Show(string headerText, string messageText, string leftButtonText, string rightButtonText, PopUpCallback pOpenedCallback, PopUpCallback pClosedCallback, PopUpCallback pLeftButtonCallback, PopUpCallback pRightButtonCallback )
	{
		Managers.Game.inputActive = false;
		
		__opened = pOpenedCallback;
		__closed = pClosedCallback;
		// Button callbacks are stored even when empty text hides their button.
		__left = pLeftButtonCallback;
		__right = pRightButtonCallback;
		
		headerLabel.Text = headerText;
		
		messageLabel.Text = messageText;
		
		// Text is set before the empty-text checks, so a hidden button also receives the empty
		// string.
		leftButton.Text = leftButtonText;
		rightButton.Text = rightButtonText;
		
		bool leftShown = true;
		bool rightShown = true;
				
		if ( leftButtonText != string.Empty )
		{
			leftButton.gameObject.SetActiveRecursively(true);			
		}
		else
		{
			leftButton.gameObject.SetActiveRecursively(false);		
			leftShown = false;
		}
		
		if ( rightButtonText != string.Empty )
		{
			rightButton.gameObject.SetActiveRecursively(true);			
		}
		else
		{
			rightButton.gameObject.SetActiveRecursively(false);			
			rightShown = false;
		}
		
		if ( leftShown && !rightShown )
		{
			Vector3 pos = leftButton.transform.localPosition;
			pos.x = 0;
			leftButton.transform.localPosition = pos;
		}
		
		if ( rightShown && !leftShown )
		{
			Vector3 pos = rightButton.transform.localPosition;
			pos.x = 0;
			rightButton.transform.localPosition = pos;
		}				

		GetComponent<UIPanel>().BringIn();
		
		// Input is re-enabled only when the bring-in transition ends.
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
		
		// Hide leaves data untouched, so the closed callback can still read it.
		if ( gameObject != null && gameObject.active )
		{
			StartCoroutine( Managers.Gui.HidePopupOverlay( 0.5f ) );
			
			// Clean-up waits for the dismiss transition. The left and right callbacks are cleared
			// there, so LeftButton and RightButton can still call them after Hide returns.
			GetComponent<UIPanel>().AddTempTransitionDelegate( delegate (UIPanelBase panel, EZTransition transition)
			{										
				__left = null;
			
				__opened = null;
				
				__right = null;
				
				if ( __closed != null )
				{
					__closed( this );
				
					__closed = null;
				}
						
				PopupManager.popupIAP = null;
				
				Util.DestroyObjectRecursively( gameObject );
				
				Destroy( gameObject );
				
				Managers.Game.inputActive = true;
			}
			);
			
			
			GetComponent<UIPanel>().Dismiss();
		}
	}
	
	public void LeftButton()
	{
		Hide ();
		
		if ( __left != null )
		{
			__left( this );
		}
	}
	
	public void RightButton()
	{
		Hide ();
		
		if ( __right != null )
		{
			__right( this );
		}
	}
	
	/// <summary>
	/// Only TAP events trigger the left action.
	/// </summary>
	public void LeftButtonCallback( ref POINTER_INFO ptr )
	{
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			Managers.Gui.PlayForwardButtonPress();
			
			LeftButton ();
		}
	}
	
	public void RightButtonCallback( ref POINTER_INFO ptr )
	{
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			Managers.Gui.PlayForwardButtonPress();
			
			RightButton ();
		}
	}
}
