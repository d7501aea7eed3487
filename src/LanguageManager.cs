/*
 * Static hub that holds the loaded languages and the current one, and applies localized text,
 * fonts, sprites and materials to UI objects. Init loads the LanguagePrefab resource, whose tables
 * back GetFont, GetMaterial and GetTexture. SetData must supply the language file list before
 * Set(string), GetData or SetInitialLanguage run. Set(string) reuses an added Language or loads
 * and parses one from XML, then Set(Language) makes it current, saves its name to the profile and
 * refreshes every registered runtime asset. Most lookups compare lowercased names; String_Get and
 * FontTemplate_Get use the language's dictionaries instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using B2LanguageUtils;

public class LanguageManager
{
	
	/// ---------------- CONST
	
	private const string LOG_NAME = "LANGUAGES : ";
	/// <summary>
	/// Folder for on-disk language XML, read by Load on localization desktop builds.
	/// </summary>
	public const string EXTERNAL_PATH = "Languages/";
	
	
	
	/// ----------------------------
	
	private static bool debug = false;
	
	/// <summary>
	/// The current language. String_Get and FontTemplate_Get return null while it is null, but the
	/// list-based getters need it to be set.
	/// </summary>
	public static Language language;
	private static LanguagePrefab asset;
	/// <summary>
	/// Descriptors of the available language files, filled by SetData. It stays null until then, so
	/// GetData and the availability checks need SetData to run first.
	/// </summary>
	public static List<LanguageFileData> data;
	public static List<Language> languages = new List<Language>();

	/// <summary>
	/// Objects refreshed whenever Set(Language) changes the current language; Assets_Runtime_Add
	/// keeps duplicates out.
	/// </summary>
	private static List<ILanguageRuntimeAsset> assetRuntime = new List<ILanguageRuntimeAsset>();
	
	public static void Init()
	{
		languages = new List<Language>();
		// Expects a GameObject resource named LanguagePrefab that carries a LanguagePrefab
		// component. asset.Init must run before the Get lookups, because they loop only up to its
		// cached counts.
		asset = (Resources.Load("LanguagePrefab") as GameObject).GetComponent<LanguagePrefab>();
		asset.Init();
	}

	public static void Dispose()
	{
		
	}
	
	public static void Update()
	{
		
	}
	
	/// <summary>
	/// Parses the language before storing it, and the first language ever added becomes current.
	/// Unlike Set(Language), this doesn't save the profile or refresh runtime assets.
	/// </summary>
	public static void Add(Language pLanguage)
	{
		pLanguage.Parse();
		languages.Add(pLanguage);
		
		if(language == null)
		{
			language = pLanguage;
			debug = language.debug;
		}
	}
	
	/// <summary>
	/// With pDefault true the language becomes current even when another one already is, and debug
	/// follows it.
	/// </summary>
	public static void Add(Language pLanguage, bool pDefault)
	{
		Add(pLanguage);
		
		if (pDefault)
		{
			language = pLanguage;
			debug = language.debug;
		}
	}
	
	// === ASSETS =============================================
	
	public static LanguageFont GetFont(string pName)
	{
		// Returns the first font whose name matches ignoring case, or null. GetMaterial and
		// GetTexture below follow the same pattern.
		LanguageFont r = null;
		for (int i = 0; i < asset.fontsCount; i++)
		{
			if (asset.fonts[i].name.ToLower() == pName.ToLower())
			{
				r = asset.fonts[i];
				break;
			}
		}
		
		return r;
	}
	
	public static LanguageMaterial GetMaterial(string pName)
	{
		LanguageMaterial r = null;
		for (int i = 0; i < asset.materialsCount; i++)
		{
			if (asset.materials[i].name.ToLower() == pName.ToLower())
			{
				r = asset.materials[i];
				break;
			}
		}
		
		return r;
	}
		
	public static LanguageTexture GetTexture(string pName)
	{
		LanguageTexture r = null;
		for (int i = 0; i < asset.texturesCount; i++)
		{
			if (asset.textures[i].name.ToLower() == pName.ToLower())
			{
				r = asset.textures[i];
				break;
			}
		}
		
		return r;
	}

	
	// === FUNCTIONS ==========================================

	public static bool Set(string xLanguageName)
	{
		// This loop doesn't break, so when names are duplicated the last match wins.
		Language l = null;
		for (int i = 0; i < languages.Count; i++)
		{
			if (languages[i].name.ToLower() == xLanguageName.ToLower())
			{
				l = languages[i];
			}
		}
		
		if (l == null)
		{
			// The data entry is found by languageName, but Load receives the entry's separate name
			// field as the file name. isDefault decides whether Add makes the loaded language
			// current.
			LanguageFileData d = GetData(xLanguageName);
			if (d != null)
			{
				l = Load(d.name);
				Add(l, d.isDefault);
			}			
		}
		
		// Returns false only when the name is neither added nor listed in data.
		if (l != null)
		{
			Set(l);
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public static void Set(Language oLanguage)
	{
		// The current language and debug flag are set before Assets_Runtime_Refresh, so refreshed
		// assets read the new language.
		language = oLanguage;
		Managers.Profile.Settings_SetLanguage(language.name);

		// == reset debug
		debug = language.debug;
		
		// == refreshes loc. assets
		Assets_Runtime_Refresh();
	}

	public static Language Load(string xName)
	{
		Language x = null;
		// Localization builds running on a desktop player or in the editor read EXTERNAL_PATH plus
		// the name and .xml from disk; every other case reads the TextAsset at Resources/Data/
		// plus the name.
		if (BuildSettings.BuildTarget == HVBuildTarget.LocalizationOSX || BuildSettings.BuildTarget == HVBuildTarget.LocalizationPC)
		{
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				XmlSerializer xfm = new XmlSerializer(typeof(Language));
				// FileMode.Open throws if the file is missing, and the finally block closes the
				// stream even when deserialization throws.
				FileStream fs = new FileStream(LanguageManager.EXTERNAL_PATH + "/" + xName + ".xml", FileMode.Open);
				try
				{
					x = xfm.Deserialize(fs) as Language;
				}
				finally
				{
					fs.Close();
				}
				fs  = null;
				return x;
			}
		}
		
		TextAsset ta = Resources.Load("Data/" + xName, typeof(TextAsset)) as TextAsset;
		XmlSerializer xs = new XmlSerializer(typeof(Language));
		x = xs.Deserialize(new MemoryStream(ta.bytes)) as Language;
		
		return x;
	}
	
	public static void SetData(LanguageFileData[] pData)
	{
		// Copies the array into a new list, so later changes to the array's slots don't affect
		// lookups.
		data = new List<LanguageFileData>(pData);
	}
	
	public static LanguageFileData GetData(string pName)
	{
		LanguageFileData r = null;
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i].languageName.ToLower() == pName.ToLower())
			{
				r = data[i];
				break;
			}
		}
		
		return r;
	}
	
	public static string GetDefaultLanguageName()
	{
		// Empty data returns string.Empty. Otherwise the first entry marked isDefault wins,
		// falling back to the first entry when none is marked.
		if (data.Count <= 0)
		{
			// In the event the loc system is not supported, return string.empty.
			Debug.LogError("There are no languages available! PANIC!");
			return string.Empty;
		}
		
		string r = data[0].languageName; // this exist due to Original language not set as default
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i].isDefault)
			{
				r = data[i].languageName;
				break;
			}
		}
		
		return r;
	}

	public static bool IsLanguageAvailable(string pName)
	{
		for (int i = 0; i < data.Count; i++)
		{
            // Uses an ordinal ignore-case comparison instead of the ToLower checks used elsewhere.
            if (string.Compare(data[i].languageName, pName, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}
		}
		return false;
	}

	// === LOCALIZE FUNCTIONS
	
	public static void SetInitialLanguage()
	{
		string l = Managers.Profile.Settings_GetLanguage();
		if (IsLanguageAvailable(l))
		{
			Set(l); // <= first we try to get the language from the saved profile
			return;
		}
		
		// SystemLanguage enum names such as "French" are picked only if they equal a data entry's
		// languageName, ignoring case.
		l = Application.systemLanguage.ToString(); // failing that, we check the native OS language
		if (IsLanguageAvailable(l))
		{
			Set(l);
			return;
		}
		
		// The result of this Set is ignored; with empty data it receives string.Empty and returns
		// false.
		l = GetDefaultLanguageName() ; // if it still hasn't found a language, it gets the default language
		Set(l);
	}

	
	// === SPRITETEXT
	
	public static string String_GetValue(string pName)
	{
		// Returns null when the name is not found; with debug on, the found text is scrambled by
		// String_Testify.
		string r = null;
		for (int i = 0; i < language.strings.Count; i++)
		{
			if (language.strings[i].name.ToLower() == pName.ToLower())
			{
				r = debug? String_Testify(language.strings[i].valueText): language.strings[i].valueText;
				break;
			}
		}
		
		return r;
	}
	
	public static string String_TryGetValue(string pName)
	{
		string s = LanguageManager.String_GetValue(pName);
		// Falls back to the key itself, so a missing entry shows its name instead of null.
		return s != null? s: pName;
	}
	
	public static LanguageString String_Get(string pName)
	{
		// Exact-key dictionary lookup, so its matching depends on how stringDict was built.
		// Returns null if no language is current or the key is missing.
		LanguageString r = null;
		if (language != null)
		{
			language.stringDict.TryGetValue(pName, out r);
		}
		
		return r;
	}
	
	public static void String_SetSpriteText(string pName, ref SpriteText pText)
	{
		// == set text
		LanguageString l = String_Get(pName);
		// The text is uppercased before display. When no string exists the text is left as it is,
		// but the font template with the same name is still applied.
		if (l != null)
		{
			pText.Text = (debug? String_Testify(l.valueText): l.valueText).ToUpper();
        }
		
		// == apply template
		FontTemplate_Set(pName, ref pText);
	}
	
	/// <summary>
	/// Keeps newlines and spaces and replaces every other character, using a random or cycling
	/// character from debugList, or '*' when the list is empty. E.g. debugList "xy" without random
	/// turns "ab c" into "xy y", because index 3 % 2 = 1.
	/// </summary>
	public static string String_Testify(string xValue)
	{
		string r = string.Empty;
		char[] c = xValue.ToCharArray();
		for (int i = 0; i < c.Length; i++)
		{
			if (c[i] != '\n' && c[i] != ' ')
			{
				if (language.debugList != null && language.debugList.Length > 0)
				{
					if (language.debugRandom)
					{
						// The int overload of Random.Range excludes its maximum, so the index
						// stays within debugList.
						c[i] = language.debugList.ToCharArray()[UnityEngine.Random.Range(0, language.debugList.Length)];
					}
					else
					{
						c[i] = language.debugList.ToCharArray()[i % language.debugList.Length];
					}
				}
				else
				{
					c[i] = '*';
				}
			}
			
			r += c[i];
		}
		
		return r;
	}

	public static LanguagePackedSprite PackedSprite_Get(string pName)
	{
		LanguagePackedSprite r = null;
		for (int i = 0; i < language.packedSprites.Count; i++)
		{
			if (language.packedSprites[i].name.ToLower() == pName.ToLower())
			{
				r = language.packedSprites[i];
				break;
			}
		}
		
		return r;
	}	

	public static void PackedSprite_Set(string pName, ref SpriteRoot pSprite)
	{
		// materialName is looked up in the LanguagePrefab material table; the material, then the
		// frame, then the size are applied.
		LanguagePackedSprite l = PackedSprite_Get(pName);
		if (l != null)
		{
			Material m = GetMaterial(l.materialName).material;
			pSprite.SetMaterial(m);

			SPRITE_FRAME f = l.GetSpriteFrame();
			pSprite.SetFrameInfo(f);
			 
			pSprite.SetSize(l.width, l.height);
		}
		else if (BuildSettings.BuildType != HVBuildType.Publish)
		{
			Debug.LogWarning("LANGUAGES : PackedSprite_Set : PackedSprite not found from name");
		}
	}	

	public static LanguageSprite Sprite_Get(string pName)
	{
		LanguageSprite r = null;
		for (int i = 0; i < language.sprites.Count; i++)
		{
			if (language.sprites[i].name.ToLower() == pName.ToLower())
			{
				r = language.sprites[i];
				break;
			}
		}
		
		return r;
	}	

	public static void Sprite_Set(string pName, ref Sprite pSprite)
	{
		LanguageSprite l = Sprite_Get(pName);
		if (l != null)
		{
			// The texture field names an entry in the LanguagePrefab texture table. Unlike
			// PackedSprite_Set, a missing sprite warns in every build.
			Texture2D t = GetTexture(l.texture).texture;
			pSprite.SetTexture(t);
		}
		else
		{
			Debug.LogWarning("LANGUAGES : Sprite_Set : Sprite not found from name " + pName);
		}
	}

	public static LanguageFontTemplate FontTemplate_Get(string pName)
	{
		LanguageFontTemplate r = null;
		if (language != null)
		{
		   	language.fontTemplateDict.TryGetValue(pName, out r);
		}
		
		return r;
	}
	
	public static void FontTemplate_Set(string pName, ref SpriteText pText)
	{
		LanguageFontTemplate t = FontTemplate_Get(pName);
		if (t != null)
		{
			string s = pText.Text; // <= stores current text
			
			// The template's fontName must match a font in the LanguagePrefab table.
			LanguageFont f = GetFont(t.fontName);
			pText.SetFont(f.font, f.material);
			
			pText.multiline = t.multiLine;
			pText.maxWidth = t.maxWidth;
			pText.characterSpacing = t.fontSpacing;
			pText.Text = s; // <= forcing text to rebuild for that fucking character size bullshit
			pText.SetCharacterSize(t.fontSize);
			pText.SetLineSpacing(t.lineSpacing);
			pText.UpdateMesh(); // <= to fix the character size bullshit
			
			// == Setting the Origin values based on template
			if (!t.origenSaved)
			{
				// The text's position is captured once, the first time the template has a non-zero
				// offset, and stored on the template. Later calls offset from that saved origin
				// rather than from the current position, so repeated calls don't drift. Every
				// SpriteText that shares this template is placed relative to the first one's
				// position.
				if (t.X != 0f || t.Y != 0f)
				{
					t.origen = new Vector2(pText.gameObject.transform.position.x, pText.gameObject.transform.position.y);
					t.origenSaved = true;
				}
			}

			// An X shift keeps origen.y, and the block below overwrites it when Y is also
			// non-zero. E.g. origen (10,5) with X 2 and Y 0 puts the text at (12,5) and keeps its
			// z.
			if (t.X != 0f)
			{
				pText.gameObject.transform.position = new Vector3
				(
					t.origen.x + t.X,
					t.origen.y,
					pText.gameObject.transform.position.z
				);
			}
			
			// E.g. origen (10,5) with X 0 and Y 3 puts the text at (10,8).
			if (t.Y != 0f)
			{
				pText.gameObject.transform.position = new Vector3
				(
					t.origen.x + t.X,
					t.origen.y + t.Y,
					pText.gameObject.transform.position.z
				);
			}
		}
		else if (BuildSettings.BuildType != HVBuildType.Publish)
		{
			Debug.LogWarning("LANGUAGES : FontTemplate_Set : Font Template not found from name");
		}
	}
	
	public static void Assets_Runtime_Add(ILanguageRuntimeAsset oSpriteText)
	{
		// Registering the same object twice has no effect.
		if (!assetRuntime.Contains(oSpriteText))
		{
			assetRuntime.Add(oSpriteText);
		}
	}

	public static void Assets_Runtime_Remove(ILanguageRuntimeAsset oSpriteText)
	{
		if (assetRuntime.Contains(oSpriteText))
		{
			assetRuntime.Remove(oSpriteText);
		}
	}
	
	public static void Assets_Runtime_Refresh()
	{
		// Set(Language) calls this after switching the current language, so each asset reloads its
		// content from the new language.
		for (int i = 0; i < assetRuntime.Count; i++)
		{
			assetRuntime[i].Refresh();
		}
	}
	
	public static void Assets_Runtime_List()
	{
		// Logs the count of registered assets only outside Publish builds.
		if (BuildSettings.BuildType != HVBuildType.Publish)
		{
			Debug.Log(">>>>> Asset Language Count " + assetRuntime.Count);
		}
	}
}
