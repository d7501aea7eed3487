/*
 * Checks ResourceManager's bundles: Swap loads the listed scene bundles and unloads the others.
 * The common bundle, loaded separately, survives swaps until Unload(true).
 */
using UnityEngine;
using Xunit;

public class ResourceTests : PlayerTest
{
	[Fact]
	public void SwapUnloadsTheSceneBundlesAndKeepsTheSystemOne()
	{
		ResourceManager.Init();
		ResourceManager.commonBundle.Load();
		ResourceManager.Swap(new[] { ResourceManager.frontendBundle });

		Assert.IsType<AudioClip>(ResourceManager.frontendBundle.RetrieveAsset("BAG_Music_Menus_MainTheme_Intro"));
		Assert.IsType<Texture2D>(ResourceManager.frontendBundle.RetrieveAsset("ComingSoon"));
		// An asset of another bundle is not found in this one.
		Assert.Null(ResourceManager.frontendBundle.RetrieveAsset("Bag_Music_Puzzle_01"));

		ResourceManager.Swap(new[] { ResourceManager.puzzleBundle });
		Assert.NotNull(ResourceManager.puzzleBundle.RetrieveAsset("Bag_Music_Puzzle_01"));
		// Swapping to the puzzle bundle unloads the frontend one.
		Assert.Null(ResourceManager.frontendBundle.RetrieveAsset("ComingSoon"));
		Assert.NotNull(ResourceManager.commonBundle.RetrieveAsset("BAG_SFX_UI_General_Click_02"));

		ResourceManager.Unload(true);
		Assert.Null(ResourceManager.commonBundle.RetrieveAsset("BAG_SFX_UI_General_Click_02"));
	}
}
