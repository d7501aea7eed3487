/*
 * Sends text files to, and reads them from, server scripts through Unity's WWW class. Both calls
 * spin until the request finishes or reports an error, so they block the calling thread, and
 * errors are only logged.
 */
using UnityEngine;

public static class ServerUtils
{
	// The server's address comes from the debug settings, so a run can point it elsewhere.
	private static string SERVER_URL { get { return Settings.Debug.serverURL; } }
	
	public static void TextFile_Save(string pFileName, string pData)
	{
		WWWForm form = new WWWForm();
		form.AddField("xFileName", pFileName);
		form.AddField("xData", pData);
		
		WWW www = new WWW(SERVER_URL + "/_process/textfile_save.php", form);
		while(!www.isDone && www.error == null) { }
		if(www.error != null)
		{
			Debug.Log(">>> WWW Error: " + www.error);
		}
	}
	
	public static string TextFile_Get(string pFileName)
	{
		// An error leaves the result as an empty string, which callers cannot tell apart from an
		// empty file.
		string returnValue = string.Empty;
		
		WWW www = new WWW(SERVER_URL + "/_process/textfile_get.php?xFileName=" + WWW.EscapeURL(pFileName, System.Text.Encoding.ASCII));
		while(!www.isDone && www.error == null) { }
		if(www.error != null)
		{
			Debug.Log(">>> WWW Error: " + www.error);
		}
		else
		{
			returnValue = www.text;
		}
		return returnValue;
	}
}
