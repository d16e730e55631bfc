/*
 * Boots the game once and then drives it every frame. Start caps the frame rate, keeps the root
 * scene objects alive across scene loads, loads save data, seeds the shared WMCloud state,
 * registers screens and input, starts the store, analytics and Play Games services, and opens the
 * first screen. Update advances the cloud, the UI and the active world, turns win/lose flags into
 * flow events, and then drains the flow queue. Flow ids arrive through the dispatcher and are
 * queued in _flowStack, then executed in arrival order by _executeFlowStack, which changes
 * screens, pauses, and starts or stops worlds. Scene loads report back through
 * LOAD_SCENE_COMPLETE, which builds the matching World, and LOAD_BAR_FINISHED, which starts it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;
using Soomla.Profile;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// Holds the single UI manager, the active world (null between levels) and the pending flow queue;
/// only this class's own methods create or replace them.
/// </summary>
public class Main : MonoBehaviour
{
	#region CLASS

	// Variables
	private World				_world;
	/// <summary>
	/// Created in Start; any screen id that is opened or changed to must first be registered with
	/// it in _generateUI.
	/// </summary>
	private WMScreenManager		_ui;
	/// <summary>
	/// Its deltaTime is what the world advances by, while the UI and cloud get
	/// Time.unscaledDeltaTime and so ignore Time.timeScale.
	/// </summary>
	private TimeKeeper			_timeKeeper;
	/// <summary>
	/// Orthographic UI camera whose viewport is measured every frame to derive the stage size;
	/// Start sets its half-height to 384, so with the camera centred on the origin the stage is 768
	/// units tall.
	/// </summary>
	private Camera				_uiCamera;
	/// <summary>
	/// Queue of flow ids. _onFlowEvent appends, and _runFlowStack executes from index 0 and then
	/// removes it, so despite the name entries run first-in-first-out.
	/// </summary>
	private List<FLOW>			_flowStack;

	
	// Initialization functions
	private void Start()
	{
		// Ensures the game starts at normal speed.
		UnityEngine.Time.timeScale = 1.0f;
		// Unity ignores Application.targetFrameRate while vSyncCount is non-zero, so this line is
		// what lets the 35 fps cap below take effect.
		QualitySettings.vSyncCount = 0;  // VSync must be disabled
		Application.targetFrameRate = 35; // This is unusual, but it's for low-end devices.

		// Makes Mono's serializers use reflection rather than runtime-generated code; it is set
		// before SaveData.Load so that loading already runs with it.
		System.Environment.SetEnvironmentVariable ("MONO_REFLECTION_SERIALIZER", "yes");


		// Created before anything reads it; Update takes its deltaTime on every frame.
		_timeKeeper = new TimeKeeper();


		// Find necessary root GameObjects
		GameObject _rootContent = GameObject.Find("Root Content");
		// Each of these objects is optional: a missing one is skipped silently, and a found one
		// survives every later scene load, so the UI stays up while scenes such as "crafting" or
		// "world_N" load.
		if (_rootContent != null) {
			DontDestroyOnLoad(_rootContent);
		}

		GameObject _uiContent = GameObject.Find("UI Content");
		if (_uiContent != null) {
			DontDestroyOnLoad(_uiContent);
		}

		GameObject _uiLight = GameObject.Find("UI Light");
		if (_uiLight != null) {
			DontDestroyOnLoad(_uiLight);
		}

		GameObject _uiCameraHolder = GameObject.Find("UI Camera");
		if (_uiCameraHolder != null) {
			_uiCamera = _uiCameraHolder.GetComponent<Camera>();
			// Half of the 768-unit stage height; _checkViewportSize derives STAGE_WIDTH and
			// STAGE_HEIGHT from this size and the screen aspect, e.g. 16:9 gives 1365.3 x 768.
			_uiCamera.orthographicSize = 384f;
		}

		// Only logs; startup continues.
		if (_uiCameraHolder == null || _uiCamera == null) {
			Debug.Log("[Main] (Start) Can't find UI Camera!");
		}

		_uiCameraHolder = null;

		

		// Initialize managers
		_ui		   	= new WMScreenManager();
		// Must exist before _addEventListeners hooks _onFlowEvent, which appends to it.
		_flowStack 	= new List<FLOW>();

		ConstantsPool.instance.init();
		// Runs once here so the stage size, scale and centre values exist before any screen is
		// generated.
		_checkViewportSize();
		SaveData.Load();
		WMCloud.instance.sound.setGameObject(this.gameObject);
		ConstantsApp.loadPreferences();
		// Reads SaveData.savedGame (control type, inverted controls, weapons, mute flags,
		// inventory) and copies it into WMCloud, so it must stay after SaveData.Load.
		_setDefaults();


		// Initialize StoreController and Purchases
		StoreEvents.OnSoomlaStoreInitialized = _soomlaStoreInitialized;
		// The callback is assigned just above, before Initialize, so it is already in place when
		// the store reports that it is ready; assigning with = replaces any handler set earlier.
		SoomlaStore.Initialize(new IAPManager());
		SoomlaProfile.Initialize();


		// Start flurry session
		WMFlurryManager.instance.startSession();


		// Register for Input & Events
		_addEventListeners();
		// Listeners are added before the UI is generated and the first screen opens, so flow
		// events that the first screen sends are queued.
		_registerInput();
		

		// Generate UI
		_generateUI();
		// Runs after the screens are registered but before any of them is opened below.
		WMCloud.instance.localization.init();


		// Load logo intro clip
		WMCloud.instance.sound.cacheClips(new SOUND[] {
			SOUND.agintro
		});


		// Open UI for logo animations
		// This is where we adjust game flow
		if (ConstantsApp.OPTION_SKIP_LOGOS) {

			// With logos skipped, a first-time player sees the splash screen and a returning
			// player goes straight to the main menu; otherwise the logos screen comes first.
			if (SaveData.savedGame.firstTimePlay) {
				_ui.openScreen(SCREEN.SPLASH, true);

			} else {
				_ui.openScreen(SCREEN.MAIN_MENU, true);
			}

		} else {

			_ui.openScreen(SCREEN.LOGOS, true);
		}


		// Activate Google Play Games
		// Enable Debug Logs
		PlayGamesPlatform.DebugLogEnabled = true;
		// Activate Google Play
		PlayGamesPlatform.Activate();
	}

	/// <summary>
	/// Receives the store-initialized callback; it only logs.
	/// </summary>
	private void _soomlaStoreInitialized()
	{
		Debug.Log("[Main] soomla store set up");
	}

	// Update functions
	private void OnApplicationFocus(bool pFlagFocus) {
		// Broadcast both when focus is gained and when it is lost; the flag is not put into the
		// event.
		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.ON_APPLICATION_FOCUS));

		// Only pause game while in-game
		if (!pFlagFocus &&
		    Application.loadedLevelName != "init" && 
		    Application.loadedLevelName != "load" &&
		    Application.loadedLevelName != "story_intro" &&
		    !_ui.isScreenOpen(SCREEN.FIGHTING_GAMEPLAY_MENU) &&
		    !_ui.isScreenOpen(SCREEN.CRAFTING_GAMEPLAY_MENU)) {

			// The pause menu is chosen by scene: "crafting" gets the crafting menu, and any other
			// gameplay scene (e.g. "world_1") gets the fighting one. The isScreenOpen checks keep
			// a menu that is already open from being opened again. The flow is only queued and
			// runs in the next _runFlowStack.
			ConstantsApp.dispatchFlowEvent(Application.loadedLevelName == "crafting" ? FLOW.CRAFTING_GAMEPLAY_MENU_OPEN : FLOW.FIGHTING_GAMEPLAY_MENU_OPEN);
		}
	}


	/// <summary>
	/// Ends the analytics session when the app goes to the background and starts a new one when it
	/// resumes.
	/// </summary>
	private void OnApplicationPause(bool pFlagPause) {

		if (pFlagPause) {
			WMFlurryManager.instance.endSession();

		} else {
			WMFlurryManager.instance.startSession();
		}
	}

	private void OnApplicationQuit() {
		// Close any screens that would continue to update
		if (Application.loadedLevelName != "init" && 
		    Application.loadedLevelName != "load" &&
		    Application.loadedLevelName != "story_intro" &&
		    !_ui.isScreenOpen(SCREEN.FIGHTING_GAMEPLAY_MENU) &&
		    !_ui.isScreenOpen(SCREEN.CRAFTING_GAMEPLAY_MENU)) {

			// Uses the same in-game test as OnApplicationFocus but always queues the fighting menu
			// flow, whatever the scene.
			ConstantsApp.dispatchFlowEvent(FLOW.FIGHTING_GAMEPLAY_MENU_OPEN);
		}

		// Flurry Event Reporting - Closing the game
		WMFlurryManager.instance.fireEvent("GameClosed", new Dictionary<string, string> {
			{"LevelsPlayed", WMCloud.instance.getInt(CLOUD.INT_WATCHED).ToString()},
			{"CraftingSessions", WMCloud.instance.getInt(CLOUD.INT_WATCHED).ToString()}
		});

		// Reset tracking variables
		WMCloud.instance.setInt(CLOUD.INT_LEVELS_PLAYED, 0);
		// Both session counters are zeroed after the GameClosed event has been fired.
		WMCloud.instance.setInt(CLOUD.INT_CRAFTING_SESSIONS, 0);


		// Stop flurry session
		WMFlurryManager.instance.endSession();
	}

  	/// <summary>
  	/// Per-frame driver. The viewport is checked first so screens and world see current stage
  	/// sizes, then the cloud, UI and world update, then the flags are checked, and the flow queue
  	/// runs last, so flows raised during this frame's updates are handled in the same frame.
  	/// </summary>
  	void Update()
	{
		float _deltaTime = _timeKeeper.deltaTime;
		float realTime = Time.unscaledDeltaTime;
		// Exponential moving average of frame time with weight 0.1: from 0.020 with a 0.030 s
		// frame it becomes 0.020 + (0.030 - 0.020) * 0.1 = 0.021. It uses the scaled
		// Time.deltaTime, so while Time.timeScale is 0 it decays toward 0.
		ConstantsApp.averageDT += (Time.deltaTime - ConstantsApp.averageDT)*0.1f;


		// Check for window or orientation changes
		_checkViewportSize();


		// Update Cloud
		WMCloud.instance.update(realTime);


		// Update UI each frame
		if (_ui != null)
		{
			_ui.update(realTime);
		}


		// Update world each frame
		if (_world != null)
		{
			_world.update(_deltaTime);
		}


		// Check flags
		_checkFlags();
		

		// Run flow stack
		_runFlowStack();
	}
	
	private void _playWorldMusic(bool pForcePlay = false) {
	}

	
	

	// Event handlers
	private void _onSceneLoadComplete(WMEvent pEvent) {
		// Dispose previous world
		if (_world != null) {
			// Any world left from the previous scene is disposed before a new one replaces it.
			_world.dispose();
			_world = null;
		}


		// The loaded scene's name picks the world type: "crafting" gives WorldCrafting,
		// "story_intro" gives WorldStory, and any other name, e.g. "world_2", gives WorldFighting
		// together with the matching HUD.
		string _sceneName = pEvent.data.getString("name");

		// Unpause
		ConstantsApp.unpause();


		// Create world
		switch (_sceneName) {
			case "crafting":
				_world = new WorldCrafting();
				_ui.openScreen(SCREEN.CRAFTING_HUD, true);
			break;

			case "story_intro":
				_world = new WorldStory();
				_ui.openScreen(SCREEN.STORY_HUD, true);
			break;

			default:
				_world = new WorldFighting();
				_ui.openScreen(SCREEN.FIGHTING_HUD, true);
			break;
		}

		// The loading screen opens over the HUD; the world is built but not started until
		// LOAD_BAR_FINISHED arrives in _onLoadSequenceComplete.
		_ui.openScreen(SCREEN.LOADING, true);
	}

	/// <summary>
	/// Handles LOAD_BAR_FINISHED. It fades out, closes the loading screen and starts the world that
	/// _onSceneLoadComplete created, then fades back in, so _world must already be set for this
	/// scene.
	/// </summary>
	private void _onLoadSequenceComplete(WMEvent pEvent) {
		ConstantsEvent.fadeScreenOut(delegate () {
			_ui.closeScreen(SCREEN.LOADING, true);
			_world.start();

			ConstantsEvent.fadeScreenIn(null);
		});
	}


	// Helper functions
	private float _getScaleRatio(bool pMax) {
		// Pixels per stage unit on each axis; a 1920x1080 screen over a 1365.3x768 stage gives
		// 1.406 on both.
		float _scaleWidth  = Screen.width  / ConstantsApp.STAGE_WIDTH;
		float _scaleHeight = Screen.height / ConstantsApp.STAGE_HEIGHT;

		// Returns the larger of the two ratios when pMax is true and the smaller otherwise; equal
		// ratios return that value either way.
		return pMax ? ( (_scaleWidth > _scaleHeight) ? _scaleWidth : _scaleHeight ) : ( (_scaleWidth < _scaleHeight) ? _scaleWidth : _scaleHeight );
	}


	// Called in Start() to populate UI screens
	private void _generateUI() {
		// Game Screens
		_ui.addScreen(SCREEN.LOGOS,								typeof(ScreenLogos));
		// Each SCREEN id is mapped to the type that WMScreenManager builds for it.
		_ui.addScreen(SCREEN.SPLASH,							typeof(ScreenSplash));
		_ui.addScreen(SCREEN.MAIN_MENU,							typeof(ScreenMainMenu));
		_ui.addScreen(SCREEN.ARMORY,							typeof(ScreenArmory));
		_ui.addScreen(SCREEN.COLLECTION,						typeof(ScreenCollection));

		_ui.addScreen(SCREEN.CRAFTING_HUD,						typeof(ScreenCraftingHud));
		_ui.addScreen(SCREEN.CRAFTING_GAMEPLAY_MENU,			typeof(ScreenCraftingGameplayMenu));
		_ui.addScreen(SCREEN.CRAFTING_HELP,						typeof(ScreenCraftingHelp));
		_ui.addScreen(SCREEN.CRAFTING_RESULT,					typeof(ScreenCraftingResult));

		_ui.addScreen(SCREEN.OVERWORLD,							typeof(ScreenOverworld));

		_ui.addScreen(SCREEN.FIGHTING_HUD,						typeof(ScreenFightingHud));
		_ui.addScreen(SCREEN.FIGHTING_GAMEPLAY_MENU,			typeof(ScreenFightingGameplayMenu));
		_ui.addScreen(SCREEN.FIGHTING_HELP,						typeof(ScreenFightingHelp));
		_ui.addScreen(SCREEN.FIGHTING_RESULT_LOSE,				typeof(ScreenFightingResultLose));
		_ui.addScreen(SCREEN.FIGHTING_RESULT_WIN,				typeof(ScreenFightingResultWin));

		_ui.addScreen(SCREEN.STORY_HUD,							typeof(ScreenStoryHud));

		_ui.addScreen(SCREEN.GAMEPLAY_MENU,						typeof(ScreenGameplayMenu));

		_ui.addScreen(SCREEN.HELP,								typeof(ScreenHelp));
		_ui.addScreen(SCREEN.QUIT_CONFIRM,						typeof(ScreenQuitConfirm));
		_ui.addScreen(SCREEN.CREDITS,							typeof(ScreenCredits));
		_ui.addScreen(SCREEN.LOADING,							typeof(ScreenLoading));

		_ui.addScreen(SCREEN.PRIVACY_POLICY,					typeof(ScreenPrivacyPolicy));
		_ui.addScreen(SCREEN.EULA,								typeof(ScreenEULA));
		_ui.addScreen(SCREEN.SETTINGS,							typeof(ScreenSettings));

		_ui.addScreen(SCREEN.ACHIEVEMENTS,						typeof(ScreenAchievements));
		_ui.addScreen(SCREEN.IAP,								typeof(ScreenIAP));

		// The dropdown message screens below are all shown with openScreen and removed with
		// closeScreen by their flows, rather than replacing the current screen.
		_ui.addScreen(SCREEN.CONTROL_MESSAGE,					typeof(ScreenDropdownMessageControlHelp));
		_ui.addScreen(SCREEN.CRAFTING_TUTORIAL,					typeof(ScreenDropdownCraftingTutorial));
		_ui.addScreen(SCREEN.CRAFTING_REQUIREMENTS,				typeof(ScreenDropdownMessageCraftingRequirements));
		_ui.addScreen(SCREEN.LEVEL_REQUIREMENTS,				typeof(ScreenDropdownMessageLevelRequirements));
		_ui.addScreen(SCREEN.LEVEL_LOCKED,						typeof(ScreenDropdownMessageLevelLocked));

		_ui.addScreen(SCREEN.ITEM_PURCHASED,					typeof(ScreenDropdownMessageItemPurchased));
		_ui.addScreen(SCREEN.RESET_DATA,						typeof(ScreenDropdownMessageResetData));
		_ui.addScreen(SCREEN.IAP_RESTORED_MESAGE,				typeof(ScreenDropdownMessageRestoreIAP));

		_ui.addScreen(SCREEN.RATE_US,							typeof(ScreenRateUsNag));
	}
	

	/// <summary>
	/// Registration has three layers, all before bakeInputs: key codes bound to input types,
	/// keyboard direction types tied to their virtual counterparts, and axis trackers for the touch
	/// and joystick directions.
	/// </summary>
	private void _registerInput() {
		WMCloud.instance.input.registerInput(INPUT_TYPE.ESC, new KeyCode[] {KeyCode.Escape});
		WMCloud.instance.input.registerInput(INPUT_TYPE.SPACE, new KeyCode[] {KeyCode.Space});

		// UP/DOWN/LEFT/RIGHT_KEYBOARD are each registered here with their *_VIRTUAL type and again
		// below with an arrow key.
		WMCloud.instance.input.registerInputVirtual(
			INPUT_TYPE.UP_KEYBOARD, 
			new INPUT_TYPE[] { INPUT_TYPE.UP_VIRTUAL }
		);
		WMCloud.instance.input.registerInputVirtual(
			INPUT_TYPE.DOWN_KEYBOARD, 
			new INPUT_TYPE[] { INPUT_TYPE.DOWN_VIRTUAL }
		);
		WMCloud.instance.input.registerInputVirtual(
			INPUT_TYPE.LEFT_KEYBOARD, 
			new INPUT_TYPE[] { INPUT_TYPE.LEFT_VIRTUAL }
		);
		WMCloud.instance.input.registerInputVirtual(
			INPUT_TYPE.RIGHT_KEYBOARD, 
			new INPUT_TYPE[] { INPUT_TYPE.RIGHT_VIRTUAL }
		);

		// ⇧, ⇩, ⇦, ⇨
		WMCloud.instance.input.registerInput(INPUT_TYPE.UP_KEYBOARD,    new KeyCode[] {KeyCode.UpArrow});
		WMCloud.instance.input.registerInput(INPUT_TYPE.DOWN_KEYBOARD,  new KeyCode[] {KeyCode.DownArrow});
		WMCloud.instance.input.registerInput(INPUT_TYPE.LEFT_KEYBOARD,  new KeyCode[] {KeyCode.LeftArrow});
		WMCloud.instance.input.registerInput(INPUT_TYPE.RIGHT_KEYBOARD, new KeyCode[] {KeyCode.RightArrow});

		// The bool passed to AxisTracker.make is true for the down and left trackers and false for
		// up and right, on both the touch and joystick axes.
		WMCloud.instance.input.registerInputAxis(INPUT_TYPE.UP_TOUCH,   new AxisTracker[] {AxisTracker.make("Vertical",   false)});
		WMCloud.instance.input.registerInputAxis(INPUT_TYPE.DOWN_TOUCH, new AxisTracker[] {AxisTracker.make("Vertical",   true)});
		WMCloud.instance.input.registerInputAxis(INPUT_TYPE.LEFT_TOUCH, new AxisTracker[] {AxisTracker.make("Horizontal", true)});
		WMCloud.instance.input.registerInputAxis(INPUT_TYPE.RIGHT_TOUCH, new AxisTracker[] {AxisTracker.make("Horizontal",  false)});

		WMCloud.instance.input.registerInputAxis(INPUT_TYPE.RIGHT_JOYSTICK, new AxisTracker[] {AxisTracker.make("Horizontal_joystick",  false)});
		WMCloud.instance.input.registerInputAxis(INPUT_TYPE.LEFT_JOYSTICK, new AxisTracker[] {AxisTracker.make("Horizontal_joystick",  true)});
		WMCloud.instance.input.registerInputAxis(INPUT_TYPE.UP_JOYSTICK, new AxisTracker[] {AxisTracker.make("Vertical_joystick",  false)});
		WMCloud.instance.input.registerInputAxis(INPUT_TYPE.DOWN_JOYSTICK, new AxisTracker[] {AxisTracker.make("Vertical_joystick",  true)});
		// bake all inputs
		foreach (string name in Input.GetJoystickNames()) {
			Debug.Log (name);
		}
		// Called last, after every registration above.
		WMCloud.instance.input.bakeInputs();
	}

	/// <summary>
	/// Seeds WMCloud, the shared state that screens and worlds read, for a fresh launch. Session
	/// counters and flags go to zero or false and tutorials to unseen, while settings and inventory
	/// come from SaveData.savedGame. ELITE_QTE is cleared here but not in _resetGameResults, so it
	/// resets once per launch rather than once per fight.
	/// </summary>
	private void _setDefaults() {
		WMCloud.instance.setBool(CLOUD.BOOL_LOGO_PLAYED, false);
		WMCloud.instance.setBool(CLOUD.BOOL_SHOW_RATE_US, false);

		WMCloud.instance.setInt(CLOUD.INT_CLOSE_CALLS, 0);
		WMCloud.instance.setInt(CLOUD.INT_POWERUPS_USED, 0);

		WMCloud.instance.setInt(CLOUD.INT_PLAYS, 0);
		WMCloud.instance.setInt(CLOUD.INT_WATCHED, 0);

		WMCloud.instance.setFloat(CLOUD.FLOAT_TIME, 0);
		WMCloud.instance.setFloat(CLOUD.FLOAT_TIME_MAX, 0);

		// Stores the saved enum as its int value.
		WMCloud.instance.setInt(CLOUD.INT_CONTROL_SCHEME, (int)SaveData.savedGame.controlType);

		WMCloud.instance.setInt(CLOUD.INT_WORLD, 1);
		WMCloud.instance.setInt(CLOUD.INT_LEVEL, 1);
		WMCloud.instance.setInt(CLOUD.INT_CRAFTING_DIFFICULTY, (int)EnumLevels.EASY);
		WMCloud.instance.setInt(CLOUD.INT_NUKE_HITS_LEFT, 0);
		WMCloud.instance.setInt(CLOUD.INT_LAST_ACHIEVEMENT, 0);
		WMCloud.instance.setInt(CLOUD.INT_LEVELS_PLAYED, 0);
		WMCloud.instance.setInt(CLOUD.INT_CRAFTING_SESSIONS, 0);

		WMCloud.instance.setBool(CLOUD.BOOL_NUKE_USED, false);
		WMCloud.instance.setBool(CLOUD.BOOL_IS_QTE_DEFENSE, false);
		WMCloud.instance.setBool(CLOUD.BOOL_INVERTED_CONTROLS, SaveData.savedGame.invertedControls);

		WMCloud.instance.setTutorial(TUTORIAL.HIGH, false);
		WMCloud.instance.setTutorial(TUTORIAL.LOW, false);
		WMCloud.instance.setTutorial(TUTORIAL.WRONG, false);
		WMCloud.instance.setTutorial(TUTORIAL.COUNTER, false);
		WMCloud.instance.setTutorial(TUTORIAL.SPEAR_ATTACK_1, false);
		WMCloud.instance.setTutorial(TUTORIAL.SPEAR_ATTACK_2, false);
		WMCloud.instance.setTutorial(TUTORIAL.SPEAR_ATTACK_3, false);
		WMCloud.instance.setTutorial(TUTORIAL.SHIELD_ATTACK_1, false);
		WMCloud.instance.setTutorial(TUTORIAL.SHIELD_ATTACK_2, false);
		WMCloud.instance.setTutorial(TUTORIAL.SHIELD_ATTACK_3, false);

		WMCloud.instance.setTutorial(TUTORIAL.ELITE_QTE, false);
		WMCloud.instance.setTutorial(TUTORIAL.WALL, false);
		WMCloud.instance.setTutorial(TUTORIAL.FALLING, false);
		WMCloud.instance.setTutorial(TUTORIAL.NUKE, false);
		

		// Increasing difficulty
		WMCloud.instance.setBool(CLOUD.BOOL_IS_INVINCIBLE, false);
		
		// Get weapon data for flurry and economy analytics
		foreach (WeaponDef _def in SaveData.savedGame.weapons.Values) {
			
			// Raises each all-time maximum to the largest max stat among the saved weapons. These
			// statics are only ever raised here, and with no weapons they keep whatever they
			// already held.
			if (_def.getPowerMax() > ConstantsApp.LARGEST_POWER_ALLTIME) {
				ConstantsApp.LARGEST_POWER_ALLTIME = _def.getPowerMax();
			}
			
			if (_def.getFinesseMax() > ConstantsApp.LARGEST_FINESSE_ALLTIME) {
				ConstantsApp.LARGEST_FINESSE_ALLTIME = _def.getFinesseMax();
			}
			
			if (_def.getReachMax() > ConstantsApp.LARGEST_REACH_ALLTIME) {
				ConstantsApp.LARGEST_REACH_ALLTIME = _def.getReachMax();
			}
			
			if (_def.getAllureMax() > ConstantsApp.LARGEST_ALLURE_ALLTIME) {
				ConstantsApp.LARGEST_ALLURE_ALLTIME = _def.getAllureMax();
			}
		}

		Debug.Log("Largest weapon stats - Power: " + ConstantsApp.LARGEST_POWER_ALLTIME + 
		                  " Finesse: " + ConstantsApp.LARGEST_FINESSE_ALLTIME + " Reach: " + ConstantsApp.LARGEST_REACH_ALLTIME + 
		                  " Allure: " + ConstantsApp.LARGEST_ALLURE_ALLTIME);
		

		WMCloud.instance.sound.setMuteMusic(SaveData.savedGame.isMusicMuted);
		WMCloud.instance.sound.setMuteSfx(SaveData.savedGame.isSfxMuted);
		

		// Inventory
		WMCloud.instance.setInt(CLOUD.INT_INV_COINS, 0);
		WMCloud.instance.setInt(CLOUD.INT_INV_BRONZE, 0);
		WMCloud.instance.setInt(CLOUD.INT_INV_IRON, 0);
		WMCloud.instance.setInt(CLOUD.INT_INV_STEEL, 0);
		WMCloud.instance.modifyInt(CLOUD.INT_INV_COINS, SaveData.savedGame.invCoins);
		WMCloud.instance.modifyInt(CLOUD.INT_INV_BRONZE, SaveData.savedGame.invBronze);
		WMCloud.instance.modifyInt(CLOUD.INT_INV_IRON, SaveData.savedGame.invIron);
		WMCloud.instance.modifyInt(CLOUD.INT_INV_STEEL, SaveData.savedGame.invSteel);



		// Level stats
		WMCloud.instance.setInt(CLOUD.INT_NEW_COINS, 0);
		WMCloud.instance.setInt(CLOUD.INT_NEW_BRONZE, 0);
		WMCloud.instance.setInt(CLOUD.INT_NEW_IRON, 0);
		WMCloud.instance.setInt(CLOUD.INT_NEW_STEEL, 0);


		// End of Level Results Data
		WMCloud.instance.setInt(CLOUD.INT_LEVEL_SCORE, 0);
		WMCloud.instance.setInt(CLOUD.INT_LEVEL_TIME, 0);
		WMCloud.instance.setInt(CLOUD.INT_LEVEL_COMBO, 0);
		WMCloud.instance.setInt(CLOUD.INT_LEVEL_HEADS, 0);
		WMCloud.instance.setInt(CLOUD.INT_LEVEL_KILLS, 0);
		WMCloud.instance.setString(CLOUD.STRING_CRAFTING_TUTORIAL, string.Empty);

		// Crafting end-level strings
		WMCloud.instance.setString(CLOUD.STRING_WEAPON_COMPLETE, string.Empty);
		WMCloud.instance.setString(CLOUD.STRING_WEAPON_PERFECT, string.Empty);
	}
	
	
	// Android SDK level detection
	public int GetSDKLevel()
	{
		// Reads android.os.Build.VERSION.SDK_INT through JNI: it finds the class, looks up the
		// static int field (signature "I") and reads it. This needs an Android player, where
		// AndroidJNI is available.
		IntPtr versionClass = AndroidJNI.FindClass("android.os.Build$VERSION");
		IntPtr sdkIntFieldID = AndroidJNI.GetStaticFieldID(versionClass, "SDK_INT", "I");
		int sdkInt = AndroidJNI.GetStaticIntField(versionClass, sdkIntFieldID);
		return sdkInt;
	}
	
	
	// Update functions
	private void _checkFlags() {
		// Worlds report outcomes by setting these cloud flags. Each flag is cleared as it becomes
		// a flow event, so one set flag yields exactly one GAME_LOSE or GAME_WIN; if both are set
		// in the same frame, the lose flow is queued first.
		if (WMCloud.instance.getBool(CLOUD.BOOL_GAME_LOSE) == true) {
			WMCloud.instance.setBool(CLOUD.BOOL_GAME_LOSE, false);
			ConstantsApp.dispatchFlowEvent(FLOW.GAME_LOSE);
		}

		if (WMCloud.instance.getBool(CLOUD.BOOL_GAME_WIN) == true) {
			WMCloud.instance.setBool(CLOUD.BOOL_GAME_WIN, false);
			ConstantsApp.dispatchFlowEvent(FLOW.GAME_WIN);
		}
	}
	
	private void _checkViewportSize() {
		// Viewport (1,1) is the top-right corner, so doubling its world position gives the full
		// width and height when the camera is centred on the origin, e.g. 1365.3 x 768 at 16:9
		// with the 384 half-height set in Start.
		Vector2 _size = _uiCamera.ViewportToWorldPoint(Vector3.one) * 2;

		// An exact float comparison, so the recalculation and the VIEWPORT_RESIZE event happen
		// only when a dimension changes; on a steady screen nothing happens after the first check.
		if (_size.x != ConstantsApp.STAGE_WIDTH || _size.y != ConstantsApp.STAGE_HEIGHT) {
			_calcViewportSize(_size);

			// Update analytics
			WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.VIEWPORT_RESIZE));
		}
	}

	/// <summary>
	/// The vector's x and y become the stage width and height. They must be stored before
	/// _getScaleRatio runs, because it divides by them.
	/// </summary>
	private void _calcViewportSize(Vector2 _screenWidth) {
		ConstantsApp.STAGE_WIDTH  = _screenWidth.x;
		ConstantsApp.STAGE_HEIGHT = _screenWidth.y;

		ConstantsApp.SCALE_MAX    = _getScaleRatio(true);
		ConstantsApp.SCALE_MIN    = _getScaleRatio(false);

		// E.g. a 1365.3 x 768 stage gives a centre of 682.7, 384.
		ConstantsApp.STAGE_CENTER_X = ConstantsApp.STAGE_WIDTH  / 2;
		ConstantsApp.STAGE_CENTER_Y = ConstantsApp.STAGE_HEIGHT / 2;

		UnityEngine.Debug.Log(ConstantsApp.STAGE_WIDTH);
		UnityEngine.Debug.Log(ConstantsApp.STAGE_HEIGHT);

	}
	
	
	// Event functions
	private void _addEventListeners() {
		// Hooks input and the three dispatcher events this class relies on: FLOW fills the queue,
		// LOAD_SCENE_COMPLETE builds the world, and LOAD_BAR_FINISHED starts it.
		WMCloud.instance.input.inputEvent += _onEventInput;
		WMCloud.instance.dispatcher.addEventListener(EVENT.FLOW, _onFlowEvent);
		WMCloud.instance.dispatcher.addEventListener(EVENT.LOAD_SCENE_COMPLETE, _onSceneLoadComplete);
		WMCloud.instance.dispatcher.addEventListener(EVENT.LOAD_BAR_FINISHED, _onLoadSequenceComplete);
	}
	
	
	// UI functions
	private void _runFlowStack() {
		// Runs every queued flow in arrival order. Count is re-checked on each pass, so any flow
		// appended while an entry runs is also handled in this same call.
		if (_flowStack.Count < 1) {
			return;
		}

		while(_flowStack.Count > 0) {
			_executeFlowStack(_flowStack[0]);
			_flowStack.RemoveAt(0);
		}
	}

	
	// Event handlers
	private void _onFlowEvent(WMEvent pEvent) {
		// Only queues the id; nothing runs until Update calls _runFlowStack, so screen changes
		// never happen in the middle of another handler.
		_flowStack.Add((FLOW)pEvent.data.getInt("id"));
	}

	/// <summary>
	/// Maps each flow id to its screen and game-state changes. Overlays such as menus and messages
	/// use paired openScreen and closeScreen calls, and navigation uses changeScreenTo. Flows that
	/// load a scene fade out, show LOADING, and start the async load in the fade-in callback; the
	/// load's completion returns through _onSceneLoadComplete.
	/// </summary>
	private void _executeFlowStack(FLOW pFlow) {
		switch (pFlow) {
			// Navigation
			case FLOW.SPLASH_OPEN:
				_ui.changeScreenTo(SCREEN.SPLASH, true);
			break;
			
			case FLOW.MAIN_MENU_OPEN:
				_ui.changeScreenTo(SCREEN.MAIN_MENU, true);
			break;
			
			case FLOW.COLLECTION_OPEN:
				_ui.changeScreenTo(SCREEN.COLLECTION, true);
			break;

			case FLOW.GAMEPLAY_MENU_OPEN:
				_ui.openScreen(SCREEN.GAMEPLAY_MENU, true);
			break;

			case FLOW.ARMORY_OPEN:
				// The screen swap runs inside the fade-out callback, so it happens while the
				// screen is covered, and the fade-in starts after it.
				ConstantsEvent.fadeScreenOut(delegate() {
					_ui.changeScreenTo(SCREEN.ARMORY, true);
					ConstantsEvent.fadeScreenIn(null);
				});
			break;
			
			case FLOW.CRAFTING_OPEN:
				ConstantsEvent.fadeScreenOut(delegate() {
					_ui.changeScreenTo(SCREEN.LOADING, true);
					// The scene load starts only in the fade-in callback, after the loading screen
					// is already showing.
					ConstantsEvent.fadeScreenIn(() => WMCloud.instance.assets.loadLevelAsync("crafting"));
				});
			break;

			case FLOW.CRAFTING_GAMEPLAY_MENU_OPEN:
				_ui.openScreen(SCREEN.CRAFTING_GAMEPLAY_MENU, true);
				// Opening a gameplay menu pauses and closing it unpauses, so the OPEN and CLOSE
				// flows must stay paired.
				ConstantsApp.pause();
			break;
			
			case FLOW.CRAFTING_GAMEPLAY_MENU_CLOSE:
				_ui.closeScreen(SCREEN.CRAFTING_GAMEPLAY_MENU, true);
				ConstantsApp.unpause();
			break;
			
			case FLOW.CRAFTING_HELP_OPEN:
				_ui.openScreen(SCREEN.CRAFTING_HELP, true);
			break;
			
			case FLOW.CRAFTING_HELP_CLOSE:
				_ui.closeScreen(SCREEN.CRAFTING_HELP, true);
			break;
			
			case FLOW.RESET_DATA_OPEN:
				_ui.openScreen(SCREEN.RESET_DATA, true);
			break;
			
			case FLOW.RESET_DATA_CLOSE:
				_ui.closeScreen(SCREEN.RESET_DATA, true);
			break;
			
			case FLOW.HELP_OPEN:
				_ui.openScreen(SCREEN.CONTROL_MESSAGE, true);
			break;
			
			case FLOW.HELP_CLOSE:
				_ui.closeScreen(SCREEN.CONTROL_MESSAGE, true);
			break;

			case FLOW.RATE_US_OPEN:
				_ui.openScreen(SCREEN.RATE_US, true);
			break;
			
			case FLOW.RATE_US_CLOSE:
				_ui.closeScreen(SCREEN.RATE_US, true);
			break;

			case FLOW.CRAFTING_RESULT_OPEN:
				_ui.changeScreenTo(SCREEN.CRAFTING_RESULT, true);
				// BOOL_GAME_ENDED is cleared here, while GAME_LOSE and GAME_WIN set it to true.
				WMCloud.instance.setBool(CLOUD.BOOL_GAME_ENDED, false);

				// Disposes the world and loads the "load" scene; the unpause that follows comes
				// after it.
				_stopGame();

				ConstantsApp.unpause();
			break;
			
			case FLOW.CRAFTING_RESULT_CLOSE: // Resume/Skip
				_ui.changeScreenTo(SCREEN.ARMORY, true);
			break;
			
			case FLOW.STORY_INTRO_OPEN:
				ConstantsEvent.fadeScreenOut(delegate() {
					_ui.changeScreenTo(SCREEN.LOADING, true);
					ConstantsEvent.fadeScreenIn(() => WMCloud.instance.assets.loadLevelAsync("story_intro"));
				});

			break;
			
			case FLOW.OVERWORLD_OPEN: // Level Select
				ConstantsEvent.fadeScreenOut(delegate() {
					// Here the fade-in starts before the screen change within the same callback,
					// unlike ARMORY_OPEN.
					ConstantsEvent.fadeScreenIn(null);
					_ui.changeScreenTo(SCREEN.OVERWORLD, true);
				});
			break;
			
			case FLOW.FIGHTING_OPEN: // Load next world
				// Per-fight cloud values are cleared before the fade so the new fight starts from
				// zero.
				_resetGameResults();

				ConstantsEvent.fadeScreenOut(delegate() {
					_ui.changeScreenTo(SCREEN.LOADING, true);
					// The scene name is built from the world number, e.g. INT_WORLD 2 loads
					// "world_2", which then gets a WorldFighting because its name is neither
					// "crafting" nor "story_intro".
					ConstantsEvent.fadeScreenIn(() => WMCloud.instance.assets.loadLevelAsync("world_" + WMCloud.instance.getInt(CLOUD.INT_WORLD)));
				});
			break;
			
			case FLOW.FIGHTING_GAMEPLAY_MENU_OPEN:
				_ui.openScreen(SCREEN.FIGHTING_GAMEPLAY_MENU, true);
				ConstantsApp.pause();
			break;
			
			case FLOW.FIGHTING_GAMEPLAY_MENU_CLOSE:
				_ui.closeScreen(SCREEN.FIGHTING_GAMEPLAY_MENU, true);
				ConstantsApp.unpause();
			break;
			
			case FLOW.FIGHTING_HELP_OPEN:
				_ui.openScreen(SCREEN.FIGHTING_HELP, true);
			break;
			
			case FLOW.FIGHTING_HELP_CLOSE:
				_ui.closeScreen(SCREEN.FIGHTING_HELP, true);
			break;
			
			case FLOW.FIGHTING_RESULT_OPEN:
				// BOOL_PREV_GAME_WON, which QUIT_GAME, GAME_LOSE and GAME_WIN each set, decides
				// which result screen appears.
				if (WMCloud.instance.getBool(CLOUD.BOOL_PREV_GAME_WON)) {
					_ui.changeScreenTo(SCREEN.FIGHTING_RESULT_WIN, true);
				} else {
					_ui.changeScreenTo(SCREEN.FIGHTING_RESULT_LOSE, true);
				}

				_stopGame();

				ConstantsApp.unpause();
			break;

			case FLOW.PRIVACY_OPEN:
				_ui.openScreen(SCREEN.PRIVACY_POLICY, true);
			break;
			
			case FLOW.PRIVACY_CLOSE:
				_ui.closeScreen(SCREEN.PRIVACY_POLICY, true);
			break;

			case FLOW.EULA_OPEN:
				_ui.openScreen(SCREEN.EULA, true);
			break;
			
			case FLOW.EULA_CLOSE:
				_ui.closeScreen(SCREEN.EULA, true);
			break;
			
			
			case FLOW.QUIT_CONFIRM_OPEN:
				_ui.openScreen(SCREEN.QUIT_CONFIRM, true);
			break;
			
			case FLOW.QUIT_CONFIRM_CLOSE:
				_ui.closeScreen(SCREEN.QUIT_CONFIRM, true);
			break;
			
			case FLOW.CREDITS_OPEN:
				_ui.openScreen(SCREEN.CREDITS, true);
			break;
			
			case FLOW.CREDITS_CLOSE:
				_ui.closeScreen(SCREEN.CREDITS, true);
			break;
			
			case FLOW.QUIT_GAME:
				// Quitting mid-crafting sets weapon quality to 0 and shows the crafting result.
				// Quitting a fight counts as a loss and also sets BOOL_LOSE_ALL_MATERIALS. Both
				// screen changes pass false where the other flows pass true.
				if (_world is WorldCrafting) {
					WMCloud.instance.setInt(CLOUD.INT_WEAPON_QUALITY, 0);

					_ui.changeScreenTo(SCREEN.CRAFTING_RESULT, false);

				} else {
					WMCloud.instance.setBool(CLOUD.BOOL_LOSE_ALL_MATERIALS, true);
					WMCloud.instance.setBool(CLOUD.BOOL_PREV_GAME_WON, false);

					_ui.changeScreenTo(SCREEN.FIGHTING_RESULT_LOSE, false);
				}

				_stopGame();
				ConstantsApp.unpause();
			break;
			
			case FLOW.GAME_LOSE:
				WMCloud.instance.setBool(CLOUD.BOOL_PREV_GAME_WON, false);
				// A normal loss keeps materials, unlike QUIT_GAME.
				WMCloud.instance.setBool(CLOUD.BOOL_LOSE_ALL_MATERIALS, false);
				
				_ui.changeScreenTo(SCREEN.FIGHTING_RESULT_LOSE, false);

				_stopGame();

				WMCloud.instance.setBool(CLOUD.BOOL_GAME_ENDED, true);

				ConstantsApp.unpause();
			break;
			
			case FLOW.GAME_WIN:
				// Winning the story intro skips the result screens. A first-time player goes
				// straight to the first fight by queuing FIGHTING_OPEN; a returning player fades
				// to the settings screen, and menu music starts if it is not already playing.
				// Every branch still ends with _stopGame.
				if (Application.loadedLevelName == "story_intro") {
					if (SaveData.savedGame.firstTimePlay) {
						ConstantsApp.dispatchFlowEvent(FLOW.FIGHTING_OPEN);

					} else {
						ConstantsEvent.fadeScreenOut(delegate() {
							if (!WMCloud.instance.sound.isPlaying(SOUND.maa_music_menu)) {
								WMCloud.instance.sound.stopMusic();
								WMCloud.instance.sound.playMusic(SOUND.maa_music_menu, 0.2f, true);
							}

							_ui.changeScreenTo(SCREEN.SETTINGS, true);
							ConstantsEvent.fadeScreenIn(null);
						});
					}

				} else {
					WMCloud.instance.setBool(CLOUD.BOOL_PREV_GAME_WON, true);
					_ui.changeScreenTo(SCREEN.FIGHTING_RESULT_WIN, false);

					WMCloud.instance.setBool(CLOUD.BOOL_GAME_ENDED, true);

					ConstantsApp.unpause();
				}

				_stopGame();
			break;

			case FLOW.END_GAME_CLOSE:
				// Shows the lose screen without marking the game as ended.
				_ui.changeScreenTo(SCREEN.FIGHTING_RESULT_LOSE, false);

				_stopGame();

				WMCloud.instance.setBool(CLOUD.BOOL_GAME_ENDED, false);

				ConstantsApp.unpause();
			break;

			case FLOW.SETTINGS_OPEN:
				ConstantsEvent.fadeScreenOut(delegate() {
					_ui.openScreen(SCREEN.SETTINGS, true);
					ConstantsEvent.fadeScreenIn(null);
				});

			break;
			
			case FLOW.SETTINGS_CLOSE:
				ConstantsEvent.fadeScreenOut(delegate() {
					// In the menu scenes ("init" or "load") closing settings returns to the main
					// menu; in any other scene the settings overlay is only closed.
					if (Application.loadedLevelName == "init" || Application.loadedLevelName == "load") {
						_ui.changeScreenTo(SCREEN.MAIN_MENU, true);
					
					} else {
						_ui.closeScreen(SCREEN.SETTINGS, true);
					}

					ConstantsEvent.fadeScreenIn(null);
				});
			break;

			case FLOW.CRAFTING_TUTORIAL_OPEN:
				// Pausing comes before opening here, and on CLOSE unpausing comes before closing,
				// the reverse order from the gameplay menus.
				ConstantsApp.pause();
				_ui.openScreen(SCREEN.CRAFTING_TUTORIAL, true);
			break;

			case FLOW.CRAFTING_TUTORIAL_CLOSE:
				ConstantsApp.unpause();
				_ui.closeScreen(SCREEN.CRAFTING_TUTORIAL, true);
			break;

			case FLOW.CRAFTING_REQUIREMENTS_OPEN:
				_ui.openScreen(SCREEN.CRAFTING_REQUIREMENTS, true);
			break;

			case FLOW.CRAFTING_REQUIREMENTS_CLOSE:
				_ui.closeScreen(SCREEN.CRAFTING_REQUIREMENTS, true);
			break;

			case FLOW.LEVEL_REQUIREMENTS_OPEN:
				_ui.openScreen(SCREEN.LEVEL_REQUIREMENTS, true);
			break;

			case FLOW.LEVEL_REQUIREMENTS_CLOSE:
				_ui.closeScreen(SCREEN.LEVEL_REQUIREMENTS, true);
			break;

			// Achievements and IAP replace the current screen and always return to MAIN_MENU when
			// closed.
			case FLOW.ACHIEVEMENTS_OPEN:
				_ui.changeScreenTo(SCREEN.ACHIEVEMENTS, true);
			break;

			case FLOW.ACHIEVEMENTS_CLOSE:
				_ui.changeScreenTo(SCREEN.MAIN_MENU, true);
			break;

			case FLOW.IAP_OPEN:
				_ui.changeScreenTo(SCREEN.IAP, true);
			break;

			case FLOW.IAP_CLOSE:
				_ui.changeScreenTo(SCREEN.MAIN_MENU, true);
			break;

			case FLOW.LEVEL_LOCKED_OPEN:
				_ui.openScreen(SCREEN.LEVEL_LOCKED, true);
			break;

			case FLOW.LEVEL_LOCKED_CLOSE:
				_ui.closeScreen(SCREEN.LEVEL_LOCKED, true);
			break;

			case FLOW.ITEM_PURCHASE_OPEN:
				_ui.openScreen(SCREEN.ITEM_PURCHASED, true);
			break;

			case FLOW.ITEM_PURCHASE_CLOSE:
				_ui.closeScreen(SCREEN.ITEM_PURCHASED, true);
			break;

			case FLOW.IAP_RESTORE_OPEN:
				_ui.openScreen(SCREEN.IAP_RESTORED_MESAGE, true);
			break;

			case FLOW.IAP_RESTORE_CLOSE:
				_ui.closeScreen(SCREEN.IAP_RESTORED_MESAGE, true);
			break;

			// Default
			default:
				// Flows without a case here are only logged, so a new FLOW value needs its own
				// case to have any effect.
				Debug.Log("Unhandled flow event " + pFlow);
			break;
		}
	}
	
	
	// Called in _executeFlowStack
	private void _stopGame() {
		// Does nothing when no world exists, so a second call in the same frame has no effect and
		// does not load "load" again.
		if (_world != null) {
			_world.dispose();
			_world = null;

			WMCloud.instance.assets.loadLevelAsync("load");
		}
	}

	/// <summary>
	/// Clears per-fight values before FIGHTING_OPEN loads a world. Unlike _setDefaults it leaves
	/// inventory, world and level selection and ELITE_QTE untouched, and it also resets the life
	/// alert, time pause, power-up availability and combo count.
	/// </summary>
	private void _resetGameResults() {
		// Respawn, game alerts
		WMCloud.instance.setBool(CLOUD.BOOL_LIFE_ALERT, false);
		WMCloud.instance.setBool(CLOUD.BOOL_TIME_PAUSED, false);

		WMCloud.instance.setBool(CLOUD.BOOL_POWERUPS_AVAILABLE, false);
		WMCloud.instance.setBool(CLOUD.BOOL_NUKE_USED, false);
		WMCloud.instance.setBool(CLOUD.BOOL_IS_QTE_DEFENSE, false);
		WMCloud.instance.setInt(CLOUD.INT_CLOSE_CALLS, 0);
		WMCloud.instance.setInt(CLOUD.INT_COMBO_COUNT, 0);

		// Level stats
		WMCloud.instance.setInt(CLOUD.INT_NEW_COINS, 0);
		WMCloud.instance.setInt(CLOUD.INT_NEW_BRONZE, 0);
		WMCloud.instance.setInt(CLOUD.INT_NEW_IRON, 0);
		WMCloud.instance.setInt(CLOUD.INT_NEW_STEEL, 0);

		// Tutorials
		WMCloud.instance.setTutorial(TUTORIAL.HIGH, false);
		WMCloud.instance.setTutorial(TUTORIAL.LOW, false);
		WMCloud.instance.setTutorial(TUTORIAL.WRONG, false);
		WMCloud.instance.setTutorial(TUTORIAL.COUNTER, false);
		WMCloud.instance.setTutorial(TUTORIAL.SPEAR_ATTACK_1, false);
		WMCloud.instance.setTutorial(TUTORIAL.SPEAR_ATTACK_2, false);
		WMCloud.instance.setTutorial(TUTORIAL.SPEAR_ATTACK_3, false);
		WMCloud.instance.setTutorial(TUTORIAL.SHIELD_ATTACK_1, false);
		WMCloud.instance.setTutorial(TUTORIAL.SHIELD_ATTACK_2, false);
		WMCloud.instance.setTutorial(TUTORIAL.SHIELD_ATTACK_3, false);

		WMCloud.instance.setTutorial(TUTORIAL.WALL, false);
		WMCloud.instance.setTutorial(TUTORIAL.FALLING, false);
		WMCloud.instance.setTutorial(TUTORIAL.NUKE, false);
		
		// End of Level Results Data
		WMCloud.instance.setInt(CLOUD.INT_LEVEL_SCORE, 0);
		WMCloud.instance.setInt(CLOUD.INT_LEVEL_TIME, 0);
		WMCloud.instance.setInt(CLOUD.INT_LEVEL_COMBO, 0);
		WMCloud.instance.setInt(CLOUD.INT_LEVEL_HEADS, 0);
		WMCloud.instance.setInt(CLOUD.INT_LEVEL_KILLS, 0);

		// Crafting end-level strings
		WMCloud.instance.setString(CLOUD.STRING_WEAPON_COMPLETE, string.Empty);
		WMCloud.instance.setString(CLOUD.STRING_WEAPON_PERFECT, string.Empty);
	}

	/// <summary>
	/// Queues GAMEPLAY_MENU_OPEN only when GAMEPLAY_HUD is open and the gameplay menu is not, so
	/// repeated pause events do not stack menus.
	/// </summary>
	private void _onOpenScreenOnPauseEvent(WMEvent pEvent) {
		if (_ui.isScreenOpen(SCREEN.GAMEPLAY_HUD) && 
			!_ui.isScreenOpen(SCREEN.GAMEPLAY_MENU)) {

			ConstantsApp.dispatchFlowEvent(FLOW.GAMEPLAY_MENU_OPEN);
		}
	}

	private void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
	
	}
	
	#endregion
}
