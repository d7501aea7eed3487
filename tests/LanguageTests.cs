using UnityEngine;
using Xunit;

public class LanguageTests : PlayerTest
{
	[Fact]
	public void SetSwitchesTheStringsAndSavesTheChoice()
	{
		StartManagers();
		Assert.Equal("Milk", LanguageManager.String_GetValue("Grocery.Name.1"));
		Assert.Null(LanguageManager.String_GetValue("No.Such.Key"));
		Assert.Equal("No.Such.Key", LanguageManager.String_TryGetValue("No.Such.Key"));

		Assert.True(LanguageManager.Set("French"));
		Assert.Equal("Lait", LanguageManager.String_GetValue("grocery.name.1"));
		Assert.Equal("French", Managers.Profile.Settings_GetLanguage());
		Assert.False(LanguageManager.Set("Klingon"));
		Assert.Equal("French", LanguageManager.language.name);

		// The next start takes the saved choice.
		Managers.Profile.Save();
		Player.Reset(dataPath);
		StartManagers();
		Assert.Equal("Service 1-1", LanguageManager.String_GetValue("Shift.1.1.Name"));
	}
}
