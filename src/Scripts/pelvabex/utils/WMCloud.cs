/*
 * A lazily created singleton holding the shared services and typed value stores keyed by CLOUD,
 * plus tutorial flags, achievements and shared references such as the pause button. Every value
 * setter dispatches UPDATE_DISPLAY with the key's number so displays can refresh, and getters
 * return the type's default for unset keys. update advances input, then sound, each frame.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

public class WMCloud
{
	private static WMCloud _instance;

	public static WMCloud instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new WMCloud();
				_instance._init();
			}
			return _instance;
		}
	}

	public WMEventDispatcher dispatcher;
	public WMLocalization localization;
	public WMRandom random;
	public WMAssets assets;
	public WMSound sound;
	public WMInput input;

	public Dictionary<string, IAchievement> achievements;
	/// <summary>
	/// The crafting HUD publishes its pause button here and clears it on dispose only if it is
	/// still its own.
	/// </summary>
	public ButtonBase pauseButton;
	public ButtonBase soundButton;
	public Texture2D screenshot;

	private Dictionary<CLOUD, int> _ints;
	private Dictionary<CLOUD, float> _floats;
	private Dictionary<CLOUD, bool> _bools;
	private Dictionary<CLOUD, string> _strings;
	private Dictionary<TUTORIAL, bool> _tutorials;

	private WMCloud()
	{
		_ints = new Dictionary<CLOUD, int>();
		_floats = new Dictionary<CLOUD, float>();
		_bools = new Dictionary<CLOUD, bool>();
		_strings = new Dictionary<CLOUD, string>();
		_tutorials = new Dictionary<TUTORIAL, bool>();
		achievements = new Dictionary<string, IAchievement>();
	}

	// Services are made once the instance exists, so that they may reach it while starting
	private void _init()
	{
		WMManifest manifest = new WMManifest();

		dispatcher = new WMEventDispatcher();
		localization = new WMLocalization();
		random = new WMRandom();
		assets = new WMAssets(manifest);
		sound = new WMSound(manifest);
		input = new WMInput();
	}

	public void update(float pDeltaTime)
	{
		// Input is updated before sound within the frame.
		input.update(pDeltaTime);
		sound.update(pDeltaTime);
	}

	// Values: every change is told to the displays that show it
	private void _changed(CLOUD pKey)
	{
		// The event carries the key as an int under "value", not the new value, so listeners read
		// the value back themselves.
		dispatcher.dispatchEvent(new WMEvent(EVENT.UPDATE_DISPLAY, new WMDictionary<string, object> { { "value", (int)pKey } }));
	}

	public int getInt(CLOUD pKey)
	{
		int value;
		// An unset key reads as 0.
		return _ints.TryGetValue(pKey, out value) ? value : 0;
	}

	public void setInt(CLOUD pKey, int pValue)
	{
		_ints[pKey] = pValue;
		_changed(pKey);
	}

	public int modifyInt(CLOUD pKey, int pAmount)
	{
		// For example, with the key at 3, modifyInt(key, 2) stores 5, dispatches one
		// UPDATE_DISPLAY and returns 5.
		setInt(pKey, getInt(pKey) + pAmount);
		return getInt(pKey);
	}

	public float getFloat(CLOUD pKey)
	{
		float value;
		return _floats.TryGetValue(pKey, out value) ? value : 0f;
	}

	public void setFloat(CLOUD pKey, float pValue)
	{
		_floats[pKey] = pValue;
		_changed(pKey);
	}

	public float modifyFloat(CLOUD pKey, float pAmount)
	{
		setFloat(pKey, getFloat(pKey) + pAmount);
		return getFloat(pKey);
	}

	public bool getBool(CLOUD pKey)
	{
		bool value;
		return _bools.TryGetValue(pKey, out value) && value;
	}

	public void setBool(CLOUD pKey, bool pValue)
	{
		_bools[pKey] = pValue;
		_changed(pKey);
	}

	public string getString(CLOUD pKey)
	{
		string value;
		return _strings.TryGetValue(pKey, out value) ? value : string.Empty;
	}

	public void setString(CLOUD pKey, string pValue)
	{
		// Null is stored as an empty string, so getString never returns null.
		_strings[pKey] = pValue ?? string.Empty;
		_changed(pKey);
	}

	public bool getTutorial(TUTORIAL pTutorial)
	{
		bool value;
		return _tutorials.TryGetValue(pTutorial, out value) && value;
	}

	public void setTutorial(TUTORIAL pTutorial, bool pValue)
	{
		// Unlike the value setters, this dispatches no event.
		_tutorials[pTutorial] = pValue;
	}
}
