/*
 * Declares the event-listener delegate and the enums shared by levels, events, outcomes and build
 * settings.
 */
using UnityEngine;

/// <summary>
/// Signature expected for listener methods registered with Managers.Events, such as OnShiftStarted.
/// </summary>
public delegate void OnEventDelegate(EventBase evt);

public enum EventKind
{
	EventGrocerySpawned = 0,
	EventGroceryAdded,
	EventGroceryBroken,
	EventGroceryFellOffConveyor,
	EventFinalGrocerySettled,
	EventBagStarted,
	EventBagMinFull,
	EventBagCheckStarted,
	EventBagCheckFinished,
	EventBagFinished,
	EventCustomerStarted,
	EventCustomerFinished,
	EventLevelStarted,
	EventShiftStarted,
	EventShiftFinished,
	EventLevelFinished,
	EventGamePaused,

	/// <summary>
	/// Kept last, so its value equals the number of real event kinds (17); it is usable as a count
	/// or loop bound.
	/// </summary>
	TotalEvents
}

public enum LevelType
{
	Standard = 0,
	Rampage,
	Puzzle,
	UltimateBagger,
	EndlessRampage,
	PowerSurge
}

public enum StarMode
{
	SCORE,
	SAVE,
	DESTROY,
	TIME
}
public enum LevelFailType
{
	/// <summary>
	/// Set to −2 so it stays distinct from NoStar at 0 and from the positive failure reasons.
	/// </summary>
	None = -2,
	NoStar = 0,
	Time,
	Strikes
}
public enum ProgressionResult
{
	Block_Progression_OnSuccess,
	Block_Progression_OnFailure,
	No_Effect
}
public enum GameplayResult
{
	Autobag,
	Autobag_And_EndShift,
	EndShift_Immediate,
	No_Effect
}

public enum HVBuildLanguage
{
	English,
	Chinese,
	EFIGS,
	Korean,
	Japanese,
	All,
	SansChinese
}

public enum HVBuildAdvertising
{
	None = 0,
	MobClix
}

public enum HVBuildSocialGaming
{
	None = 0,
	PlatformSpecific,
	Facebook
}

public enum HVBuildTarget
{
	iPhone = 0,
	iOSUniversal,
	Android,
	PC,
	Nook,
	Amazon,
	SamsungAndroid,
	SkyNet,
	Mobiroo,
	Fuhu,
	TMobile,
	OSXIntel,
	LocalizationPC,
	LocalizationOSX
}

public enum HVBuildType
{
	Debug = 0,
	Release,
	Publish
}

public enum HVBuildVariant
{
	None = 0,
	GameUnlock,
	PackUnlock,
	Lite
}
