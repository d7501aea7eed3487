// Stand-in for the Unity player loop (stand-in-only API for the host and the tests): scenes, frames, lifecycle calls, destruction and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		private static readonly List<GameObject> scene = new List<GameObject>();
		private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, int> levelIndices = new Dictionary<string, int>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static string pendingLevel;
		private static long wakeCount;

		/// The fixed length of a frame, in unscaled seconds.
		public static float FrameTime = 1f / 30f;

		/// True once Application.Quit has ended the player loop.
		public static bool HasQuit { get; private set; }

		/// Called with the scene's name after each scene load.
		public static event Action<string> LevelLoaded;

		/// Exceptions that the lifecycle calls and coroutines threw (Unity logs them and goes on).
		public static readonly List<Exception> Errors = new List<Exception>();

		/// Every address that Application.OpenURL was given.
		public static readonly List<string> OpenedURLs = new List<string>();

		/// Destroys everything and sets the clock, the input and the data folder back, so that a run starts afresh.
		public static void Reset(string persistentDataPath = null)
		{
			foreach (GameObject go in scene.ToArray()) DestroyGameObject(go, false);
			scene.Clear();
			destroyQueue.Clear();
			levelIndices.Clear();
			pendingLevel = null;
			HasQuit = false;
			LevelLoaded = null;
			Errors.Clear();
			OpenedURLs.Clear();
			Time.Reset();
			Input.Reset();
			Resources.ClearCache();
			Random.InitState(0);
			if (persistentDataPath == null)
			{
				persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-player-" + Guid.NewGuid().ToString("N"));
			}
			Directory.CreateDirectory(persistentDataPath);
			Application.persistentDataPathValue = persistentDataPath;
			Application.loadedLevelNameValue = "";
			Application.loadedLevelValue = -1;
		}

		/// Opens a first scene holding one object with the given start components.
		public static GameObject Open(string sceneName, params Type[] startComponents)
		{
			Application.loadedLevelNameValue = sceneName;
			Application.loadedLevelValue = LevelIndex(sceneName);
			Time.timeSinceLevelLoadValue = 0f;
			GameObject go = new GameObject(sceneName);
			foreach (Type t in startComponents) go.AddComponent(t);
			return go;
		}

		/// Loads a prefab file outside Resources (a test's scene objects or assets) as a prefab asset.
		public static GameObject LoadPrefab(string file) { return Prefabs.LoadFile(file); }

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !HasQuit; i++) RunFrame();
		}

		/// Runs frames until the condition holds or the count has passed; true when it held.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !HasQuit; i++)
			{
				if (condition()) return true;
				RunFrame();
			}
			return condition();
		}

		/// Runs frames for the given unscaled seconds.
		public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / FrameTime)); }

		public static void RunFrame()
		{
			if (HasQuit) return;
			Time.Advance(FrameTime);
			List<MonoBehaviour> live = Live();
			// Start comes in the order the scripts woke, as Unity queues them.
			List<MonoBehaviour> starting = live.FindAll(mb => !mb.started);
			starting.Sort((a, b) => a.wakeOrder.CompareTo(b.wakeOrder));
			foreach (MonoBehaviour mb in starting)
			{
				if (mb.started || !Alive(mb)) continue;
				mb.started = true;
				Call(mb, "Start", null);
			}
			foreach (MonoBehaviour mb in live) if (mb.started && Alive(mb)) Call(mb, "FixedUpdate", null);
			foreach (MonoBehaviour mb in live) if (mb.started && Alive(mb)) Call(mb, "Update", null);
			// As in Unity, coroutines and invokes go on while a script is disabled, not while its object is inactive.
			foreach (MonoBehaviour mb in Live(true))
			{
				mb.RunCoroutines();
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) mb.RunInvokes();
			}
			foreach (MonoBehaviour mb in live) if (mb.started && Alive(mb)) Call(mb, "LateUpdate", null);
			EndOfFrame();
		}

		/// Sends OnApplicationPause to every live script, as the device does on suspend and resume.
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Live()) Call(mb, "OnApplicationPause", paused);
		}

		/// Ends the player loop: OnApplicationQuit to every live script.
		public static void Quit()
		{
			if (HasQuit) return;
			foreach (MonoBehaviour mb in Live()) Call(mb, "OnApplicationQuit", null);
			HasQuit = true;
		}

		private static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
			{
				if (d.Value > Time.time) continue;
				destroyQueue.Remove(d);
				DestroyNow(d.Key);
			}
			Input.EndFrame();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in scene.ToArray())
				{
					if (go.transform.parent == null && !go.keptOnLoad && !go.destroyed) DestroyGameObject(go, true);
				}
				Application.loadedLevelNameValue = level;
				Application.loadedLevelValue = LevelIndex(level);
				Time.timeSinceLevelLoadValue = 0f;
				Debug.Log("Loaded level " + level);
				foreach (MonoBehaviour mb in Live()) Call(mb, "OnLevelWasLoaded", Application.loadedLevelValue);
				LevelLoaded?.Invoke(level);
			}
		}

		private static int LevelIndex(string level)
		{
			if (!levelIndices.TryGetValue(level, out int i))
			{
				i = levelIndices.Count;
				levelIndices[level] = i;
			}
			return i;
		}

		internal static void LoadLevel(string level) { pendingLevel = level; }

		internal static bool IsLoadingLevel { get { return pendingLevel != null; } }

		private static bool Alive(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabledValue && mb.gameObject != null && !mb.gameObject.destroyed && mb.gameObject.activeInHierarchy;
		}

		private static List<MonoBehaviour> Live(bool includeDisabled = false)
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject go in scene.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (c is MonoBehaviour mb && mb.awakened && (Alive(mb) || (includeDisabled && !mb.destroyed))) live.Add(mb);
				}
			}
			return live;
		}

		internal static IEnumerable<GameObject> SceneObjects() { return scene.Where(g => !g.destroyed).ToArray(); }

		internal static void Register(GameObject go) { scene.Add(go); }

		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.gameObject;
			if (go.isAsset || !go.activeInHierarchy || !(c is MonoBehaviour mb)) return;
			Wake(mb);
		}

		private static void Wake(MonoBehaviour mb)
		{
			if (!mb.awakened)
			{
				mb.awakened = true;
				Call(mb, "Awake", null);
				// Start is queued once the script is enabled, after its Awake: one made during this Awake starts first.
				mb.wakeOrder = ++wakeCount;
			}
			if (mb.enabledValue && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null);
		}

		/// Wakes every script of a new hierarchy (a clone) once it stands whole.
		internal static void WakeHierarchy(GameObject root)
		{
			foreach (Component c in root.GetComponentsInChildren(typeof(MonoBehaviour), false))
			{
				if (!c.destroyed && c.gameObject.activeInHierarchy) Wake((MonoBehaviour)c);
			}
		}

		/// Gives the object and its descendants their OnEnable/OnDisable calls after its active state in the hierarchy changed.
		internal static void ActiveStateFrom(GameObject go, bool was)
		{
			if (go.isAsset) return;
			bool now = go.activeInHierarchy;
			if (was == now) return;
			Visit(go.transform, was, now);
		}

		private static void Visit(Transform t, bool was, bool now)
		{
			GameObject go = t.gameObject;
			ApplyActive(go, was, now);
			foreach (Transform c in t.children.ToArray())
			{
				if (c.gameObject.activeSelfValue) Visit(c, was, now);
			}
		}

		internal static void ApplyActive(GameObject go, bool was, bool now)
		{
			if (go.isAsset || was == now) return;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb)) continue;
				if (now) Wake(mb);
				else if (mb.awakened && mb.enabledValue)
				{
					mb.StopAllCoroutines();
					Call(mb, "OnDisable", null);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
			if (mb.enabledValue) Wake(mb);
			else if (mb.awakened) Call(mb, "OnDisable", null);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null)) return;
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go) DestroyGameObject(go, true);
			else if (obj is Transform t) DestroyGameObject(t.gameObject, true);
			else if (obj is Component c) DestroyComponent(c, true);
			else obj.destroyed = true;
		}

		private static void DestroyGameObject(GameObject go, bool calls)
		{
			if (go.destroyed) return;
			foreach (Transform child in go.transform.children.ToArray()) DestroyGameObject(child.gameObject, calls);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c, calls);
			if (go.transform.parent != null && !go.transform.parent.destroyed) go.transform.parent.children.Remove(go.transform);
			go.destroyed = true;
			scene.Remove(go);
		}

		private static void DestroyComponent(Component c, bool calls)
		{
			if (c.destroyed) return;
			if (calls && c is MonoBehaviour mb && mb.awakened && !c.gameObject.isAsset)
			{
				if (mb.enabledValue && c.gameObject.activeInHierarchy) Call(mb, "OnDisable", null);
				Call(mb, "OnDestroy", null);
			}
			if (c is MonoBehaviour m) m.coroutines.Clear();
			c.destroyed = true;
			if (!(c is Transform)) c.gameObject.components.Remove(c);
		}

		/// Calls a script's message method by name (any access, with or without its one argument); true when it has one.
		internal static bool Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			try
			{
				object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
				object result = m.Invoke(mb, args);
				if (result is IEnumerator routine) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1)
					.OrderBy(m => m.GetParameters().Length)
					.FirstOrDefault();
			}
			methods[key] = found;
			return found;
		}

		/// Finds a type by its name in the loaded assemblies (the scripts, the engine and the plug-ins).
		public static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}
	}

	public static class Time
	{
		internal static float timeSinceLevelLoadValue;

		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float unscaledDeltaTime { get; private set; }
		public static float timeSinceLevelLoad { get { return timeSinceLevelLoadValue; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float frame)
		{
			frameCount++;
			unscaledDeltaTime = frame;
			deltaTime = frame * timeScale;
			time += deltaTime;
			timeSinceLevelLoadValue += deltaTime;
		}

		internal static void Reset()
		{
			deltaTime = 0;
			time = 0;
			timeScale = 1f;
			unscaledDeltaTime = 0;
			timeSinceLevelLoadValue = 0;
			frameCount = 0;
		}
	}
}
