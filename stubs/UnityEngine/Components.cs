// Stand-in for the Unity engine's rendering, physics, audio and animation components: they hold state only; physics casts test colliders' bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] private Material[] materials_ = new Material[0];
		[NonSerialized] private bool ownMaterial;

		public Material sharedMaterial
		{
			get { return materials_.Length > 0 ? materials_[0] : null; }
			set { materials_ = new[] { value }; ownMaterial = false; }
		}

		/// As in Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!ownMaterial && sharedMaterial != null)
				{
					materials_[0] = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
					ownMaterial = true;
				}
				return sharedMaterial;
			}
			set { materials_ = new[] { value }; ownMaterial = true; }
		}

		public Material[] materials { get { return (Material[])materials_.Clone(); } set { materials_ = (Material[])value.Clone(); ownMaterial = true; } }

		/// A unit box around the object, scaled and turned as it is.
		public Bounds bounds { get { return Collider.WorldBox(transform, Vector3.zero, Vector3.one); } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int subMeshCount = 1;

		/// <summary>
		/// Unlike Unity, only vertices and uv are concatenated: no instance transform is applied,
		/// triangles are not combined, and both flags and subMeshIndex are ignored.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			List<Vector3> v = new List<Vector3>();
			List<Vector2> u = new List<Vector2>();
			foreach (CombineInstance c in combine)
			{
				if (c.mesh == null) continue;
				v.AddRange(c.mesh.vertices);
				u.AddRange(c.mesh.uv);
			}
			vertices = v.ToArray();
			uv = u.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public PhysicMaterial material;
		public PhysicMaterial sharedMaterial;
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
		/// <summary>
		/// A unit box scaled and turned with the transform, unlike Unity, where a collider's bounds
		/// come from its shape.
		/// </summary>
		public virtual Bounds bounds { get { return WorldBox(transform, Vector3.zero, Vector3.one); } }

		/// The world-space box around a local box of the transform, as Unity gives a turned collider's bounds.
		internal static Bounds WorldBox(Transform t, Vector3 localCenter, Vector3 localSize)
		{
			Vector3 half = Vector3.Scale(t.lossyScale, localSize) * 0.5f;
			Quaternion r = t.rotation;
			Vector3 ax = r * new Vector3(half.x, 0, 0), ay = r * new Vector3(0, half.y, 0), az = r * new Vector3(0, 0, half.z);
			Vector3 extents = new Vector3(
				Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
				Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(t.TransformPoint(localCenter), extents * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }

		public override Bounds bounds
		{
			get { return WorldBox(transform, center, size); }
		}
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	/// Physics does not simulate: a rigidbody holds its values.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyInterpolation interpolation;
		public RigidbodyConstraints constraints;

		/// <summary>
		/// Empty here; Unity applies the force to the body.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { }
	}

	/// Physics does not simulate: casts test the ray against the world bounds of the enabled colliders of
	/// active objects on the mask's layers, nearest first.
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			RaycastHit[] hits = SphereCastAll(ray, 0f, distance, layerMask);
			hit = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		/// Each collider's bounds grown by the radius.
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				b.extents += Vector3.one * radius;
				float d = Entry(ray, b);
				if (d <= distance) hits.Add(new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		/// How far along the ray it enters the box (0 from inside), or infinity where it misses.
		private static float Entry(Ray ray, Bounds b)
		{
			// A ray that starts inside a box hits it at 0, unlike Unity, whose raycasts do not
			// detect a collider the ray starts inside.
			float near = 0f, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], dir = ray.direction[i];
				if (dir == 0f)
				{
					if (o < b.min[i] || o > b.max[i]) return float.PositiveInfinity;
					continue;
				}
				float t1 = (b.min[i] - o) / dir, t2 = (b.max[i] - o) / dir;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far ? near : float.PositiveInfinity;
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public bool orthographic;
		public Color backgroundColor;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		/// <summary>
		/// A perspective camera maps as an orthographic one of half-height 5, unlike Unity, where
		/// the screen maps through the perspective frustum.
		/// </summary>
		private float HalfHeight { get { return orthographic ? orthographicSize : 5f; } }

		/// An orthographic mapping of the screen onto the plane in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = HalfHeight, w = h * Screen.width / Screen.height;
			Vector3 local = new Vector3((p.x / Screen.width * 2f - 1f) * w, (p.y / Screen.height * 2f - 1f) * h, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward); }
	}

	public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

	public class AudioListener : Behaviour
	{
		public AudioVelocityUpdateMode velocityUpdateMode;
	}

	/// Audio holds state only: a clip plays for its length, which is 0 for the blank clips.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		private bool playing;
		private bool paused;
		private float startedAt;

		/// <summary>
		/// Setting time is ignored here; Unity seeks the clip to that time.
		/// </summary>
		public float time { get { return playing ? Time.time - startedAt : 0f; } set { } }
		public int timeSamples { get; set; }

		public bool isPlaying
		{
			get
			{
				if (playing && !paused && !loop && (clip == null || Time.time - startedAt >= clip.length)) playing = false;
				return playing && !paused;
			}
		}

		public void Play() { playing = true; paused = false; startedAt = Time.time; }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing) paused = true; }
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	/// Animation holds state only.
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public WrapMode wrapMode;
		private readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		private string playingName;

		public bool isPlaying { get { return playingName != null; } }

		public bool IsPlaying(string name) { return playingName == name; }

		/// <summary>
		/// Play always returns true and the name stays playing until Stop, unlike Unity, where Play
		/// fails without the clip and a clip that does not loop ends by itself.
		/// </summary>
		public bool Play() { playingName = clip != null ? clip.name : ""; return true; }
		public bool Play(string name) { playingName = name; return true; }
		public void Blend(string name, float targetWeight = 1f, float fadeLength = 0.3f) { Play(name); }
		public void Stop() { playingName = null; }
		public void Stop(string name) { if (playingName == name) playingName = null; }
		public void AddClip(AnimationClip c, string name) { clips[name] = c; }
	}
}
