// Stand-in for the Unity engine: Application, Time, Debug, Screen, Resources, PlayerPrefs and the other static services.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage { English, French, German, Spanish, Italian, Portuguese, Russian, Japanese, Korean, Chinese, Unknown }

	public static class Application
	{
		public static string persistentDataPath = Directory.GetCurrentDirectory();
		public static string loadedLevelName = "init";
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static int targetFrameRate = -1;
		public static bool isQuitting { get; internal set; }
		internal static AsyncOperation pendingLoad;

		/// <summary>The level becomes loaded at the start of the next frame; objects not kept with DontDestroyOnLoad go.</summary>
		public static AsyncOperation LoadLevelAsync(string pName)
		{
			pendingLoad = new AsyncOperation(pName);
			return pendingLoad;
		}

		public static void OpenURL(string pUrl) { Console.WriteLine("[Application] OpenURL " + pUrl); }
		public static void Quit() { isQuitting = true; }
	}

	public class AsyncOperation
	{
		public readonly string levelName;
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1 : 0; } }
		internal AsyncOperation(string pLevelName) { levelName = pLevelName; }
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static float dpi = 160;
	}

	public static class Debug
	{
		public static void Log(object pMessage) { Console.WriteLine(pMessage); }
		public static void DrawRay(Vector3 pStart, Vector3 pDirection, Color pColor, float pDuration = 0) { }
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string pText) { text = pText; }
	}

	/// <summary>Text files come from Resources/&lt;path&gt;.xml or .txt beside the assemblies; anything else is missing art, a blank placeholder.
	/// A prefab's placeholder takes the tagged box colliders the scripts read from Resources/&lt;path&gt;.prefab when that file is there.</summary>
	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string pPath) { return Load(pPath, typeof(GameObject)); }
		public static T Load<T>(string pPath) where T : Object { return Load(pPath, typeof(T)) as T; }

		/// <summary>Lines "NAME tag=TAG center=X,Y,Z size=X,Y,Z": a child of that name with a box collider of that centre and size;
		/// a line without a size is a plain child (a named part the scripts look up).</summary>
		private static void addColliders(GameObject pPrefab, string[] pLines)
		{
			foreach (string _line in pLines) {
				string[] _words = _line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (_words.Length == 0 || _words[0].StartsWith("#")) continue;
				GameObject _child = new GameObject(_words[0]) { isPlaceholder = true };
				Scene.objects.Remove(_child);
				_child.transform.SetParent(pPrefab.transform, false);
				BoxCollider _collider = _line.Contains("size=") ? _child.AddComponent<BoxCollider>() : null;
				foreach (string _word in _words) {
					string[] _pair = _word.Split('=');
					if (_pair[0] == "tag") _child.tag = _pair[1];
					else if (_pair[0] == "center" && _collider != null) _collider.center = vector(_pair[1]);
					else if (_pair[0] == "size") _collider.size = vector(_pair[1]);
					else if (_pair[0] == "script") _child.AddComponent(script(_pair[1]));
				}
			}
		}

		/// <summary>A script of the game (a MonoBehaviour) by its class name.</summary>
		private static Type script(string pName)
		{
			foreach (System.Reflection.Assembly _assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				Type _type = _assembly.GetType(pName);
				if (_type != null && typeof(MonoBehaviour).IsAssignableFrom(_type)) return _type;
			}
			throw new ArgumentException("no script " + pName);
		}

		private static Vector3 vector(string pText)
		{
			string[] _parts = pText.Split(',');
			return new Vector3(float.Parse(_parts[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(_parts[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(_parts[2], System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>A sheet's sprites, cut as Resources/&lt;path&gt;.sprites describes them (lines "NAME WIDTH HEIGHT", in the sheet's order); else none.</summary>
		public static T[] LoadAll<T>(string pPath) where T : Object
		{
			string _file = Path.Combine(root, pPath + ".sprites");
			if (typeof(T) != typeof(Sprite) || !File.Exists(_file)) return new T[0];
			List<T> _sprites = new List<T>();
			foreach (string _line in File.ReadAllLines(_file)) {
				string[] _words = _line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (_words.Length < 3 || _words[0].StartsWith("#")) continue;
				Sprite _sprite = new Sprite { name = _words[0] };
				_sprite.size = new Vector2(float.Parse(_words[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(_words[2], System.Globalization.CultureInfo.InvariantCulture));
				_sprites.Add((T)(Object)_sprite);
			}
			return _sprites.ToArray();
		}

		public static Object Load(string pPath, Type pType)
		{
			foreach (string _extension in new string[] { ".xml", ".txt" }) {
				string _file = Path.Combine(root, pPath + _extension);
				if (File.Exists(_file) && (pType == typeof(TextAsset) || pType == typeof(Object))) return new TextAsset(File.ReadAllText(_file)) { name = Path.GetFileName(pPath) };
			}
			if (pType == typeof(TextAsset)) return null;
			if (pType == typeof(GameObject) || pType == typeof(Object)) {
				GameObject _prefab = new GameObject(Path.GetFileName(pPath)) { isPlaceholder = true };
				Scene.objects.Remove(_prefab);
				_prefab.keptOnLoad = true;
				string _structure = Path.Combine(root, pPath + ".prefab");
				if (File.Exists(_structure)) addColliders(_prefab, File.ReadAllLines(_structure));
				return _prefab;
			}
			Object _blank = (Object)Activator.CreateInstance(pType, true);
			_blank.name = Path.GetFileName(pPath);
			return _blank;
		}
	}

	/// <summary>Preferences kept in a file in persistentDataPath, one key=value a line.</summary>
	public static class PlayerPrefs
	{
		private static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		private static Dictionary<string, string> read()
		{
			Dictionary<string, string> _values = new Dictionary<string, string>();
			if (!File.Exists(file)) return _values;
			foreach (string _line in File.ReadAllLines(file)) {
				int _split = _line.IndexOf('=');
				if (_split > 0) _values[_line.Substring(0, _split)] = Uri.UnescapeDataString(_line.Substring(_split + 1));
			}
			return _values;
		}

		public static string GetString(string pKey, string pDefault = "")
		{
			string _value;
			return read().TryGetValue(pKey, out _value) ? _value : pDefault;
		}

		public static void SetString(string pKey, string pValue)
		{
			Dictionary<string, string> _values = read();
			_values[pKey] = pValue;
			List<string> _lines = new List<string>();
			foreach (KeyValuePair<string, string> _pair in _values) _lines.Add(_pair.Key + "=" + Uri.EscapeDataString(_pair.Value ?? ""));
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(file, _lines);
		}
	}

	/// <summary>Java calls of an Android phone: there is no phone here, so the SDK level reads as 0.</summary>
	public static class AndroidJNI
	{
		public static IntPtr FindClass(string pName) { return IntPtr.Zero; }
		public static IntPtr GetStaticFieldID(IntPtr pClass, string pName, string pSignature) { return IntPtr.Zero; }
		public static int GetStaticIntField(IntPtr pClass, IntPtr pField) { return 0; }
	}
}
