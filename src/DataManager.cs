/*
 * Initialises the language system and then feeds it the entries read from the Config text
 * resource.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class DataManager
{
    #region methods

    #region init, dispose, load, save

    public static void Init()
    {
		LanguageManager.Init();
		Load();
    }

    public static void Load()
    {
		List<LanguageFileData> list = new List<LanguageFileData>();
		TextAsset file = Resources.Load("Data/Config", typeof(TextAsset)) as TextAsset;
		// Each non-empty line holds colon-separated fields; a line with fewer than three non-empty
		// fields makes the indexing below throw, and only a third field equal to exactly "true"
		// sets the flag.
		string[] data = file.text.Split(new string[]{"\n"}, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < data.Length; i++) {
			string[] setting = data[i].Split(new string[]{":"}, System.StringSplitOptions.RemoveEmptyEntries);
			list.Add(new LanguageFileData(setting[0], setting[1], setting[2] == "true") );
		}
		LanguageManager.SetData(list.ToArray());
    }

    public static void Dispose()
    {
    }

    #endregion

    #endregion
}
