// The host: does the Unity player's part and no more. It builds the start scene the scripts look for, adds Main to a
// GameObject, runs frames of 1/35 s and feeds them the taps, swipes and keys of its commands (see README).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	private const float _FRAME = 1f / 35f;

	public static void Main(string[] pArgs)
	{
		string _data = Path.Combine(Directory.GetCurrentDirectory(), "data");
		TextReader _commands = Console.In;
		for (int i = 0; i < pArgs.Length; i++) {
			if (pArgs[i] == "--data" && i + 1 < pArgs.Length) _data = pArgs[++i];
			else _commands = new StreamReader(pArgs[i]);
		}
		Directory.CreateDirectory(_data);
		Application.persistentDataPath = Path.GetFullPath(_data);

		startScene();
		EngineLoop.runFrame(_FRAME);

		string _line;
		while (!Application.isQuitting && (_line = _commands.ReadLine()) != null) {
			string[] _words = _line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (_words.Length == 0 || _words[0].StartsWith("#")) continue;
			Console.WriteLine("> " + _line.Trim());
			if (_words[0] == "quit") break;
			try { run(_words); }
			catch (Exception _error) when (_error is FormatException || _error is IndexOutOfRangeException || _error is ArgumentException) {
				Console.WriteLine("[Host] cannot read: " + _line.Trim());
			}
		}
		EngineLoop.sendApplicationMessage("OnApplicationQuit");
	}

	/// <summary>The objects the start scene holds in the Unity project: the content roots, the UI light, the orthographic UI camera (under the UI content) and the main camera.</summary>
	public static void startScene()
	{
		GameObject _root = new GameObject("Root Content");
		GameObject _ui = new GameObject("UI Content");
		new GameObject("UI Light");
		GameObject _camera = new GameObject("UI Camera");
		_camera.transform.SetParent(_ui.transform);
		_camera.transform.position = new Vector3(0, 0, -100);
		_camera.AddComponent<Camera>().orthographic = true;
		GameObject _main = new GameObject("MainCamera");
		_main.transform.SetParent(_root.transform);
		_main.AddComponent<Camera>();
		_root.AddComponent<global::Main>();
	}

	private static float number(string pWord) { return float.Parse(pWord, CultureInfo.InvariantCulture); }

	private static void frames(float pSeconds)
	{
		for (float _t = 0; _t < pSeconds - 1e-4f && !Application.isQuitting; _t += _FRAME) EngineLoop.runFrame(_FRAME);
	}

	/// <summary>The mouse at pX, pY; with a finger number (the words' fourth), a touch of that finger instead.</summary>
	private static void pointer(float pX, float pY, bool pHeld, string[] pWords = null)
	{
		if (pWords != null && pWords.Length > 3) Input.feedTouch(int.Parse(pWords[3]), new Vector3(pX, pY, 0), pHeld);
		else Input.feedMouse(new Vector3(pX, pY, 0), pHeld);
		EngineLoop.runFrame(_FRAME);
	}

	private static void run(string[] pWords)
	{
		switch (pWords[0]) {
			case "tap":
				pointer(number(pWords[1]), number(pWords[2]), true);
				pointer(number(pWords[1]), number(pWords[2]), false);
				break;
			case "down": pointer(number(pWords[1]), number(pWords[2]), true, pWords); break;
			case "move": pointer(number(pWords[1]), number(pWords[2]), true, pWords); break;
			case "up": pointer(number(pWords[1]), number(pWords[2]), false, pWords); break;
			case "swipe":
				float _x1 = number(pWords[1]), _y1 = number(pWords[2]), _x2 = number(pWords[3]), _y2 = number(pWords[4]);
				for (int i = 0; i <= 4; i++) pointer(_x1 + (_x2 - _x1) * i / 4f, _y1 + (_y2 - _y1) * i / 4f, true);
				pointer(_x2, _y2, false);
				break;
			case "key":
				KeyCode _key = (KeyCode)Enum.Parse(typeof(KeyCode), pWords[1], true);
				Input.feedKey(_key, true);
				EngineLoop.runFrame(_FRAME);
				Input.feedKey(_key, false);
				EngineLoop.runFrame(_FRAME);
				break;
			case "wait": frames(number(pWords[1])); break;
			case "scene": printScene(); break;
			case "event":
				int _count = EngineLoop.animationEvent(pWords[1], pWords.Length > 2 ? string.Join(" ", pWords, 2, pWords.Length - 2) : "");
				Console.WriteLine("[Host] " + pWords[1] + " delivered to " + _count);
				EngineLoop.runFrame(_FRAME);
				break;
			default: Console.WriteLine("[Host] unknown command: " + pWords[0]); break;
		}
	}

	private static bool transparent(GameObject pObject)
	{
		SpriteRenderer[] _sprites = pObject.GetComponents<SpriteRenderer>();
		tk2dTextMesh[] _texts = pObject.GetComponents<tk2dTextMesh>();
		return (_sprites.Length > 0 && _sprites[0].color.a <= 0) || (_texts.Length > 0 && _texts[0].color.a <= 0);
	}

	/// <summary>Each active object's name and screen position (through the UI camera), its rotation about the screen's axis
	/// in whole degrees where it is not 0, and the text of text meshes;
	/// an object drawn fully transparent is not seen, and not listed.</summary>
	public static void printScene()
	{
		Camera _camera = GameObject.Find("UI Camera").GetComponent<Camera>();
		foreach (GameObject _object in Scene.objects.ToArray()) {
			if (!_object.activeInHierarchy || transparent(_object)) continue;
			Vector3 _screen = _camera.WorldToScreenPoint(_object.transform.position);
			string _line = "  " + _object.name + " (" + Mathf.RoundToInt(_screen.x) + ", " + Mathf.RoundToInt(_screen.y) + ")";
			int _rotation = Mathf.RoundToInt(_object.transform.eulerAngles.z) % 360;
			if (_rotation != 0) _line += " rot " + _rotation;
			tk2dTextMesh[] _texts = _object.GetComponents<tk2dTextMesh>();
			tk2dTextMesh _text = _texts.Length > 0 ? _texts[0] : null;
			if (_text != null && !string.IsNullOrEmpty(_text.text)) _line += " \"" + _text.text.Replace("\n", "\\n") + "\"";
			Console.WriteLine(_line);
		}
	}
}
