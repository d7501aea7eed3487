/*
 * Drives Managers.Audio directly. A music sequence hands over from its intro to its loop, and a
 * fade-out leaves newly started music alone. Sound ids come from a fixed pool in which shared
 * sounds count their users. Mute survives a restart through the saved profile.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests : PlayerTest
{
	/// <summary>
	/// The clips are handed to the manager and then compared with AudioSource.clip by reference.
	/// </summary>
	private static AudioClip Clip(string name) { return (AudioClip)Resources.Load(name); }

	[Fact]
	public void AMusicSequencePlaysItsIntroThenItsLoop()
	{
		StartManagers();
		AudioClip intro = Clip("Frontend/Music/BAG_Music_Menus_MainTheme_Intro");
		AudioClip loop = Clip("Frontend/Music/BAG_Music_Menus_MainTheme_AllMldy_01");
		AudioSource[] music = Managers.Audio.GetComponentsInChildren<AudioSource>().Where(s => s.name == "Music_Source").ToArray();

		Managers.Audio.PlayMusicSequence("menu.startup", intro, new[] { loop }, true, 0f, false);
		Assert.Contains(music, s => s.clip == intro);
		// Two frames are enough for the music sources to move from the intro to the loop.
		Player.RunFrames(2);
		Assert.Contains(music, s => s.clip == loop);
		Assert.DoesNotContain(music, s => s.clip == intro);

		Managers.Audio.StopMusic(0.1f);
		Player.RunSeconds(0.2f);
		Assert.All(music, s => Assert.False(s.isPlaying));
	}

	[Fact]
	public void MusicStartedDuringAFadeOutIsKept()
	{
		StartManagers();
		AudioClip loop = Clip("Frontend/Music/BAG_Music_Menus_MainTheme_AllMldy_01");
		AudioClip intro = Clip("Frontend/Music/BAG_Music_Menus_MainTheme_Intro");
		AudioSource[] music = Managers.Audio.GetComponentsInChildren<AudioSource>().Where(s => s.name == "Music_Source").ToArray();

		// New music during the old one's fade-out plays on after the fade ends.
		Managers.Audio.PlayMusic(intro, true, 0f);
		Managers.Audio.StopMusic(1f);
		Player.RunSeconds(0.2f);
		// The loop is started 0.2 s into a 1 s fade and checked 1.5 s later, 1.7 s in, well after
		// the fade has ended.
		Managers.Audio.PlayMusic(loop, true, 0f);
		Player.RunSeconds(1.5f);
		Assert.Contains(music, s => s.clip == loop && s.isPlaying);
	}

	[Fact]
	public void SoundsTakePoolSlotsAndCanBePausedResumedAndStopped()
	{
		StartManagers();
		AudioClip click = Clip("Common/SFX/BAG_SFX_UI_General_Click_02");
		AudioClip warning = Clip("Gameplay/SFX/BAG_SFX_Obj_Warning_Countdown_Long_04");
		// Eight unshared clicks get eight distinct ids and the ninth sound gets -1, so the pool is
		// full at eight.
		int[] ids = Enumerable.Range(0, 8).Select(i => Managers.Audio.PlaySound(click, false, true)).ToArray();
		Assert.Equal(8, ids.Distinct().Count());
		Assert.Equal(-1, Managers.Audio.PlaySound(warning, false, true));

		// A paused sound keeps its slot until it is stopped; a shared one counts its users.
		Managers.Audio.PauseSound(ids[3]);
		Assert.Equal(-1, Managers.Audio.PlaySound(warning, false, true));
		Managers.Audio.ResumeSound(ids[3]);
		Managers.Audio.StopSound(ids[3]);
		int shared = Managers.Audio.PlaySound(warning, true, true);
		Assert.NotEqual(-1, shared);
		// A second shared play of the same clip returns the same id, and it then takes two stops
		// to free the slot, as the click attempts after each stop show.
		Assert.Equal(shared, Managers.Audio.PlaySound(warning, true, true));
		Managers.Audio.StopSound(shared);
		Assert.Equal(-1, Managers.Audio.PlaySound(click, false, true));
		Managers.Audio.StopSound(shared);
		Assert.NotEqual(-1, Managers.Audio.PlaySound(click, false, true));
	}

	[Fact]
	public void MuteIsSavedToTheProfile()
	{
		StartManagers();
		Managers.Audio.Mute(true);
		Assert.Equal(-1, Managers.Audio.PlaySound(Clip("Common/SFX/BAG_SFX_UI_General_Click_02")));
		Managers.Profile.Save();

		// A reset with the same data path reloads the saved profile, so mute must read back as off
		// for music and for the profile's audio setting.
		Player.Reset(dataPath);
		StartManagers();
		Assert.False(Settings.Audio.musicEnabled);
		Assert.False(Managers.Profile.Settings_GetAudio());
		Managers.Audio.Mute(false);
		Assert.True(Managers.Profile.Settings_GetAudio());
	}
}
