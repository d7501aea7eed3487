/*
 * Keeps a profile's settings as text values in memory, loaded once from key=value lines when
 * constructed and written back whole only when Flush or SaveBackup is called. The typed getters
 * parse the stored text with the invariant culture and fall back to a default when the key is
 * missing or its text does not parse. The setters write invariant-culture text, so a value set and
 * then read gives the same value whatever the device's locale. Values are escaped on write so that
 * a backslash, newline or carriage return stays inside its one line, and they are unescaped on
 * load.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The profile's key/value save file: plain text, a key and its value a line.
/// </summary>
public class DataFile
{
	public string filePath;

	/// <summary>
	/// Every value is held as text under one key; a later line in the file or a later set replaces
	/// the earlier value.
	/// </summary>
	private Dictionary<string, string> values = new Dictionary<string, string>();

	/// <summary>
	/// Loads the file at the path if it is there.
	/// </summary>
	public DataFile(string pPath)
	{
		filePath = pPath;
		if (File.Exists(filePath))
		{
			foreach (string line in File.ReadAllLines(filePath))
			{
				// The split is at the first '=', so a value may hold '=' but a key may not:
				// "a=b=c" loads as key "a" with value "b=c".
				int split = line.IndexOf('=');
				// A line with no '=' (split -1) or one starting with '=' (an empty key, split 0)
				// is skipped.
				if (split > 0)
				{
					values[line.Substring(0, split)] = Unescape(line.Substring(split + 1));
				}
			}
		}
	}

	/// <summary>
	/// The backup file beside the save file: name_backup.txt.
	/// </summary>
	private string backupPath
	{
		// For "saves/profile.dat" this gives "saves/profile_backup.txt": the save file's extension
		// is dropped, and ".txt" is always used.
		get { return Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + "_backup.txt"); }
	}

	#region Getters and Setters

	public bool HasKey(string pKey) { return values.ContainsKey(pKey); }

	public string GetString(string pKey) { return GetString(pKey, ""); }

	public string GetString(string pKey, string pDefault)
	{
		string value;
		return values.TryGetValue(pKey, out value) ? value : pDefault;
	}

	public bool GetBool(string pKey) { return GetBool(pKey, false); }

	public bool GetBool(string pKey, bool pDefault)
	{
		bool value;
		// Passing null as the default makes a missing key reach TryParse as null, which fails and
		// yields pDefault; TryParse ignores case, so the "True" that SetBool writes reads back.
		return bool.TryParse(GetString(pKey, null), out value) ? value : pDefault;
	}

	public int GetInt(string pKey) { return GetInt(pKey, 0); }

	public int GetInt(string pKey, int pDefault)
	{
		int value;
		// Text such as "12.5", or a number past int's range, does not parse and gives pDefault.
		return int.TryParse(GetString(pKey, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : pDefault;
	}

	public float GetFloat(string pKey) { return GetFloat(pKey, 0f); }

	public float GetFloat(string pKey, float pDefault)
	{
		float value;
		// The "R" format in SetFloat writes enough digits for this parse to give back the same
		// float.
		return float.TryParse(GetString(pKey, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : pDefault;
	}

	/// <summary>
	/// null is stored as "", so Escape never receives null.
	/// </summary>
	public void SetString(string pKey, string pValue) { values[pKey] = pValue ?? ""; }

	public void SetBool(string pKey, bool pValue) { values[pKey] = pValue.ToString(); }

	public void SetInt(string pKey, int pValue) { values[pKey] = pValue.ToString(CultureInfo.InvariantCulture); }

	public void SetFloat(string pKey, float pValue) { values[pKey] = pValue.ToString("R", CultureInfo.InvariantCulture); }

	public void DeleteAll() { values.Clear(); }

	#endregion

	#region Saving

	/// <summary>
	/// Writes the file, and with pBackup the backup beside it too.
	/// </summary>
	public void Flush(bool pBackup)
	{
		Write(filePath);
		if (pBackup)
		{
			SaveBackup();
		}
	}

	/// <summary>
	/// Writes the backup file only.
	/// </summary>
	public void SaveBackup()
	{
		Write(backupPath);
	}

	private void Write(string pPath)
	{
		StringBuilder text = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in values)
		{
			// Each value is written as one line, in the dictionary's enumeration order.
			text.Append(pair.Key).Append('=').Append(Escape(pair.Value)).Append('\n');
		}
		// The folder is created if it is missing; when it is already there, this does nothing.
		Directory.CreateDirectory(Path.GetDirectoryName(pPath));
		File.WriteAllText(pPath, text.ToString());
	}

	private static string Escape(string pValue)
	{
		// Backslashes must be doubled first; doing it later would double the backslashes just
		// added for \n and \r. A value holding a backslash and then a newline is written as four
		// characters: two backslashes, then a backslash and n.
		return pValue.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	private static string Unescape(string pValue)
	{
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < pValue.Length; i++)
		{
			char c = pValue[i];
			// A lone backslash at the end of a line is kept as it is.
			if (c == '\\' && i + 1 < pValue.Length)
			{
				char next = pValue[++i];
				// After a backslash, n gives a newline and r a carriage return, and any other
				// character is taken literally, so two backslashes give one.
				text.Append(next == 'n' ? '\n' : next == 'r' ? '\r' : next);
			}
			else
			{
				text.Append(c);
			}
		}
		return text.ToString();
	}

	#endregion
}
