/*
 * Holds one language's strings, sprites and font templates as public fields for XmlSerializer.
 * Parse turns the lists into name-keyed dictionaries. Small components localise a sprite or text
 * on Start through LanguageManager. The sprite ones destroy themselves after one pass. The text
 * ones register as runtime assets so Refresh can run again, and they unregister on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using B2LanguageUtils;

public class Language {

	public string code;
	public string name;
	
	public bool debug;
	public string debugList;
	public bool debugRandom;
	
	public List<string> ignore;
	public List<LanguageString> strings;
	public List<LanguagePackedSprite> packedSprites;
	public List<LanguageSprite> sprites;
	public List<LanguageFontTemplate> fontTemplates;
	
	/// <summary>
	/// Not serialized; it stays null until Parse fills it from the strings list.
	/// </summary>
	[XmlIgnore]
	public Dictionary<string,LanguageString> stringDict;
	[XmlIgnore]
	public Dictionary<string,LanguageFontTemplate> fontTemplateDict;
	
	#region Constructor(s)
	
	public Language(){}
	
	public Language( string pCode,string pName,bool pDebug,string pDebugList,bool pDebugRandom,List<LanguageString> pStrings,List<LanguagePackedSprite> pPackedSprites,List<LanguageSprite> pSprites,List<LanguageFontTemplate> pFontTemplates ) {
		code = pCode;
		name = pName;
		
		debug = pDebug;
		debugList = pDebugList;
		debugRandom = pDebugRandom;
		
		strings = pStrings;
		packedSprites = pPackedSprites;
		sprites = pSprites;
		fontTemplates = pFontTemplates;
	}
	
	#endregion
	
	/// <summary>
	/// Every list Parse reads must be non-null. When two entries share a name, the later one
	/// overwrites the earlier in the dictionary. Calling Parse again runs Format_Output on values
	/// that were already formatted.
	/// </summary>
	public void Parse() {
		// format each string value
		for ( int i = 0; i < strings.Count; i++ ) {
			strings[i].valueText = LanguageUtils.Format_Output(strings[i].valueText);
		}
	
		// create dictionaries
		stringDict = new Dictionary<string,LanguageString>(strings.Count);
		for ( int i = 0; i < strings.Count; i++ ) {
			stringDict[strings[i].name] = strings[i];
		}
		
		fontTemplateDict = new Dictionary<string,LanguageFontTemplate>(fontTemplates.Count);
		for ( int i = 0; i < fontTemplates.Count; i++ ) {
			fontTemplateDict[fontTemplates[i].name] = fontTemplates[i];
		}
	}
	
	public override string ToString() {
		// Reads the Count of strings, packedSprites and sprites, so each of those lists must be
		// non-null.
		return "Code=" + code + ", Name=" + name + ", String Count=" + strings.Count + ", Packed Sprite Count=" + packedSprites.Count + ", Sprite Count=" + sprites.Count;
	}
}

[System.Serializable]
public class LanguageFont {
	#region Attributes
	public string name;
	
	public Material material;
	public TextAsset map;
	
	/// <summary>
	/// Filled only by Init and kept out of the inspector.
	/// </summary>
	[HideInInspector]
	public SpriteFont	font;
	#endregion
	#region Constructor(s)
	public LanguageFont(){}
	
	public LanguageFont( string pName,Material pMaterial,TextAsset pMap ) {
		name = pName;
		material = pMaterial;
		map = pMap;
	}
	#endregion
	
	public void Init() {
		// The font stays null until Init builds it from the map asset.
		font = new SpriteFont(map);
	}
}

public class LanguageFontTemplate
{
	public string name;
	public float fontSize;
	public float fontSpacing;
	public float lineSpacing;
	public bool multiLine;
	public float maxWidth;
	public string fontName;
	public float X;
	public float Y;

	/// <summary>
	/// Runtime-only state that XmlSerializer skips; nothing shown here sets it.
	/// </summary>
	[XmlIgnore]
	public bool origenSaved = false;
	[XmlIgnore]
	public Vector2 origen = new Vector2();
	
	public LanguageFontTemplate() {}

	public LanguageFontTemplate(string pName,float pFontSize,float pFontSpacing,float pLineSpacing,bool pMultiLine,float pMaxWidth,string pFontName,float pX, float pY)
	{
		name = pName;
		fontSize = pFontSize;
		fontSpacing = pFontSpacing;
		lineSpacing = pLineSpacing;
		multiLine = pMultiLine;
		maxWidth = pMaxWidth;
		fontName = pFontName;
		X = pX;
		Y = pY;
	}
}

public class LanguageLocalisePackedSprite : MonoBehaviour {
	public string key = string.Empty;

	// Use this for initialization
	public void Start () {

		// The sprite is set only when a SpriteRoot is present, but the component destroys itself
		// either way, so the localisation runs once.
		SpriteRoot pSprite = gameObject.GetComponent<SpriteRoot>();
		
		if ( pSprite != null ) {
			
			LanguageManager.PackedSprite_Set(key,ref pSprite);
		}
		
		// attached to prefabs, so always remove after localisation
		DestroyObject( this );
		
	}
	
	public void Update() {}
}

public class LanguageLocaliseSprite : MonoBehaviour {
	public string key = string.Empty;

	public void Start() {
		
		Sprite pSprite = gameObject.GetComponent<Sprite>();
		
		if ( pSprite != null ) {
			LanguageManager.Sprite_Set(key,ref pSprite);
		}
		
		// attached to prefabs, so always remove after localisation
		DestroyObject( this );
	}

}

public class LanguageLocaliseSpriteText : MonoBehaviour,ILanguageRuntimeAsset {
	public string overrideKey = string.Empty;
	public string overrideTemplate = string.Empty;
	
	public void Start() {
		// Registration with LanguageManager lets Refresh run again later; OnDestroy removes it.
		LanguageManager.Assets_Runtime_Add(this);
		Refresh();
	}
	
	public void Refresh() {
		SpriteText pSpriteText = gameObject.GetComponent<SpriteText>();
		
		if ( pSpriteText != null ) {
			
			LanguageManager.String_SetSpriteText(overrideKey,ref pSpriteText);
			// An empty overrideTemplate leaves the text's current font template in place.
			if ( overrideTemplate != string.Empty ) {
				LanguageManager.FontTemplate_Set(overrideTemplate,ref pSpriteText);
			}
		}
		
	}
	
	public void OnDestroy() {
		LanguageManager.Assets_Runtime_Remove(this);
	}

}

public class LanguageLocaliseSpriteTextValue : MonoBehaviour,ILanguageRuntimeAsset {
	public string key = string.Empty;
	
	public void Start() {
		LanguageManager.Assets_Runtime_Add(this);
		Refresh();
	}
	
	public void Refresh() {
		SpriteText pSpriteText = gameObject.GetComponent<SpriteText>();
		
		if ( pSpriteText != null ) {
			
			string tValue = LanguageManager.String_GetValue(key);
			// The check is on key, not on tValue, so whatever String_GetValue returns is assigned
			// whenever key is non-null.
			if ( key != null ) {
				pSpriteText.Text = tValue;
			}
		}
		
	}
	
	public void OnDestroy() {
		LanguageManager.Assets_Runtime_Remove(this);
	}

}
