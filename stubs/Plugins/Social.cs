// Stand-in for the social and sign-in SDKs (Game Center, OpenFeint): not available or not logged in; submitted scores are kept.
using System.Collections.Generic;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope
{
	Today = 0,
	Week,
	AllTime
}

public class GameCenterManager : MonoBehaviour
{
}

public static class GameCenterBinding
{
	public static bool isGameCenterAvailable() { return false; }
	public static string playerAlias() { return ""; }
}

public class OpenFeintFacade
{
	/// Stand-in only: every score submitted, as leaderboard and score.
	public static readonly List<KeyValuePair<string, long>> SubmittedScores = new List<KeyValuePair<string, long>>();

	private bool initialized;

	public void Init(string name, string key, string secret, string id, int flags) { initialized = true; }
	public bool isInitialized() { return initialized; }
	public bool isUserLoggedIn() { return false; }
	public void SubmitScore(string leaderboard, long score) { SubmittedScores.Add(new KeyValuePair<string, long>(leaderboard, score)); }
	public void LaunchDashboardWithLeaderboardID(string leaderboard) { }
	public void OpenDashboard() { }
	public void Dispose() { }
}
