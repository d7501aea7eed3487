/*
 * Offers a flag dropdown for choosing the game language. Start snaps this object to its parent's
 * origin; with one language or none it deactivates itself and the button panel, otherwise it sets
 * the main flag to the current (or first) language and instantiates one flag button per entry in
 * LanguageManager.data. A flag's sprite animation index is the language code: SetFlagType writes
 * it, GetLanguageFromFlag reads it back, and each button's Data holds its sprite so the tap
 * handler can recover the chosen language. BringIn and Dismiss slide the parent in and out, while
 * ShowFlags and HideFlags expand and collapse the list, with flagsExpanded keeping the two in
 * step.
 */
using System;
using UnityEngine;

public class BAG_LanguageSelect : MonoBehaviour 
{
	public GameObject 		flagsPrefab;
	private Vector3			flagsPrefabBase;
	
	public PackedSprite		mainFlagIcon;
	
	public GameObject 		languageSelectButtonPanel;
	
	/// <summary>
	/// Parallel arrays: index i holds the button and sprite made for LanguageManager.data[i].
	/// </summary>
	private UIButton3D[] 	flagButtons;
	private PackedSprite[] 	flagSprites;
	
	/// <summary>
	/// True while the flag list is expanded; it keeps ShowFlags and HideFlags from running twice in
	/// a row.
	/// </summary>
	private bool			flagsExpanded;
	private AnimatePosition	inOutAnim;
	
	public void Start()
	{
		flagsPrefabBase = flagsPrefab.transform.position;
		transform.localPosition = Vector3.zero;
		
		// With one language or none there is nothing to choose, so the selector and its panel are
		// switched off.
		if(LanguageManager.data.Count <= 1)
		{
			languageSelectButtonPanel.SetActiveRecursively(false);
			gameObject.SetActiveRecursively(false);
			// No flags, so the menu's BringIn has none to place.
			flagButtons = new UIButton3D[0];
		}
		else
		{
			flagsExpanded = false;
			
			// set main flag for current language
			if(LanguageManager.language != null)
			{
				// set flag for element information name
				SetFlagType(LanguageManager.language.name,mainFlagIcon);
			}
			else
			{
				// set to first language
				SetFlagType(LanguageManager.data[0].languageName,mainFlagIcon);
			}
			
			CreateFlagButtons();
		}
	}
	
	/// <summary>
	/// Every flag is parented here at local zero, stacked together until ShowFlags spreads them;
	/// storing the sprite in Data lets LanguageOptionButtonDelegate read the language back.
	/// </summary>
	void CreateFlagButtons()
	{
		flagButtons = new UIButton3D[LanguageManager.data.Count];
		flagSprites = new PackedSprite[LanguageManager.data.Count];
		for(int i = 0; i < LanguageManager.data.Count; i++)
		{
			GameObject flag = (GameObject)Instantiate(flagsPrefab);
			
			// rename underlying element - useful when debugging
			flag.name = LanguageManager.data[i].languageName;
			
			flagSprites[i] = flag.GetComponentInChildren<PackedSprite>();
			
			flagButtons[i] = flag.GetComponentInChildren<UIButton3D>();
			
			SetFlagType(LanguageManager.data[i].languageName,flagSprites[i]);
			
			flag.transform.parent = transform;
			flag.transform.localPosition = Vector3.zero;
			
			flagButtons[i].SetInputDelegate(LanguageOptionButtonDelegate);
			flagButtons[i].Data = flagSprites[i];
		}
	}
	
	/// <summary>
	/// Resets the parent to y = 5 and collapses every flag, stops any running slide so two
	/// animations don't fight over the parent, then animates the parent from (-1, 5, 0) to (-1, -1,
	/// 0) with an exponential ease-out.
	/// </summary>
	public void BringIn()
	{
		Vector3 startPosition = new Vector3(-1, 5, 0);
		transform.parent.localPosition = startPosition;
		
		for(int f = 0; f < flagButtons.Length; f++)
		{
			flagButtons[f].transform.localPosition = Vector3.zero;
		}
		
		if(inOutAnim != null)
		{
			inOutAnim.Stop();
			inOutAnim = null;
		}
		
		inOutAnim = AnimatePosition.Do(
			transform.parent.gameObject, 
			EZAnimation.ANIM_MODE.FromTo, 
			startPosition, 
			new Vector3(-1, -1, 0), 
			new EZAnimation.Interpolator(EZAnimation.expOut), 
			0.8f,
			0.8f,
			null,
			null);
	}
	
	/// <summary>
	/// Uses To mode, so it slides from wherever the parent is now back up to (-1, 5, 0), even
	/// partway through BringIn.
	/// </summary>
	public void Dismiss()
	{
		if(inOutAnim != null)
		{
			inOutAnim.Stop();
			inOutAnim = null;
		}
		
		inOutAnim = AnimatePosition.Do(
			transform.parent.gameObject, 
			EZAnimation.ANIM_MODE.To, 
			new Vector3(-1, 5, 0), 
			new EZAnimation.Interpolator(EZAnimation.sinusIn), 
			0.4f,
			0.4f,
			null,
			null);
	}
	
