/*
 * Drives one entry in the pack selection list: it shows the pack's localised title and art, adds a
 * badge that reflects the pack's state, and scales itself as the list selects it. Start sets up
 * the title text, which also registers the icon with the LanguageManager so Refresh can run again
 * later, then loads the art; OnDestroy removes that registration. RefreshFromPackState hides the
 * badges, picks one from the pack's unlock state and the build variant, and re-runs Refresh so
 * that labels inside a newly made badge get their text. Each badge is instantiated the first time
 * it is needed and only reactivated after that.
 */
using UnityEngine;

public class PackSelectIcon : MonoBehaviour, ILanguageRuntimeAsset
{
	/// <summary>
	/// Used as the localisation key for the title and its shadow.
	/// </summary>
	public string name;
	public Sprite icon;				//The image.
	public string packArtResourceName;
	public bool forceScaleOfOne;

	[HideInInspector]
	public UIButton3D tapButton;					//The select button.

	[HideInInspector]
	public UIListItemContainer listContainer;
	
	[HideInInspector]
	public BAG_PackSelect packSelect;

	public bool swipeAnimations = true;
	public Vector3 selectedSize = new Vector3(1.2f, 1.2f, 1.2f);
	public Vector3 unselectedSize = Vector3.one;
	
	//text
	private SpriteText textTitle, textTitleShadow, textComplete, textCompleteShadow;

	//type art
	private PackedSprite typeArt;
	
	//pack that this PackSelect icon represents
	private ShiftPack pack;
	
	//Badges
	private GameObject padlockBadge, iapBadge, percentageBadge, highScoreBadge;
	private SpriteText liteUpsellBadge;



	// Use this for initialization
	void Start ()
	{
		Text_Init();

		//Type Graphics Asset Init
		Transform typeTransform = transform.FindChild("type");
		if(typeTransform != null)
			typeArt = transform.FindChild("type").GetComponent<PackedSprite>();

		Art_Refresh();

	}
	
	public void OnDestroy()
	{
		LanguageManager.Assets_Runtime_Remove(this);
	}

	private void Text_Init()
	{
		//text Setup
		Transform TextTitleTransform = transform.FindChild("control_text");
		Transform TextTitleShadowTransform = transform.FindChild("control_text_shadow");

		// Both title labels must exist; otherwise the icon is never registered for language
		// updates and the title is not set.
		if(TextTitleTransform != null && TextTitleShadowTransform != null)
		{
			textTitle = transform.FindChild("control_text").gameObject.GetComponent<SpriteText>();
			textTitleShadow = transform.FindChild("control_text_shadow").gameObject.GetComponent<SpriteText>();

			LanguageManager.Assets_Runtime_Add(this); // register later so we don't override the pack generated text
			Refresh();
		}
	}
	
	public void Refresh()
	{
		// grab Complete labels
		Transform CompleteLabelTransform = transform.FindChild("button/BAG_UI_Panel_PackSelect_Percentage(Clone)/CompleteLabel");
		if(CompleteLabelTransform != null)
		{
			textComplete = CompleteLabelTransform.gameObject.GetComponent<SpriteText>();
		}
		
		Transform CompleteLabel_ShadowTransform = transform.FindChild("button/BAG_UI_Panel_PackSelect_Percentage(Clone)/CompleteLabel_Shadow");
		if(CompleteLabel_ShadowTransform != null)
		{
			textCompleteShadow = CompleteLabel_ShadowTransform.gameObject.GetComponent<SpriteText>();
		}

		if(textComplete != null)
		{
			LanguageManager.String_SetSpriteText("PackSelect.Complete", ref textComplete);
			LanguageManager.String_SetSpriteText("PackSelect.Complete", ref textCompleteShadow);
		}

		// grab Title labels
		LanguageManager.String_SetSpriteText(name, ref textTitle);
		LanguageManager.String_SetSpriteText(name, ref textTitleShadow);

	}

	private void Art_Refresh()
	{
		// The texture is looked up in the frontend bundle and applied only when it is found, so a
		// missing asset leaves the current icon.
		if (packArtResourceName != string.Empty)
		{		
			Texture2D asset = (Texture2D) ResourceManager.frontendBundle.RetrieveAsset(packArtResourceName);
			if(asset != null)
				icon.SetTexture(asset);
		}
	}

	public void SetPack(ShiftPack pPack)
	{
		pack = pPack;
	}

