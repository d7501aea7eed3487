/// <summary>
/// Describes one language file by name, language name and default flag; ToString reports the name
/// and the default flag but not the language name.
/// </summary>
public class LanguageFileData 
{
	public string name;
	public string languageName;
	public bool isDefault;
	
	//---------------------------------------------------------------------------	
	public LanguageFileData()
	{
	}
	
	//---------------------------------------------------------------------------
	public LanguageFileData( string pName, string pLanguageName, bool pIsDefault ) 
	{
		name = pName;
		languageName = pLanguageName;
		isDefault = pIsDefault;
	}
	
	//---------------------------------------------------------------------------
	public override string ToString() 
	{
		string toString = "Name: " + name + "\n" +
						  "Is Default: " + isDefault;
	
		return toString;
	}
}
