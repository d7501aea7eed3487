/*
 * Holds the goal types and the HUD items that present them. GoalElement builds one display item
 * under a parent, either a copy of its icon prefab or a localised SpriteText made from its text
 * key. BAG_Goal is the base class: subclasses report whether the medal condition holds and which
 * medal icon to show, EndConditionsMet defaults to that same condition, and GetFailMessage
 * resolves a localisation key, with a default.
 */
using UnityEngine;

[System.Serializable]
public class GoalElement 
{
    public string text;
    public GameObject icon;
    [HideInInspector]
    public SpriteText textElement;
    [HideInInspector]
    public GameObject iconElement;

    //---------------------------------------------------------------------------
    public GameObject DisplayElement( GameObject parent, Vector3 scale ) 
    {
        Vector3 displayPosition = parent.transform.position; 
        // Items sit 1.5 scaled units right of the parent, so a scale.x of 2 places them 3 units
        // over.
        displayPosition.x += 1.5f * scale.x;
        
        // An icon takes precedence, and text is built only when no icon prefab is set.
        if( icon != null ) 
        {
            iconElement = Object.Instantiate( icon, displayPosition, Quaternion.identity) as GameObject;
            iconElement.layer = LayerMask.NameToLayer("HUD");
            iconElement.transform.parent = parent.transform;
            return iconElement;
        }
        else 
        {
            GameObject mGameObject = new GameObject( "Medal_Text" );
            textElement = mGameObject.AddComponent<SpriteText>();
            textElement.gameObject.layer = LayerMask.NameToLayer("HUD");
            textElement.renderer.material = Managers.EZGUI.defaultFontMaterial;
            textElement.SetCharacterSize( 0.8f );
            textElement.CharacterSpacing = 1.0f;
            textElement.maxWidth = 8.0f;
            textElement.multiline = true;

            // The first component applies the medal font template, and the second fills the text
            // from the key held in text.
            LanguageLocaliseSpriteText languageLocaliseSpriteText = textElement.gameObject.AddComponent<LanguageLocaliseSpriteText>();
            languageLocaliseSpriteText.overrideKey = "FontTemplate.Intro.Medal";
            languageLocaliseSpriteText.Refresh();

            LanguageLocaliseSpriteTextValue localisedText = textElement.gameObject.AddComponent<LanguageLocaliseSpriteTextValue>();
            localisedText.key = text;
            localisedText.Refresh();

            textElement.SetAnchor( SpriteText.Anchor_Pos.Middle_Left );
            textElement.SetAlignment( SpriteText.Alignment_Type.Center );
            textElement.transform.position = displayPosition;
            textElement.transform.localScale = scale;
            textElement.transform.parent = parent.transform;
            
            // The offset between the transform and the rendered centre is measured under the
            // middle-left anchor, then removed after switching to a centred anchor, so the text
            // stays where the left-anchored layout drew it.
            Vector3 textoffset = textElement.transform.position - textElement.renderer.bounds.center;
            textElement.SetAnchor( SpriteText.Anchor_Pos.Middle_Center );
            textElement.transform.position -= textoffset;
    
            return textElement.gameObject;
        }
    }
}

public abstract class BAG_Goal : MonoBehaviour 
{
    public GoalElement[] visualElements;
	
	public GameplayResult gameplayResult = GameplayResult.No_Effect;
	public ProgressionResult progressionResult = ProgressionResult.No_Effect;
    public string failMessage = string.Empty;

    //---------------------------------------------------------------------------
    public virtual void Show( ) {
    }
	
	//---------------------------------------------------------------------------
	public virtual void Hide()
	{
	}

    //---------------------------------------------------------------------------
	public virtual bool EndConditionsMet() 
	{
		return MedalConditionsMet();
	}
	
	//---------------------------------------------------------------------------
    public abstract bool MedalConditionsMet( );
	
	//---------------------------------------------------------------------------
    public abstract GameObject GetMedalIcon( );
	
	//---------------------------------------------------------------------------
	public virtual string GetFailMessage()
	{
		// failMessage keeps the key, so each call looks it up in the current language.
		if( failMessage == string.Empty )
		{
			// The default key is stored in the field, so later calls reuse it.
			failMessage = "GamePlay.Goals.Default.Fail";
		}
		return LanguageManager.String_TryGetValue( failMessage );
	}
}
