/*
 * Plain container for ignore strings and language file entries; the parameterless constructor
 * leaves both null.
 */
using System.Collections.Generic;

public class ConfigData
{
	public string[] ignore;
	public List<LanguageFileData> languageFiles;
	
	//---------------------------------------------------------------------------	
	public ConfigData() 
	{
	}
	
	//---------------------------------------------------------------------------
	public ConfigData( string[] aIgnore, List<LanguageFileData> pLanguageFiles ) 
	{
		ignore = aIgnore;
		languageFiles = pLanguageFiles;
	}
}
