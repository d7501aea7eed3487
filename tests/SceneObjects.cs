using System;
using UnityEngine;

/// Places the objects that a level or frontend scene would hold, with the fields the scene sets.
public static class SceneObjects
{
	/// A scene file or test asset from tests/Scenes.
	private static GameObject Asset(string file)
	{
		return Player.LoadPrefab(System.IO.Path.Combine(AppContext.BaseDirectory, "Scenes", file));
	}

	/// Places the objects of a scene file from tests/Scenes, as the scene's load would.
	public static GameObject Place(string sceneFile)
	{
		return (GameObject)UnityEngine.Object.Instantiate(Asset(sceneFile));
	}

	/// A copy of a test asset from tests/Scenes (a grocery prefab) at the position, as the spawner or a scene places one.
	public static T Place<T>(string assetFile, Vector3 position) where T : Component
	{
		return ((GameObject)UnityEngine.Object.Instantiate(Asset(assetFile), position, Quaternion.identity)).GetComponent<T>();
	}

	/// Runs a coroutine of a class that is no script on a plain object, as a caller's MonoBehaviour would.
	public static void RunCoroutine(System.Collections.IEnumerator routine)
	{
		new GameObject("Runner").AddComponent<Runner>().StartCoroutine(routine);
	}

	private class Runner : MonoBehaviour { }

	/// One frame of a finger (and the mouse, which the desktop player reads while dragging) over the world
	/// point, for the main camera, which looks straight along z.
	public static void Finger(TouchPhase phase, Vector3 world)
	{
		Vector3 origin = Camera.main.ScreenToWorldPoint(Vector3.zero);
		Vector3 unit = Camera.main.ScreenToWorldPoint(Vector3.one) - origin;
		Vector3 p = new Vector3((world.x - origin.x) / unit.x, (world.y - origin.y) / unit.y, 0);
		Input.mousePositionValue = p;
		Input.touchesValue = new[] { new Touch { fingerId = 0, phase = phase, position = p } };
		Player.RunFrame();
	}

	/// A grocery from tests/Scenes let go at cell (x, y) of the current bag, as a drop from the drag does.
	public static BAG_Grocery Bagged(string assetFile, float x, float y)
	{
		BAG_Grocery grocery = Place<BAG_Grocery>(assetFile, Managers.Game.currentShift.grid.transform.position + new Vector3(x, y, 0));
		grocery.GotoState(GroceryState.RELEASED);
		Managers.Events.FireEvent(new EventGroceryAdded(grocery.groceryData));
		return grocery;
	}

	/// Loads a level scene as the game does (its objects placed from tests/Scenes) and starts its gameplay;
	/// returns the intro once it shows.
	public static BAG_Intro StartLevel(string sceneFile, string level)
	{
		Application.LoadLevel(level);
		Player.RunFrame();
		Place(sceneFile);
		Managers.Game.SetState(GameState.GAMEPLAY);
		Player.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(BAG_Intro)) != null, 100);
		Player.RunFrames(3);
		return (BAG_Intro)UnityEngine.Object.FindObjectOfType(typeof(BAG_Intro));
	}

	/// The level's HUD, set up hidden as BAG_BaseMode.SetupHUD does.
	public static BAG_HUD Hud()
	{
		BAG_HUD hud = ((GameObject)UnityEngine.Object.Instantiate(Settings.Gui.hudPrefab)).GetComponent<BAG_HUD>();
		Managers.Game.currentShift.hud = hud;
		hud.HideHUD();
		return hud;
	}

	/// An inactive object with the components; the caller sets their fields, then activates it as a scene load would.
	public static GameObject Inactive(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// A grocery piece of width x height cells, its lower left corner at the position.
	public static BAG_Grocery Grocery(GroceryType type, int width, int height, Vector3 position, params Type[] components)
	{
		GameObject go = Inactive(type.ToString(), components);
		go.transform.position = position;
		GameObject placement = new GameObject("Collision_Placement");
		placement.transform.parent = go.transform;
		placement.transform.localPosition = Vector3.zero;
		BoxCollider box = placement.AddComponent<BoxCollider>();
		box.center = new Vector3(width / 2f, height / 2f, 0f);
		box.size = new Vector3(width, height, 1f);
		BAG_Grocery grocery = go.AddComponent<BAG_Grocery>();
		grocery.groceryData = new GroceryData { groceryType = type };
		go.SetActive(true);
		return grocery;
	}

	/// A level's mode object with its rules and star goal, woken as the level scene loads; its Start
	/// (environment, bag, HUD, intro) is left to the tests that place those too.
	public static T Level<T>(Type rules, BAG_StarGoal starGoal) where T : BAG_BaseMode
	{
		GameObject go = Inactive("Shift", typeof(BAG_ConveyorSettings), rules, typeof(T));
		T mode = go.GetComponent<T>();
		mode.enabled = false;
		mode.endConditions = new GameObject[0];
		mode.starGoal = starGoal;
		go.SetActive(true);
		mode.scoringRules.SetStarMode(starGoal);
		return mode;
	}

	public static T StarGoal<T>() where T : BAG_StarGoal
	{
		return new GameObject("Goals").AddComponent<T>();
	}

	public static BAG_GoalScore ScoreGoal(float one, float two, float three)
	{
		BAG_GoalScore goal = new GameObject("Goals").AddComponent<BAG_GoalScore>();
		goal.oneStarThreshold = one;
		goal.twoStarThreshold = two;
		goal.threeStarThreshold = three;
		return goal;
	}
}
