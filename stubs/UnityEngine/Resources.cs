// Stand-in for the Unity engine: Resources.Load over the Resources/ folder beside the build. Text assets are
// .xml or .txt files; prefabs are .prefab XML files (see DESIGN.md); a path with no file gives a blank
// placeholder (missing art).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace UnityEngine
{
	public static class Resources
	{
		private static Dictionary<string, Object> s_dicAsset = new Dictionary<string, Object>();
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void Reset() { s_dicAsset.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.Name;
			Object asset;
			if(s_dicAsset.TryGetValue(key, out asset)) return asset;
			string file = Path.Combine(root, path);
			string name = Path.GetFileName(path);
			// A sound loaded without a type from the Sounds folder is a clip (cast to AudioClip by its caller).
			if(systemTypeInstance == typeof(AudioClip) || (systemTypeInstance == typeof(Object) && path.StartsWith("Sounds/") && !File.Exists(file + ".prefab"))) asset = new AudioClip();
			else if(File.Exists(file + ".prefab")) asset = ReadPrefab(file + ".prefab");
			else if(File.Exists(file + ".xml") || File.Exists(file + ".txt"))
			{
				TextAsset text = new TextAsset();
				text.text = File.ReadAllText(File.Exists(file + ".xml") ? file + ".xml" : file + ".txt");
				asset = text;
			}
			else if(systemTypeInstance == typeof(Material)) asset = new Material();
			// Missing art loaded without a type from the Textures folder is a texture (cast to Texture by its caller).
			else if(systemTypeInstance == typeof(Texture) || path.StartsWith("Textures/")) asset = new Texture();
			else if(systemTypeInstance == typeof(TextAsset)) return null;
			else asset = new GameObject(name, true);
			if(!systemTypeInstance.IsInstanceOfType(asset)) return null;
			asset.name = name;
			s_dicAsset[key] = asset;
			return asset;
		}
		/// <summary>
		/// Empty here, and the cache of loaded assets is kept; in Unity this frees assets that
		/// nothing refers to and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		// ---- prefab files --------------------------------------------------------------------

		private static GameObject ReadPrefab(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			List<KeyValuePair<Component, XmlAttribute>> listLater = new List<KeyValuePair<Component, XmlAttribute>>();
			GameObject obj = ReadObject(doc.DocumentElement, null, listLater);
			foreach(KeyValuePair<Component, XmlAttribute> pair in listLater) SetMember(pair.Key, pair.Value, obj);
			return obj;
		}

		private static GameObject ReadObject(XmlElement e, Transform parent, List<KeyValuePair<Component, XmlAttribute>> listLater)
		{
			GameObject obj = new GameObject(e.GetAttribute("name"), true);
			obj.transform.SetParentLocal(parent);
			foreach(XmlAttribute a in e.Attributes)
			{
				switch(a.Name)
				{
					case "tag": obj.tag = a.Value; break;
					case "active": obj.m_bActive = bool.Parse(a.Value); break;
					case "position": obj.transform.localPosition = (Vector3)Convert(a.Value, typeof(Vector3)); break;
					case "rotation": obj.transform.localRotation = Quaternion.Euler((Vector3)Convert(a.Value, typeof(Vector3))); break;
					case "scale": obj.transform.localScale = (Vector3)Convert(a.Value, typeof(Vector3)); break;
				}
			}
			foreach(XmlNode node in e.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if(child == null) continue;
				if(child.Name == "GameObject") { ReadObject(child, obj.transform, listLater); continue; }
				Type type = Engine.FindType(child.Name);
				if(type == null) throw new Exception("Unknown component " + child.Name + " in prefab");
				Component c = type == typeof(Transform) ? obj.transform : Engine.AddComponent(obj, type, false);
				if(c is MonoBehaviour) SerialisedDefaults(c);
				foreach(XmlAttribute a in child.Attributes)
				{
					if(a.Value.StartsWith("./")) listLater.Add(new KeyValuePair<Component, XmlAttribute>(c, a));
					else SetMember(c, a, null);
				}
			}
			return obj;
		}

		/// <summary>Unity serialises a script's public arrays and strings as empty, never null.</summary>
		private static void SerialisedDefaults(Component c)
		{
			foreach(FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if(f.GetValue(c) != null) continue;
				if(f.FieldType.IsArray && Engine.Serialisable(f.FieldType)) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if(f.FieldType == typeof(string)) f.SetValue(c, "");
			}
		}

		private static void SetMember(Component c, XmlAttribute a, GameObject prefabRoot)
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			FieldInfo f = c.GetType().GetField(a.Name, flags);
			PropertyInfo p = f == null ? c.GetType().GetProperty(a.Name, flags) : null;
			if(f == null && p == null) throw new Exception("No member " + a.Name + " on " + c.GetType().Name);
			Type type = f != null ? f.FieldType : p.PropertyType;
			object value = Convert(a.Value, type, prefabRoot);
			if(f != null) f.SetValue(c, value); else p.SetValue(c, value);
		}

		/// <summary>Text to a value: numbers, booleans, enums, "x,y,z" vectors, "r,g,b[,a]" colours, asset paths,
		/// "./child/path" for an object inside the same prefab, and arrays separated by ';'.</summary>
		private static object Convert(string text, Type type, GameObject prefabRoot = null)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			if(type.IsArray)
			{
				string[] arrPart = text.Length == 0 ? new string[0] : text.Split(';');
				Array arr = Array.CreateInstance(type.GetElementType(), arrPart.Length);
				for(int i = 0; i < arrPart.Length; ++i) arr.SetValue(Convert(arrPart[i].Trim(), type.GetElementType(), prefabRoot), i);
				return arr;
			}
			if(type == typeof(string)) return text;
			if(type.IsEnum) return Enum.Parse(type, text);
			if(type == typeof(bool)) return bool.Parse(text);
			if(type.IsPrimitive) return System.Convert.ChangeType(text, type, inv);
			if(type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color))
			{
				float[] v = Array.ConvertAll(text.Split(','), s => float.Parse(s, inv));
				if(type == typeof(Color)) return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1);
				if(type == typeof(Vector2)) return new Vector2(v[0], v[1]);
				return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
			}
			if(text.Length == 0) return null;
			GameObject obj;
			if(text.StartsWith("./")) obj = text == "./" ? prefabRoot : prefabRoot.transform.Find(text.Substring(2)).gameObject;
			else if(typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) obj = (GameObject)Load(text, typeof(GameObject));
			else return Load(text, type);
			if(type == typeof(GameObject)) return obj;
			return obj == null ? null : obj.GetComponent(type);
		}
	}
}
