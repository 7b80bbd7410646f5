// Stand-in for the Unity engine: the built-in components. Nothing is drawn or heard; each keeps its state
// so the host and the tests can read it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public int renderQueue = 2000;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; renderQueue = source.renderQueue; }
	}
	public class Texture : Object { }
	public class TextAsset : Object
	{
		public string text = "";
	}
	public class AudioClip : Object
	{
		public float length = 1;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		private Material[] m_arrMaterial = new Material[] { new Material() };
		/// <summary>
		/// Unlike Unity, where reading material gives the renderer its own copy of the shared
		/// material, this stub returns the one stored object, so material and sharedMaterial are
		/// the same and a change through either shows in both.
		/// </summary>
		public Material material
		{
			get { if(m_arrMaterial.Length == 0) m_arrMaterial = new Material[] { new Material() }; return m_arrMaterial[0]; }
			set { if(m_arrMaterial.Length == 0) m_arrMaterial = new Material[1]; m_arrMaterial[0] = value; }
		}
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return m_arrMaterial; } set { m_arrMaterial = value ?? new Material[0]; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
	}

	public class ParticleSystem : Component
	{
		public int particleCount;
		public bool isPlaying;
		public void Emit(int count) { particleCount += count; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	/// <summary>Unity's legacy particles: an emitter's particles live up to maxEnergy seconds, and an animator with
	/// autodestruct destroys its object once they have died (the engine does it maxEnergy seconds after the object is made).</summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minEnergy = 3;
		public float maxEnergy = 3;
	}
	public class ParticleAnimator : Component
	{
		public bool autodestruct;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>Distance along the ray to where it enters this collider, or -1.</summary>
		internal virtual float Intersect(Ray ray) { return -1; }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override float Intersect(Ray ray)
		{
			// The ray in the box's own space (scale included), then the slab test.
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			float[] arrO = { o.x, o.y, o.z }, arrD = { d.x, d.y, d.z }, arrH = { size.x / 2, size.y / 2, size.z / 2 };
			for(int i = 0; i < 3; ++i)
			{
				float h = Mathf.Abs(arrH[i]);
				if(Mathf.Abs(arrD[i]) < 1e-9f)
				{
					if(arrO[i] < -h || arrO[i] > h) return -1;
					continue;
				}
				float t1 = (-h - arrO[i]) / arrD[i], t2 = (h - arrO[i]) / arrD[i];
				tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
				tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
			}
			if(tMax < 0 || tMin > tMax) return -1;
			return Mathf.Max(tMin, 0);
		}
	}
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override float Intersect(Ray ray)
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			Vector3 oc = ray.origin - transform.TransformPoint(center);
			float b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - r * r;
			float disc = b * b - c;
			if(disc < 0) return -1;
			float t = -b - Mathf.Sqrt(disc);
			if(t < 0) t = -b + Mathf.Sqrt(disc);
			return t < 0 ? -1 : (c < 0 ? 0 : t);
		}
	}

	/// <summary>
	/// Unlike Unity's capsule, this one is ray-tested as a sphere of the inherited radius, and
	/// height plays no part in a hit.
	/// </summary>
	public class CapsuleCollider : SphereCollider
	{
		public float height = 2;
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 velocity;
		public float mass = 1;
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// The mode is ignored and the whole force divided by mass goes straight into velocity at
		/// once, whereas in Unity the mode decides how force and mass act and a Force is spread
		/// over the physics step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { if(!isKinematic) velocity += force / mass; }
	}

	/// <summary>The master volume: while it is 0 a played sound reports nothing.</summary>
	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool isPlaying;
		public void Play()
		{
			isPlaying = true;
			PlayOneShot(clip);
		}
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { if(AudioListener.volume > 0) Engine.Report("sound " + (clip != null ? clip.name : gameObject.name)); }
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationState
	{
		public string name;
		public float speed = 1;
		public float time;
		public float length = 1;
		public float weight;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		internal float m_fStart = -1;
		public float normalizedTime { get { return length == 0 ? 0 : time / length; } set { time = value * length; } }
	}

	/// <summary>No clips are in the repository: every clip name has a state, one second long.</summary>
	public class Animation : Behaviour
	{
		private Dictionary<string, AnimationState> m_dicState = new Dictionary<string, AnimationState>();
		public WrapMode wrapMode;
		public bool playAutomatically = true;
		public string current;

		/// <summary>
		/// An unknown clip name makes a new one-second state here, where Unity gives null.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if(!m_dicState.TryGetValue(name, out state))
				{
					state = new AnimationState();
					state.name = name;
					m_dicState[name] = state;
				}
				return state;
			}
		}
		public bool Play() { return current != null && Play(current); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			AnimationState state = this[name];
			current = name;
			state.m_fStart = Time.time;
			state.time = 0;
			state.enabled = true;
			return true;
		}
		/// <summary>
		/// Unlike Unity, the fade length is ignored and the clip starts at once, with no blending.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name); }
		public void Stop() { current = null; }
		public void Stop(string name) { if(current == name) current = null; }
		public bool IsPlaying(string name)
		{
			if(current != name) return false;
			AnimationState state = this[name];
			WrapMode mode = state.wrapMode != WrapMode.Default ? state.wrapMode : wrapMode;
			if(mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
			return (Time.time - state.m_fStart) * Mathf.Abs(state.speed) < state.length;
		}
		public bool isPlaying { get { return current != null && IsPlaying(current); } }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public float depth;

		public static Camera main
		{
			get
			{
				foreach(GameObject obj in Engine.SceneObjects())
					if(obj.activeInHierarchy && obj.tag == "MainCamera")
						foreach(Component c in obj.m_listComponent)
							if(c is Camera && ((Camera)c).enabled) return (Camera)c;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = position.x / Screen.width * 2 - 1, y = position.y / Screen.height * 2 - 1;
			Quaternion q = transform.rotation;
			if(orthographic)
			{
				Vector3 o = transform.position + q * new Vector3(x * orthographicSize * aspect, y * orthographicSize, 0);
				return new Ray(o, q * Vector3.forward);
			}
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 d = q * new Vector3(x * h * aspect, y * h, 1);
			return new Ray(transform.position + d.normalized * nearClipPlane, d);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x, y;
			if(orthographic) { x = v.x / (orthographicSize * aspect); y = v.y / orthographicSize; }
			else
			{
				float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				x = v.x / (v.z * h * aspect); y = v.y / (v.z * h);
			}
			return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, v.z);
		}
	}
}
