// Stand-in for the Unity engine: the player loop (life cycle, messages, coroutines, destroy, level loading).
// Only the host and the tests call Engine; the game's scripts see the Unity API alone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private static List<GameObject> s_listObject = new List<GameObject>();
		private static List<KeyValuePair<Object, float>> s_listDestroy = new List<KeyValuePair<Object, float>>();
		private static List<Coroutine> s_listRoutine = new List<Coroutine>();
		private static List<Invocation> s_listInvoke = new List<Invocation>();
		private static Dictionary<string, Type> s_dicType = new Dictionary<string, Type>();
		private static string s_strPendingLevel;

		/// <summary>What the stand-ins reported since the last Drain (a sound started, a dialog shown ...).</summary>
		public static List<string> Reports = new List<string>();
		public static bool QuitRequested;
		private static bool s_bQuitSent;
		public static float FrameTime = 1.0f / 30.0f;

		private class Invocation
		{
			public MonoBehaviour m_owner;
			public string m_strName;
			public float m_fTime;
			public float m_fRepeat;
		}

		/// <summary>Forgets every object and starts a fresh engine with PlayerPrefs kept in the folder given.</summary>
		public static void Reset(string dataFolder)
		{
			foreach(GameObject obj in s_listObject.ToArray()) obj.m_bDestroyed = true;
			s_listObject.Clear();
			s_listDestroy.Clear();
			s_listRoutine.Clear();
			s_listInvoke.Clear();
			s_strPendingLevel = null;
			Reports.Clear();
			QuitRequested = s_bQuitSent = false;
			AudioListener.volume = 1;
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			Application.Reset();
			RenderSettings.fog = false;
			PlayerPrefs.Open(dataFolder);
			RestoreStatics();
		}

		private static List<KeyValuePair<FieldInfo, object>> s_listStatic;

		/// <summary>A new run starts the scripts' static fields from their first values, as a new process would.</summary>
		private static void RestoreStatics()
		{
			if(s_listStatic == null)
			{
				s_listStatic = new List<KeyValuePair<FieldInfo, object>>();
				foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					if(a == typeof(Engine).Assembly || !Array.Exists(a.GetReferencedAssemblies(), n => n.Name == "UnityEngine")) continue;
					foreach(Type t in SafeTypes(a))
					{
						if(t.IsGenericTypeDefinition) continue;
						System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
						foreach(FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if(!f.IsLiteral && !f.IsInitOnly) s_listStatic.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
					}
				}
			}
			foreach(KeyValuePair<FieldInfo, object> pair in s_listStatic)
				pair.Key.SetValue(null, pair.Value is Array ? ((Array)pair.Value).Clone() : pair.Value);
		}

		private static Type[] SafeTypes(Assembly a)
		{
			try { return a.GetTypes(); } catch(ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
		}

		public static void Report(string message) { Reports.Add(message); }

		/// <summary>The application ends, as Unity ends it: OnApplicationQuit to every live script, then PlayerPrefs
		/// written. Once a run; Application.Quit and the host's end call it.</summary>
		public static void Quit()
		{
			if(s_bQuitSent) return;
			s_bQuitSent = QuitRequested = true;
			foreach(MonoBehaviour mb in Scripts()) if(Live(mb)) Call(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>Takes what was reported since the last call.</summary>
		public static List<string> Drain()
		{
			List<string> list = new List<string>(Reports);
			Reports.Clear();
			return list;
		}

		public static void LoadLevelNow(string name)
		{
			s_strPendingLevel = name;
			ChangeLevel();
		}

		internal static void RequestLevel(string name) { s_strPendingLevel = name; }

		internal static void Register(GameObject obj) { s_listObject.Add(obj); }
		internal static List<GameObject> SceneObjects() { return new List<GameObject>(s_listObject); }

		/// <summary>The root objects of the scene, active or not.</summary>
		public static List<GameObject> Roots()
		{
			return s_listObject.FindAll(o => !o.m_bDestroyed && o.transform.parent == null);
		}

		// ---- types and methods -------------------------------------------------------------

		internal static Type FindType(string name)
		{
			Type type;
			if(s_dicType.TryGetValue(name, out type)) return type;
			foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if(type != null && typeof(Component).IsAssignableFrom(type)) break;
				type = null;
			}
			s_dicType[name] = type;
			return type;
		}

		/// <summary>An engine component is anything that is not a game script: what the scenes would hold.</summary>
		internal static bool IsEngineComponent(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !typeof(MonoBehaviour).IsAssignableFrom(type) && type != typeof(Component) && type != typeof(Behaviour);
		}

		internal static Type ConcreteType(Type type)
		{
			if(type == typeof(Renderer)) return typeof(MeshRenderer);
			if(type == typeof(Collider)) return typeof(BoxCollider);
			return type;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			for(Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if(m.Name == name && m.GetParameters().Length <= 1) return m;
			return null;
		}

		// ---- components and life cycle -----------------------------------------------------

		internal static Component AddComponent(GameObject obj, Type type, bool bAwake, bool bRequired = true)
		{
			if(type == null) return null;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = obj;
			obj.m_listComponent.Add(c);
			// As in Unity, a text mesh comes with the renderer that shows it.
			if(bRequired && c is TextMesh && obj.GetComponents(typeof(Renderer)).Length == 0) AddComponent(obj, typeof(MeshRenderer), bAwake);
			if(bAwake) Awake(c);
			return c;
		}

		private static void Awake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if(mb == null || mb.m_bAwake || c.m_gameObject.m_bAsset || !c.m_gameObject.activeInHierarchy) return;
			mb.m_bAwake = true;
			Call(mb, "Awake");
			if(mb.enabled && !mb.m_bDestroyed) Call(mb, "OnEnable");
		}

		internal static void ActiveChanged(GameObject obj, bool bWas)
		{
			if(obj.m_bAsset) return;
			bool bNow = obj.activeInHierarchy;
			if(bWas == bNow) return;
			foreach(Component c in obj.GetComponentsInChildren(typeof(MonoBehaviour), true))
			{
				MonoBehaviour mb = (MonoBehaviour)c;
				if(bNow) { if(!mb.m_bAwake) Awake(mb); else if(mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable"); }
				else if(mb.m_bAwake)
				{
					if(mb.enabled) Call(mb, "OnDisable");
					mb.StopAllCoroutines();
				}
			}
		}

		/// <summary>Calls an engine message (Awake, Start, Update ...) on one script, logging what it throws.</summary>
		internal static object Call(Behaviour b, string name, object arg = null, bool bArg = false)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if(m == null) return null;
			return Invoke(b as MonoBehaviour, m, arg, bArg);
		}

		private static object Invoke(MonoBehaviour mb, MethodInfo m, object arg, bool bArg)
		{
			ParameterInfo[] arrParam = m.GetParameters();
			object[] args = null;
			if(arrParam.Length == 1)
			{
				Type t = arrParam[0].ParameterType;
				object value = bArg ? arg : (arrParam[0].HasDefaultValue ? arrParam[0].DefaultValue : null);
				if(value != null && !t.IsInstanceOfType(value))
				{
					if(t.IsEnum) value = Enum.ToObject(t, Convert.ToInt64(value));
					else if(value is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) value = Convert.ChangeType(value, t);
				}
				else if(value == null && t.IsValueType) value = Activator.CreateInstance(t);
				args = new object[] { value };
			}
			try
			{
				object result = m.Invoke(mb, args);
				if(result is IEnumerator && mb != null) StartRoutine(mb, (IEnumerator)result, null);
				return result;
			}
			catch(TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void Send(GameObject obj, string name, object arg, bool bArg)
		{
			if(obj == null || !obj.activeInHierarchy) return;
			foreach(Component c in obj.m_listComponent.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb == null || mb.m_bDestroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), name);
				if(m != null) Invoke(mb, m, arg, bArg);
			}
		}

		// ---- coroutines and invokes --------------------------------------------------------

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine();
			c.m_owner = owner;
			c.m_strName = name;
			c.m_stack.Push(routine);
			owner.m_listRoutine.Add(c);
			s_listRoutine.Add(c);
			Advance(c);
			return c;
		}

		/// <summary>Runs a coroutine up to its next yield and records what it waits for.</summary>
		private static void Advance(Coroutine c)
		{
			while(!c.m_bDone)
			{
				if(c.m_owner == null || !c.m_owner.gameObject.activeInHierarchy) { Finish(c); return; }
				IEnumerator it = c.m_stack.Peek();
				bool bMore;
				try { bMore = it.MoveNext(); }
				catch(Exception e) { Debug.LogException(e); Finish(c); return; }
				if(!bMore)
				{
					c.m_stack.Pop();
					if(c.m_stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = it.Current;
				if(y is IEnumerator) { c.m_stack.Push((IEnumerator)y); continue; }
				c.m_wait = y;
				if(y is WaitForSeconds) c.m_fWaitUntil = Time.time + ((WaitForSeconds)y).m_fSeconds;
				return;
			}
		}

		private static void Finish(Coroutine c)
		{
			c.m_bDone = true;
			s_listRoutine.Remove(c);
			if(c.m_owner is object) c.m_owner.m_listRoutine.Remove(c);
		}

		private static void RunRoutines(bool bEndOfFrame)
		{
			foreach(Coroutine c in s_listRoutine.ToArray())
			{
				if(c.m_bDone) { Finish(c); continue; }
				object w = c.m_wait;
				if(w is WaitForEndOfFrame != bEndOfFrame) continue;
				if(w is WaitForSeconds && Time.time < c.m_fWaitUntil) continue;
				if(w is Coroutine && !((Coroutine)w).m_bDone) continue;
				Advance(c);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			Invocation i = new Invocation();
			i.m_owner = owner; i.m_strName = name; i.m_fTime = Time.time + time; i.m_fRepeat = repeat;
			s_listInvoke.Add(i);
		}
		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			s_listInvoke.RemoveAll(i => (object)i.m_owner == owner && (name == null || i.m_strName == name));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return s_listInvoke.Exists(i => (object)i.m_owner == owner && i.m_strName == name);
		}

		// ---- clone and destroy -------------------------------------------------------------

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if(original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CopyHierarchy(src, null, map);
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = position ?? src.transform.position;
			copy.transform.localRotation = rotation ?? src.transform.rotation;
			foreach(KeyValuePair<object, object> pair in map)
				if(pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			foreach(Component c in copy.GetComponentsInChildren(typeof(MonoBehaviour), true)) Awake(c);
			foreach(Component c in copy.GetComponentsInChildren(typeof(ParticleAnimator), true))
				if(((ParticleAnimator)c).autodestruct) ScheduleDestroy(c.gameObject, Time.time + c.GetComponent<ParticleEmitter>().maxEnergy);
			return original is Component ? (Object)map[original] : copy;
		}

		private static GameObject CopyHierarchy(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject obj = new GameObject(src.name, false);
			obj.tag = src.tag;
			obj.layer = src.layer;
			obj.m_bActive = src.m_bActive;
			map[src] = obj;
			map[src.transform] = obj.transform;
			obj.transform.SetParentLocal(parent);
			obj.transform.localPosition = src.transform.localPosition;
			obj.transform.localRotation = src.transform.localRotation;
			obj.transform.localScale = src.transform.localScale;
			foreach(Component c in src.m_listComponent)
				if(!(c is Transform) && !c.m_bDestroyed) map[c] = AddComponent(obj, c.GetType(), false, false);
			foreach(Transform t in src.transform) CopyHierarchy(t.gameObject, obj.transform, map);
			return obj;
		}

		/// <summary>Copies what Unity serialises: a script's public and [SerializeField] fields, an engine component's state.</summary>
		private static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			bool bScript = src is MonoBehaviour;
			for(Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(f.IsInitOnly || f.IsNotSerialized) continue;
					if(bScript && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if(bScript && !Serialisable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, !bScript));
				}
			}
			if(src is Behaviour) ((Behaviour)dst).SetEnabledSilently(((Behaviour)src).enabled);
		}

		internal static bool Serialisable(Type t)
		{
			if(t.IsArray) return Serialisable(t.GetElementType());
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialisable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Namespace == "UnityEngine")
				|| typeof(Object).IsAssignableFrom(t) || (t.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly);
		}

		private static object CopyValue(object value, Type type, Dictionary<object, object> map, bool bEngine)
		{
			if(value == null)
				return (!bEngine && type.IsArray) ? Array.CreateInstance(type.GetElementType(), 0) : null;
			object mapped;
			if(map.TryGetValue(value, out mapped)) return mapped;
			if(value is Material) return new Material((Material)value);
			if(value is Array)
			{
				Array a = (Array)((Array)value).Clone();
				for(int i = 0; i < a.Length; ++i) a.SetValue(CopyValue(a.GetValue(i), type.GetElementType(), map, bEngine), i);
				return a;
			}
			if(value is IList && type.IsGenericType && !bEngine)
			{
				IList l = (IList)Activator.CreateInstance(type);
				foreach(object o in (IList)value) l.Add(CopyValue(o, type.GetGenericArguments()[0], map, bEngine));
				return l;
			}
			if(value is ICloneable && !(value is string)) return ((ICloneable)value).Clone();
			return value;
		}

		internal static void ScheduleDestroy(Object obj, float when)
		{
			s_listDestroy.Add(new KeyValuePair<Object, float>(obj, when));
		}

		internal static void DestroyNow(Object obj)
		{
			if(obj == null) return;
			if(obj is GameObject)
			{
				GameObject go = (GameObject)obj;
				foreach(Transform t in go.transform) DestroyNow(t.gameObject);
				foreach(Component c in go.m_listComponent.ToArray()) DestroyComponent(c);
				go.m_bDestroyed = true;
				go.transform.SetParentLocal(null);
				s_listObject.Remove(go);
			}
			else if(obj is Component && !(obj is Transform)) { DestroyComponent((Component)obj); ((Component)obj).m_gameObject.m_listComponent.Remove((Component)obj); }
			else obj.m_bDestroyed = true;
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if(mb != null && mb.m_bAwake && !mb.m_bDestroyed)
			{
				if(mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
				mb.StopAllCoroutines();
				CancelInvoke(mb, null);
			}
			c.m_bDestroyed = true;
		}

		private static void ChangeLevel()
		{
			string name = s_strPendingLevel;
			s_strPendingLevel = null;
			foreach(GameObject obj in Roots()) if(!obj.m_bKeep) DestroyNow(obj);
			Application.s_strLevel = name;
			GameObject level = Object.Instantiate(Resources.Load("Levels/" + name)) as GameObject;
			level.name = name;
		}

		// ---- the frame -------------------------------------------------------------------

		/// <summary>Runs one frame: Start, Update, coroutines, invokes, LateUpdate, rendering messages, destroys, level change.</summary>
		public static void Step()
		{
			Time.Advance(FrameTime);
			Input.BeginFrame();
			List<MonoBehaviour> list = Scripts();
			foreach(MonoBehaviour mb in list)
			{
				if(!Live(mb) || mb.m_bStarted) continue;
				mb.m_bStarted = true;
				Call(mb, "Start");
			}
			foreach(MonoBehaviour mb in list) if(Live(mb) && mb.m_bStarted) Call(mb, "Update");
			RunRoutines(false);
			foreach(Invocation i in s_listInvoke.ToArray())
			{
				if(Time.time < i.m_fTime) continue;
				if(i.m_owner == null) { s_listInvoke.Remove(i); continue; }
				if(i.m_fRepeat < 0) s_listInvoke.Remove(i); else i.m_fTime += Mathf.Max(i.m_fRepeat, FrameTime);
				Call(i.m_owner, i.m_strName);
			}
			foreach(MonoBehaviour mb in list) if(Live(mb) && mb.m_bStarted) Call(mb, "LateUpdate");
			foreach(GameObject obj in SceneObjects())
			{
				Camera cam = null;
				foreach(Component c in obj.m_listComponent) if(c is Camera) cam = (Camera)c;
				if(cam == null || !cam.enabled || !obj.activeInHierarchy) continue;
				Send(obj, "OnPreRender", null, false);
				Send(obj, "OnPostRender", null, false);
			}
			RunRoutines(true);
			foreach(KeyValuePair<Object, float> pair in s_listDestroy.ToArray())
			{
				if(pair.Value > Time.time) continue;
				s_listDestroy.Remove(pair);
				DestroyNow(pair.Key);
			}
			if(s_strPendingLevel != null) ChangeLevel();
		}

		private static bool Live(MonoBehaviour mb)
		{
			return !mb.m_bDestroyed && mb.enabled && mb.m_bAwake && mb.gameObject.activeInHierarchy;
		}

		private static List<MonoBehaviour> Scripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach(GameObject obj in s_listObject)
				foreach(Component c in obj.m_listComponent)
					if(c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}
	}
}