	public ShiftPack GetPack()
	{
		return pack;
	}

	public void RefreshFromPackState()
	{
		// The padlock, IAP and percentage badges are hidden first, then one badge is chosen.
		// Refresh runs at the end so the complete labels of a percentage badge made here are found
		// and localised. With no pack set, only the hiding and the refresh happen.
		if(padlockBadge != null)
		{
			padlockBadge.SetActiveRecursively(false);
		}
		
		if(iapBadge != null)
		{
			iapBadge.SetActiveRecursively(false);
		}

		if(percentageBadge != null)
		{
			percentageBadge.SetActiveRecursively(false);
			
		}
		
		if(pack != null)
		{
			if(pack.IsUnlocked())
			{
				// A pack with several shifts shows a completion percentage; a single-shift pack
				// shows the first shift's high score instead.
				if(pack.shifts.Count > 1)
				{
					//Percentage
					ShowPercentageBadge();
				}
				else
				{
					//Highscore
					ShowHighScoreBadge();
				}
			}
			else
			{
				//Pack is Locked
				//do bits and small print
				if(BuildSettings.BuildVariant == HVBuildVariant.GameUnlock)
				{
					// In the game-unlock build, an IAP-only pack shows the purchase badge until
					// the game is unlocked; after that it falls back to the padlock.
					if(!MoneyManager.GameUnlock_IsUnlocked() && pack.iapOnly)
					{
						ShowIAPBadge();
					}
					else
					{
						ShowPadlockBadge();
					}
				}
				else if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
				{
					if(pack.lite)
					{
						// player can earn this pack
						ShowPadlockBadge();
					}
					else
					{
						// player CAN'T earn this pack
						ShowLiteBadge();
					}
				}
				else //BuildVariant =  PackUnlock or Mobster
				{
					ShowPadlockBadge();
				}

			}
		}

		// update text in case it's changed
		Refresh();

	}
	
