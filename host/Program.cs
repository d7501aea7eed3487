// The start: plays the Unity player's part and no more. Opens BAG_Startup with BAG_StartUp and runs frames
// until the game quits or the frame count given on the command line (default 300) has passed.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
		Player.Reset(args.Length > 1 ? args[1] : null);
		Player.LevelLoaded += level => Console.WriteLine("[host] scene loaded: " + level);
		Console.WriteLine("[host] opening BAG_Startup");
		Player.Open("BAG_Startup", typeof(BAG_StartUp));
		Player.RunFrames(frames);
		Console.WriteLine("[host] " + (Player.HasQuit ? "the game quit" : "stopped after " + Time.frameCount + " frames") + " in " + Application.loadedLevelName);
		return 0;
	}
}
