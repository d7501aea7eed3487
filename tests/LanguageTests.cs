/*
 * Checks the language manager's string lookups, language switching, saving of the choice, font
 * template offsets and the CSV round trip of a table.
 */
using UnityEngine;
using Xunit;

public class LanguageTests : PlayerTest
{
	[Fact]
	public void SetSwitchesTheStringsAndSavesTheChoice()
	{
		StartManagers();
		Assert.Equal("Milk", LanguageManager.String_GetValue("Grocery.Name.1"));
		// A missing key gives null from String_GetValue, while String_TryGetValue returns the key
		// itself.
		Assert.Null(LanguageManager.String_GetValue("No.Such.Key"));
		Assert.Equal("No.Such.Key", LanguageManager.String_TryGetValue("No.Such.Key"));

		Assert.True(LanguageManager.Set("French"));
		// The key is given in lower case and still found.
		Assert.Equal("Lait", LanguageManager.String_GetValue("grocery.name.1"));
		Assert.Equal("French", Managers.Profile.Settings_GetLanguage());
		// An unknown language name returns false and leaves French in place.
		Assert.False(LanguageManager.Set("Klingon"));
		Assert.Equal("French", LanguageManager.language.name);

		// The next start takes the saved choice.
		Managers.Profile.Save();
		// Resetting the player on the same data path and starting again makes the managers read
		// the saved choice.
		Player.Reset(dataPath);
		StartManagers();
		Assert.Equal("Service 1-1", LanguageManager.String_GetValue("Shift.1.1.Name"));
	}

	[Fact]
	public void AFontTemplateOffsetsTheTextByBothItsXAndY()
	{
		StartManagers();
		// The last two arguments are the x and y offsets, 2 and 3.
		LanguageManager.language.fontTemplateDict["Test.Offset"] = new LanguageFontTemplate("Test.Offset", 1f, 0f, 1f, false, 0f, "Default", 2f, 3f);
		SpriteText text = new GameObject("Label").AddComponent<SpriteText>();
		text.transform.position = new Vector3(1f, 1f, 0f);
		LanguageManager.FontTemplate_Set("Test.Offset", ref text);
		// (1, 1, 0) moved by (2, 3) gives (3, 4, 0).
		Assert.Equal(new Vector3(3f, 4f, 0f), text.transform.position);
	}

	[Fact]
	public void AnEmptyCsvCellReadsBackEmpty()
	{
		// A null cell is written out and read back as an empty string, and the cells on either
		// side keep their values.
		string[,] cells = B2LanguageUtils.LanguageUtils.CSV_ToArray(B2LanguageUtils.LanguageUtils.CSV_FromArray(new string[,] { { "a", null, "b" } }));
		Assert.Equal("a", cells[0, 0]);
		Assert.Equal("", cells[0, 1]);
		Assert.Equal("b", cells[0, 2]);
	}
}
