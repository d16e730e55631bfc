/*
 * Holds global settings and tuning values as static fields, plus small static helpers. These are a
 * flow-event shortcut, a counted pause that drives Time.timeScale, sound preferences stored as an
 * XML string in PlayerPrefs, and a screen-size test for tablet or phone.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// App Constants for the new application.
/// </summary>
/// <remarks>
/// Holds common constants
/// Used to talk to outside scripts.
/// </remarks>
public class ConstantsApp
{
    /// <summary>
    /// Being const, this value is compiled into every use, while the other OPTION flags are static
    /// fields that can change at run time.
    /// </summary>
    public const bool OPTION_DO_TRANSITION = true;
    public static bool OPTION_LOG_SAVE = false;
    public static bool OPTION_NO_UI = false;
    public static bool OPTION_TUTORIALS_ALWAYS_ON = false;
    public static bool OPTION_SKIP_LOGOS = false;
    public static bool OPTION_UNLOCK_ALL_LEVELS = false;
    public static bool OPTION_DEBUG = false;

    public static string VERSION = "RC v1.7.3";
    public static int STORE_ID = 3; //apple 0, google 1, amazon 2, google 3, testing 4
    public static float STAGE_WIDTH = 1024;
    public static float STAGE_HEIGHT = 768;
    /// <summary>
    /// Computed once when the class is initialized (512 and 384 with the defaults); changing
    /// STAGE_WIDTH or STAGE_HEIGHT later does not update them.
    /// </summary>
    public static float STAGE_CENTER_X = (STAGE_WIDTH / 2.0f);
    public static float STAGE_CENTER_Y = (STAGE_HEIGHT / 2.0f);
    public static float SCALE_MAX = 1.0f;
    public static float SCALE_MIN = 1;
    public static float RATIO = 0;
    public static ASPECT_RATIO ASPECT = ASPECT_RATIO.DEFAULT;
    public static float TILE_HEIGHT = 80;
    public static float TILE_WIDTH = 150;
    public static float TILE_START_X = -240;
    public static float TILE_START_Y = 280;
    public static string WORLD_TUTORIAL = "Tutorial";
    public static string WORLD_GERMANIA = "Germania";
    public static string WORLD_SHOGUN = "Shogun";
    public static string WORLD_3 = "Crusade";
    public static string WORLD_4 = "Invasion";
    public static string WORLD_5 = "Stronghold";

    public static string BATTALION_ATTACKS = "battalian_attacks";
    public const string BATTALION_ATTACKS_5 = "battalian_attacks_5";
    public const string BATTALION_ATTACKS_12 = "battalian_attacks_12";
    public const string BATTALION_ATTACKS_INFINITE = "battalian_attacks_infinite";

    public const string IAP_WHISKER = "whisker";
    public const string IAP_DARK_LORD = "dark_lords_mace";

    /// <summary>
    /// Matches the 14 cases in each achievement switch in AchievementManager.
    /// </summary>
    public static int NUM_ACHIEVEMENTS = 14;

    public static float GRAVITY = 2200;
    public static int MAX_COMBO = 25; // will be displayed as +25% attack damage
    public static int NUKE_HITS = 10;
    public static int SCORE_PER_ENEMY = 5;
    public static int SCORE_BONUS_ELITE = 20;
    public static float ENEMY_PREPARE_EARLY_TIME = 0.2f;

    public static float averageDT;

    public static SOUND CLICK_NOTHING_SOUND = SOUND.metal_ding4;

    /// <summary>
    /// The FLOW value travels under the key "id".
    /// </summary>
    public static void dispatchFlowEvent(FLOW pEvent) {
        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.FLOW, "id", pEvent));
    }



    public static float LARGEST_POWER_ALLTIME;
    public static float LARGEST_FINESSE_ALLTIME;
    public static float LARGEST_REACH_ALLTIME;
    public static float LARGEST_ALLURE_ALLTIME;

    /// <summary>
    /// Counts outstanding pause requests, so nested pauses need as many unpauses: pause, pause,
    /// unpause leaves 1 and time stays stopped.
    /// </summary>
    private static int _pauseTracker = 0;
    public static bool isPaused {
        get {
            return (_pauseTracker > 0);
        }
    }

    private static void _updatePause () {
        if (_pauseTracker > 0) {
			Debug.Log("paused");
            // A timeScale of 0 stops scaled time; the else branch resets it to exactly 1,
            // overriding any other scale set elsewhere.
            Time.timeScale = 0;
        } else {
			Debug.Log("unpaused");
            Time.timeScale = 1.0f;
        }
    }

    public static void pause () {
        _pauseTracker++;
        _updatePause();
    }

    public static void unpause () {
        // Clamped at 0 so an extra unpause cannot go negative and cancel a later pause.
        _pauseTracker = Mathf.Max(_pauseTracker-1, 0);
        _updatePause();
    }

    /// <summary>
    /// Clears every outstanding request at once, whatever the count.
    /// </summary>
    public static void unpauseImmediate () {
        _pauseTracker =0;
        _updatePause();
    }

	public static void loadPreferences() {
		string prefs = PlayerPrefs.GetString("prefs");
		// PlayerPrefs.GetString returns an empty string when the key is absent, so on the first
		// run the current sound state is written as the stored preferences.
		if(prefs == string.Empty) {
			Debug.Log("[ConstantsApp](loadPreferences) No preferences!");
			ConstantsApp.savePreferences(); // make 'em right now
			return;
		}
		// Expects the layout written by savePreferences, where "t" means muted and any other text
		// means unmuted.
		System.Xml.XmlDocument data = WMUtils.createXml(prefs);
		System.Xml.XmlNode node = data.SelectSingleNode("data");

		// setting sfx
		WMCloud.instance.sound.setMuteSfx(node.SelectSingleNode("sfx").InnerText == "t");

		// setting music
		WMCloud.instance.sound.setMuteMusic(node.SelectSingleNode("music").InnerText == "t");

		data = null; node = null;
	}

	public static void savePreferences() {
		// With sfx muted and music not, the stored string is
		// "<data>\n\t<sfx>t</sfx>\n\t<music>f</music>\n</data>".
		string data = "<data>\n";
		data += "\t<sfx>" + (WMCloud.instance.sound.mutedSfx ? "t" : "f") + "</sfx>\n";
		data += "\t<music>" + (WMCloud.instance.sound.mutedMusic ? "t" : "f") + "</music>\n";
		data += "</data>";
		PlayerPrefs.SetString("prefs", data);
	}

	///////////////////////////////////////////////
	/// TABLET / PHONE
	///////////////////////////////////////////////
	public static float getScreenSize() {
		float dpi = Screen.dpi;
		// Screen.dpi is 0 when Unity cannot tell the density, so 96 is used instead. The result is
		// the diagonal in inches: 1334x750 at 326 dpi gives about 1530 / 326 ≈ 4.7.
		if(dpi == 0) dpi = 96;
		return Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / dpi;
	}

	public static bool isTablet() {
		// Diagonals of 6 inches or more count as tablet, so the 4.7-inch example above is a phone.
		return (getScreenSize() >= 6);
	}

	public static bool isPhone() {
		return !isTablet();
	}

	public static bool isCramped() {
		// Depends on STAGE_WIDTH, not the screen; with the default of 1024 it returns true.
		return STAGE_WIDTH < 1200;
	}
}
