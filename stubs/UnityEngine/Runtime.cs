// Stand-in for the Unity engine: time, input, screen, application, random numbers, logging, PlayerPrefs,
// render settings and physics rays. The host sets the input and the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1;
		public static float realtimeSinceStartup;
		public static int frameCount;
		internal static void Reset() { time = 0; deltaTime = 0; timeScale = 1; realtimeSinceStartup = 0; frameCount = 0; }
		internal static void Advance(float step)
		{
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
			frameCount++;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, LeftArrow, RightArrow, Menu
	}

	public static class Input
	{
		private static Vector3 s_vMouse, s_vNextMouse;
		private static bool s_bButton, s_bNextButton, s_bLastButton;
		private static HashSet<KeyCode> s_setKey = new HashSet<KeyCode>(), s_setNextKey = new HashSet<KeyCode>(), s_setLastKey = new HashSet<KeyCode>();

		internal static void Reset()
		{
			s_vMouse = s_vNextMouse = Vector3.zero;
			s_bButton = s_bNextButton = s_bLastButton = false;
			s_setKey.Clear(); s_setNextKey.Clear(); s_setLastKey.Clear();
		}

		/// <summary>Host: where the mouse is and whether its button is held from the next frame on.</summary>
		public static void SetMouse(Vector3 position, bool pressed) { s_vNextMouse = position; s_bNextButton = pressed; }
		/// <summary>Host: holds or lets go of a key from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool pressed) { if(pressed) s_setNextKey.Add(key); else s_setNextKey.Remove(key); }

		internal static void BeginFrame()
		{
			s_bLastButton = s_bButton;
			s_bButton = s_bNextButton;
			s_vMouse = s_vNextMouse;
			s_setLastKey = new HashSet<KeyCode>(s_setKey);
			s_setKey = new HashSet<KeyCode>(s_setNextKey);
		}

		public static Vector3 mousePosition { get { return s_vMouse; } }
		/// <summary>
		/// Only button 0 is tracked, so any other button always reads as not held, unlike Unity,
		/// which also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_bButton; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_bButton && !s_bLastButton; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_bButton && s_bLastButton; }
		public static bool GetKey(KeyCode key) { return s_setKey.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_setKey.Contains(key) && !s_setLastKey.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_setKey.Contains(key) && s_setLastKey.Contains(key); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed starting sizes in this stub, while Unity's Screen.width and height are read-only
		/// and follow the real window.
		/// </summary>
		public static int width = 960;
		public static int height = 640;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		internal static string s_strLevel = "";
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get { return s_strLevel; } }
		internal static void Reset() { s_strLevel = ""; }
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static AsyncOperation LoadLevelAsync(string name) { Engine.RequestLevel(name); return new AsyncOperation(); }
		public static void Quit() { Engine.Report("quit"); Engine.Quit(); }
		/// <summary>
		/// Passes the address to Engine.Report and opens nothing itself, unlike Unity, which opens
		/// the URL.
		/// </summary>
		public static void OpenURL(string url) { Engine.Report("open " + url); }
	}

	public static class Random
	{
		private static System.Random s_random = new System.Random();
		public static int seed { set { s_random = new System.Random(value); } }
		/// <summary>
		/// NextDouble never gives 1, so value and the float Range never reach their upper end here,
		/// while Unity includes it.
		/// </summary>
		public static float value { get { return (float)s_random.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
		public static float RandomRange(float min, float max) { return Range(min, max); }
		public static int RandomRange(int min, int max) { return Range(min, max); }
	}

	public static class Debug
	{
		/// <summary>Set by the host or a test to see the game's own log lines on standard error.</summary>
		public static bool verbose;
		/// <summary>
		/// Log and LogWarning print nothing unless verbose is set, while errors and exceptions
		/// always print; Unity writes all four to its log.
		/// </summary>
		public static void Log(object message) { if(verbose) Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { if(verbose) Console.Error.WriteLine("warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("exception: " + e); }
	}

	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = Color.grey;
		public static float fogDensity = 0.01f;
		public static float fogStartDistance;
		public static float fogEndDistance = 300;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Color ambientLight = Color.grey;
	}

	/// <summary>Kept in a file in the data folder the host or the test chose, written on every change.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> s_dic = new Dictionary<string, string>();
		private static string s_strFile;

		internal static void Open(string folder)
		{
			s_dic.Clear();
			s_strFile = null;
			if(folder == null) return;
			Directory.CreateDirectory(folder);
			s_strFile = Path.Combine(folder, "PlayerPrefs.txt");
			if(!File.Exists(s_strFile)) return;
			foreach(string line in File.ReadAllLines(s_strFile))
			{
				int i = line.IndexOf('\t');
				if(i > 0) s_dic[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
			}
		}
		private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		private static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		public static void Save()
		{
			if(s_strFile == null) return;
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, string> pair in s_dic) lines.Add(Escape(pair.Key) + "\t" + Escape(pair.Value));
			File.WriteAllLines(s_strFile, lines);
		}
		private static void Set(string key, string value) { s_dic[key] = value; Save(); }

		public static bool HasKey(string key) { return s_dic.ContainsKey(key); }
		public static void DeleteKey(string key) { s_dic.Remove(key); Save(); }
		public static void DeleteAll() { s_dic.Clear(); Save(); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		/// <summary>
		/// Values are kept as untyped text, so a key saved with SetFloat(2.7) reads back here as 2,
		/// and GetString gives the digits of a number; Unity keeps the type and gives the default
		/// on a mismatch.
		/// </summary>
		public static int GetInt(string key, int defaultValue = 0)
		{
			string s; int i; float f;
			if(!s_dic.TryGetValue(key, out s)) return defaultValue;
			if(int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? (int)f : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0)
		{
			string s; float f;
			if(!s_dic.TryGetValue(key, out s)) return defaultValue;
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			string s;
			return s_dic.TryGetValue(key, out s) ? s : defaultValue;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.GetComponent<Rigidbody>(); } }
	}

	/// <summary>Rays against the enabled colliders of active objects, as boxes or spheres in world space.</summary>
	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity); }
		/// <summary>
		/// The hits are sorted nearest first in this stub; Unity leaves the order of RaycastAll's
		/// results undefined.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			List<RaycastHit> list = new List<RaycastHit>();
			foreach(GameObject obj in Engine.SceneObjects())
			{
				if(!obj.activeInHierarchy) continue;
				foreach(Component c in obj.m_listComponent)
				{
					Collider col = c as Collider;
					if(col == null || !col.enabled || col.m_bDestroyed) continue;
					float t = col.Intersect(ray);
					if(t < 0 || t > distance) continue;
					RaycastHit hit = new RaycastHit();
					hit.collider = col;
					hit.distance = t;
					hit.point = ray.GetPoint(t);
					list.Add(hit);
				}
			}
			list.Sort((a, b) => a.distance.CompareTo(b.distance));
			return list.ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return RaycastAll(new Ray(origin, direction), distance); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			RaycastHit[] arr = RaycastAll(ray, distance);
			hitInfo = arr.Length > 0 ? arr[0] : new RaycastHit();
			return arr.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance);
		}
	}
}
