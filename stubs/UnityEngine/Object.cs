// Stand-in for the Unity engine: objects, game objects, components and scripts (run headless).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_bDestroyed;
		private string m_strName = "";

		public virtual string name { get { return m_strName; } set { m_strName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool bNullA = (object)a == null || a.m_bDestroyed;
			bool bNullB = (object)b == null || b.m_bDestroyed;
			if(bNullA || bNullB) return bNullA && bNullB;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && this == null); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public int GetInstanceID() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { if(obj != null) Engine.ScheduleDestroy(obj, Time.time + t); }
		public static void DestroyImmediate(Object obj) { if(obj != null) Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject obj = target is Component ? ((Component)target).gameObject : target as GameObject;
			if(obj == null) return;
			// A level file's top object holds the scene's root objects: one kept leaves it, as it stands alone in Unity.
			Transform t = obj.transform;
			while(t.parent != null && t.parent.parent != null) t = t.parent;
			t.parent = null;
			t.gameObject.m_bKeep = true;
		}
		public static Object FindObjectOfType(Type type)
		{
			foreach(GameObject obj in Engine.SceneObjects())
			{
				if(!obj.activeInHierarchy) continue;
				foreach(Component c in obj.m_listComponent)
					if(type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach(GameObject obj in Engine.SceneObjects())
				if(obj.activeInHierarchy)
					foreach(Component c in obj.m_listComponent)
						if(type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal List<Component> m_listComponent = new List<Component>();
		internal bool m_bActive = true;
		internal bool m_bKeep;
		internal bool m_bAsset;
		private Transform m_transform;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach(Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool bAsset)
		{
			this.name = name;
			m_bAsset = bAsset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_listComponent.Add(m_transform);
			if(!bAsset) Engine.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_transform; } }
		public bool activeSelf { get { return m_bActive; } }
		public bool activeInHierarchy
		{
			get
			{
				if(m_bDestroyed || !m_bActive) return false;
				Transform parent = m_transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if(m_bActive == value) return;
			bool bWas = activeInHierarchy;
			m_bActive = value;
			Engine.ActiveChanged(this, bWas);
		}
		public void SetActiveRecursively(bool value)
		{
			foreach(Transform t in m_transform) t.gameObject.SetActiveRecursively(value);
			SetActive(value);
		}
		public bool CompareTag(string strTag) { return tag == strTag; }

		public Component AddComponent(Type type) { return Engine.AddComponent(this, type, true); }
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>
		/// Unlike Unity, where GetComponent only looks and gives null when nothing matches, this
		/// can add a component, so the renderer, audio and similar shortcuts below can hand back a
		/// fresh blank one.
		/// </summary>
		public Component GetComponent(Type type)
		{
			foreach(Component c in m_listComponent)
				if(type.IsInstanceOfType(c) && !c.m_bDestroyed) return c;
			// The scenes are not written: an engine component that the code expects is made blank.
			if(Engine.IsEngineComponent(type)) return Engine.AddComponent(this, Engine.ConcreteType(type), true);
			return null;
		}
		public Component GetComponent(string type) { Type t = Engine.FindType(type); return t == null ? null : GetComponent(t); }
		public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }
		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach(Component c in m_listComponent) if(type.IsInstanceOfType(c) && !c.m_bDestroyed) list.Add(c);
			return list.ToArray();
		}
		public T[] GetComponents<T>() where T : Component { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c); }
		public Component GetComponentInChildren(Type type)
		{
			Component[] arr = GetComponentsInChildren(type, false);
			return arr.Length > 0 ? arr[0] : null;
		}
		public T GetComponentInChildren<T>() where T : Component { return GetComponentInChildren(typeof(T)) as T; }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			Collect(type, includeInactive, list);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
		}
		private void Collect(Type type, bool includeInactive, List<Component> list)
		{
			if(!includeInactive && !m_bAsset && !activeInHierarchy) return;
			foreach(Component c in m_listComponent) if(type.IsInstanceOfType(c) && !c.m_bDestroyed) list.Add(c);
			foreach(Transform t in m_transform) t.gameObject.Collect(type, includeInactive, list);
		}

		public void SendMessage(string methodName) { Engine.Send(this, methodName, null, false); }
		public void SendMessage(string methodName, object value) { Engine.Send(this, methodName, value, true); }
		/// <summary>
		/// The options argument is not passed on here or in the next overload, so RequireReceiver
		/// and DontRequireReceiver act alike in this stub; in Unity, RequireReceiver makes a
		/// missing receiver an error.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(this, methodName, value, true); }
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.Send(this, methodName, null, false); }
		public void BroadcastMessage(string methodName, object value = null)
		{
			Engine.Send(this, methodName, value, value != null);
			foreach(Transform t in m_transform) t.gameObject.BroadcastMessage(methodName, value);
		}

		public static GameObject Find(string name)
		{
			foreach(GameObject obj in Engine.SceneObjects())
			{
				if(!obj.activeInHierarchy) continue;
				if(name.Contains("/"))
				{
					string strPath = name.TrimStart('/');
					int i = strPath.IndexOf('/');
					if(obj.transform.parent == null && obj.name == strPath.Substring(0, i))
					{
						Transform t = obj.transform.Find(strPath.Substring(i + 1), false);
						if(t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				}
				else if(obj.name == name) return obj;
			}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach(GameObject obj in Engine.SceneObjects()) if(obj.activeInHierarchy && obj.tag == tag) list.Add(obj);
			return list.ToArray();
		}
		public static GameObject FindWithTag(string tag)
		{
			GameObject[] arr = FindGameObjectsWithTag(tag);
			return arr.Length > 0 ? arr[0] : null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public bool active { get { return m_gameObject.active; } set { m_gameObject.active = value; } }
		public bool CompareTag(string strTag) { return m_gameObject.CompareTag(strTag); }

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
		public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return m_gameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_gameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null) { m_gameObject.BroadcastMessage(methodName, value); }

		public Renderer renderer { get { return m_gameObject.renderer; } }
		public AudioSource audio { get { return m_gameObject.audio; } }
		public Animation animation { get { return m_gameObject.animation; } }
		public Collider collider { get { return m_gameObject.collider; } }
		public Camera camera { get { return m_gameObject.camera; } }
		public Rigidbody rigidbody { get { return m_gameObject.rigidbody; } }
		public Light light { get { return m_gameObject.light; } }
		public ParticleSystem particleSystem { get { return m_gameObject.particleSystem; } }
	}

	public class Behaviour : Component
	{
		private bool m_bEnabled = true;
		internal void SetEnabledSilently(bool value) { m_bEnabled = value; }
		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if(m_bEnabled == value) return;
				m_bEnabled = value;
				if(this is MonoBehaviour && m_gameObject != null && m_gameObject.activeInHierarchy && ((MonoBehaviour)this).m_bAwake)
					Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwake;
		internal bool m_bStarted;
		internal List<Coroutine> m_listRoutine = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			return Engine.StartRoutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}
		public void StopCoroutine(string methodName)
		{
			foreach(Coroutine c in m_listRoutine) if(c.m_strName == methodName) c.m_bDone = true;
		}
		public void StopCoroutine(Coroutine routine) { if(routine != null) routine.m_bDone = true; }
		public void StopAllCoroutines() { foreach(Coroutine c in m_listRoutine) c.m_bDone = true; }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;
		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal string m_strName;
		internal bool m_bDone;
		internal object m_wait;
		internal float m_fWaitUntil;
	}
	/// <summary>
	/// isDone and progress are fixed at true and 1 in this stub, while in Unity they follow the
	/// load as it runs.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