	//Tweaning Selection Scaling
	public void AnimateIn()
	{
		// Starts at zero and springs to the selected or unselected size, depending on the
		// container's current selection.
		transform.localScale = Vector3.zero;
		Vector3 newScale = unselectedSize;
		
		if(listContainer.selected)
		{
			newScale = selectedSize;
		}
		AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, newScale, EZAnimation.spring, 0.4f, 0.5f, null , null );	
	}
	
	
	public void AnimateOut()
	{
		AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.backIn, 0.4f, 0.0f, null , null );	
		
	}
		
	public void SnappedTo()
	{
		// Mode To starts from the current scale, so the icon grows from whatever size it has now
		// to selectedSize.
		AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, selectedSize, EZAnimation.spring, 0.3f, 0.0f, null , null );		
	}
	
	public void SnappedAway()
	{
		AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, unselectedSize, EZAnimation.spring, 0.3f, 0.0f, null , null );		
	}

	private void ShowPercentageBadge()
	{
		if(percentageBadge == null)
		{
			// Made once from the list's prefab and parented to the tap button, so it moves and
			// scales with the button.
			percentageBadge = Instantiate(packSelect.percentagePrefab) as GameObject;
			percentageBadge.transform.parent = tapButton.transform;
			percentageBadge.transform.localPosition = new Vector3(-2.5f, -3f, -0.1f);
		}
		
		percentageBadge.SetActiveRecursively(true);
		
		//set percentage text		
		for(int i=0; i<percentageBadge.transform.childCount; i++)
		{
			Transform child = percentageBadge.transform.GetChild(i);
			
			// Every child whose name contains Percent gets the text, so a completion of 40 shows
			// 40%.
			if(child.name.Contains("Percent"))
			{
				child.GetComponent<SpriteText>().Text = pack.GetCompletionPercent() + "%" ;
			}
		}
		
	}
	
	private void ShowHighScoreBadge()
	{
		if(highScoreBadge == null)
		{
			highScoreBadge = Instantiate(packSelect.highScorePrefab) as GameObject;
			highScoreBadge.transform.parent = tapButton.transform;
			highScoreBadge.transform.localPosition = new Vector3(-2.8f, -3.5f, -0.1f);
		}
		
		highScoreBadge.SetActiveRecursively(true);
		
		//set high score text		
		for(int i=0; i<highScoreBadge.transform.childCount; i++)
		{
			Transform child = highScoreBadge.transform.GetChild(i);
			
			if(child.name.Contains("Score"))
			{
				// A pack with no shifts leaves the score text unchanged.
				if(pack.shifts != null && pack.shifts.Count >0)
					child.GetComponent<SpriteText>().Text = pack.shifts[0].highScore.ToString();
			}
		}
		
	}
	
	private void ShowIAPBadge()
	{
		if(iapBadge == null)
		{
			iapBadge = Instantiate(packSelect.iapPadlockPrefab) as GameObject;
			iapBadge.transform.parent = tapButton.transform;
			iapBadge.transform.localPosition = new Vector3(-2.2f, -2.5f, -0.8f);
			iapBadge.transform.localScale = Vector3.one;
		}
		
		// Start has not yet run on a badge made in this same call, so clearing scaleIn here skips
		// the padlock's pop-in. On a reused badge it has no effect on the animation that already
		// played.
		PurchaseLock pl = iapBadge.GetComponentInChildren<PurchaseLock>();
		if(pl != null)
		{
			pl.scaleIn = false;
		}

		
		iapBadge.SetActiveRecursively(true);
		
		
	}

	
	/// <summary>
	/// The text object is made on the first call; later calls keep it.
	/// </summary>
	private void ShowLiteBadge()
	{
		// make the pack title 'faded'
		textTitle.SetColor(new Color(0.92f, 0.90f, 0.84f, 1f)); // increase the brightness of the two colours to counteract the alpha
		textTitleShadow.SetColor(new Color(0.52f, 0.50f, 0.44f, 1f));

		if(liteUpsellBadge != null)
			return;

		// Built in code rather than from a prefab: it is placed on the HUD layer with the default
		// font, localised through the locked-overlay key, and tilted 5 degrees about z beside the
		// icon.
		GameObject liteUpsell = new GameObject("Lite_Text");
		liteUpsellBadge = liteUpsell.AddComponent<SpriteText>();
		liteUpsellBadge.gameObject.layer = LayerMask.NameToLayer("HUD");
		liteUpsellBadge.renderer.material = Managers.EZGUI.defaultFontMaterial;
		liteUpsellBadge.CharacterSpacing = 1.0f;
		liteUpsellBadge.SetColor(new Color(0.91f, 0.49f, 0.22f, 0.9f));
		LanguageLocaliseSpriteText localiseSpriteText = liteUpsell.AddComponent<LanguageLocaliseSpriteText>();
		localiseSpriteText.overrideKey = "LiteGameUnlock.Messaging.LockedOverlay";
		liteUpsellBadge.SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
		liteUpsellBadge.SetAlignment(SpriteText.Alignment_Type.Center);
		liteUpsellBadge.transform.parent = transform;
		liteUpsellBadge.transform.localPosition = new Vector3(1f, -3f, -1);
		liteUpsellBadge.transform.Rotate(0f, 0f, 5f);
		liteUpsellBadge.transform.localScale = Vector3.one;

	}

		
	private void ShowPadlockBadge()
	{
		if(padlockBadge == null)
		{
			padlockBadge = Instantiate(packSelect.padlockPrefab) as GameObject;
			padlockBadge.transform.parent = tapButton.transform;
			padlockBadge.transform.localPosition = new Vector3(-2.2f, -2.5f, -0.1f);
		}
		
		padlockBadge.SetActiveRecursively(true);
		
		
		// The child whose name equals medal is hidden. With starsToUnlock above 0 the MedalIcon
		// child is hidden, and with only medalsToUnlock above 0 the StarIcon child is hidden; the
		// first SpriteText child gets the count.
		string medal = string.Empty;
		
		if(pack.starsToUnlock > 0)
		{
			medal = "MedalIcon";
			padlockBadge.GetComponentInChildren<SpriteText>().Text = pack.starsToUnlock.ToString();
		}
		else if(pack.medalsToUnlock > 0)
		{
			medal = "StarIcon";
			padlockBadge.GetComponentInChildren<SpriteText>().Text = pack.medalsToUnlock.ToString();
		}
		
		//hide the medal that we don't need
		for(int i=0; i<padlockBadge.transform.childCount; i++)
		{
			Transform child = padlockBadge.transform.GetChild(i);
			
			if(string.Compare( child.name , medal) == 0)
			{
				child.GetComponent<PackedSprite>().Hide(true);
			}
		}
	}
	
	

}