	/// <summary>
	/// Flags are matched by language string, not index, so the main icon's language gets no slot
	/// and the rest close up; each shown flag fades from transparent to opaque over 0.2 s.
	/// </summary>
	public void ShowFlags()
	{
		if(!flagsExpanded)
		{
			Managers.Gui.PlayForwardButtonPress();
			
			Vector3 buttonMover = Vector3.zero;
			for(int f = 0; f < flagSprites.Length; f++)
			{	
				string language = GetLanguageFromFlag(flagSprites[f]);
				
				// The main flag's language stays collapsed; the others stack 2 units apart
				// downward, e.g. the third shown lands at y = -6.
				if(language != GetLanguageFromFlag(mainFlagIcon))
				{
					buttonMover.y -= 2;
		
					AnimatePosition.Do(flagButtons[f].gameObject, EZAnimation.ANIM_MODE.To, 
						buttonMover, new EZAnimation.Interpolator(EZAnimation.quadraticOut), 0.2f, 0f, null, null);
		
					FadeSprite.Do(flagSprites[f], EZAnimation.ANIM_MODE.FromTo, 
						new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), 
						new EZAnimation.Interpolator(EZAnimation.linear), 0.2f, 0f, null, null);
				}
			}
			flagsExpanded = true;
		}
	}
	
	/// <summary>
	/// Every flag, including the one matching the main icon, returns to local zero and fades out,
	/// so all end stacked and transparent.
	/// </summary>
	public void HideFlags()
	{
		if(flagsExpanded)
		{
			Managers.Gui.PlayBackwardButtonPress();
			
			for(int f = 0; f < flagSprites.Length; f++)
			{
				// move sprites "up"
				AnimatePosition.Do(flagButtons[f].gameObject, EZAnimation.ANIM_MODE.To, 
					Vector3.zero, new EZAnimation.Interpolator(EZAnimation.quadraticOut), 0.2f, 0f, null, null);
		
				FadeSprite.Do(flagSprites[f], EZAnimation.ANIM_MODE.FromTo, 
					new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), 
					new EZAnimation.Interpolator(EZAnimation.linear), 0.2f, 0f, null, null);
			}
			
			flagsExpanded = false;
		}
	}
	
	/// <summary>
	/// Must match GetLanguageFromFlag's table; a name not listed leaves the sprite's state
	/// unchanged.
	/// </summary>
	void SetFlagType(string language, PackedSprite flag)
	{
		switch(language)
		{
			case "English":
				flag.SetState(0);
				break;
			
			case "French":
				flag.SetState(1);
				break;
			
			case "Italian":
				flag.SetState(2);
				break;
			
			case "German":
				flag.SetState(3);
				break;
			
			case "Spanish":
				flag.SetState(4);
				break;
			
			case "Japanese":
				flag.SetState(5);
				break;
			
			case "Korean":
				flag.SetState(6);
				break;
			
			case "Chinese":
				flag.SetState(7);
				break;
		}
	}
	
	/// <summary>
	/// Inverse of SetFlagType; an index outside 0–7 gives an empty string, which SetFlagType
	/// ignores.
	/// </summary>
	string GetLanguageFromFlag(PackedSprite flag)
	{
		string language = string.Empty;
		
		switch(flag.CurAnimIndex)
		{
			case 0:
				language = "English";
				break;
			
			case 1:
				language = "French";
				break;
			
			case 2:
				language = "Italian";
				break;
			
			case 3:
				language = "German";
				break;
			
			case 4:
				language = "Spanish";
				break;
			
			case 5:
				language = "Japanese";
				break;
			
			case 6:
				language = "Korean";
				break;
			
			case 7:
				language = "Chinese";
				break;
		}
		
		return language;
	}
	
	/// <summary>
	/// Toggles the flag list on each tap.
	/// </summary>
	public void LanguageSelectButtonDelegate(ref POINTER_INFO ptr)
	{	
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(!flagsExpanded)
			{
				ShowFlags();
			}
			else
			{
				HideFlags();
			}
		}
	}
	
	public void LanguageOptionButtonDelegate(ref POINTER_INFO ptr)
	{
		// Data is the sprite stored by CreateFlagButtons, so the cast holds for every flag button
		// made here.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// get sprite from button
			PackedSprite sprite = (PackedSprite)ptr.targetObj.Data;
			
			// get the language string from the flag
			string newLanguage = GetLanguageFromFlag(sprite);
			
			// set small flag
			SetFlagType(newLanguage, mainFlagIcon);
			
			// set language
			LanguageManager.Set(newLanguage);
			
			// return to original view
			HideFlags();
		}
	}
}
