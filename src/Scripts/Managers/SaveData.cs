/*
 * Holds a player's persistent game state (tutorial flags, inventory, weapon, world and level
 * progress, achievements, daily-prompt timing, audio, language and control choices) and builds its
 * defaults in the constructor. The weapon definitions come from an XML text resource loaded
 * through WMCloud, and their names are turned into enum keys by Database. Most members are plain
 * accessors. The logic lives in the daily-prompt check, the control cycling, the reset and restore
 * routines, the achievement checks and a cheat that unlocks everything. Several of these write
 * through SaveData.Save or WMCloud.setInt, or grant achievements through AchievementManager when a
 * count is met. Later loops walk weapons and worlds by integer key from 1 and levels by list index
 * from 0 with keys from 1, so they depend on the layout the constructor builds.
 */
using System;

/// <summary>
/// Marked Serializable so a .NET serializer can persist the private fields; the properties below
/// read and write those fields, several with extra rules.
/// </summary>
[Serializable]
public class GameData
{

	// ------------------------------------------------------------------------------------------------------------
	// Start inventory
	private static int _START_COINS = 500;
	private static int _START_BRONZE = 100;
	private static int _START_IRON = 20;
	private static int _START_STEEL = 1;
	private static int _START_NUKES = 3;
	// ------------------------------------------------------------------------------------------------------------

    private System.Collections.Generic.Dictionary<string, WMAchievement> _achievements;
    /// <summary>
    /// DateTime.MinValue marks a daily check that has never run. checkDaily turns it into yesterday
    /// on first use, seeDaily sets it to now and neverSeeDailyAgain sets it to DateTime.MaxValue.
    /// </summary>
    private DateTime _lastUsedDaily;
    /// <summary>
    /// Cached result of the last checkDaily call; canSeeDaily recomputes it before returning it.
    /// </summary>
    private bool _canSeeDaily;
    private bool _firstTimePlay;
    /// <summary>
    /// Not set by the constructor, so a new save starts at 0 and only logOpen raises it.
    /// </summary>
    private int _timesOpened;
    /// <summary>
    /// Tutorial flags: all start true, and unlockEverything sets them false under its "Skip
    /// tutorials" step. The properties below can override them through
    /// ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON.
    /// </summary>
    private bool _tutorialMainMenu;
    private bool _tutorialHigh;
    private bool _tutorialLow;
    private bool _tutorialRight;
    private bool _tutorialWrong;
    private bool _tutorialCounter;
    private bool _tutorialSpearAtk1;
    private bool _tutorialSpearAtk2;
    private bool _tutorialSpearAtk3;
    private bool _tutorialShieldAtk1;
    private bool _tutorialShieldAtk2;
    private bool _tutorialShieldAtk3;
    private bool _tutorialEliteQTE;
    private bool _tutorialWall;
    private bool _tutorialFalling;
    private bool _tutorialNuke;
    private bool _tutorialForge;
    private bool _tutorialGrind;
    private bool _tutorialHammer;
    private bool _tutorialQuench;
    private bool _tutorialWrap;
    private bool _tutorialForgeAdv;
    private bool _tutorialGrindAdv;
    private bool _tutorialHammerAdv;
    private bool _tutorialQuenchAdv;
    private bool _tutorialWrapAdv;
    private bool _flagInvertedControls;
    /// <summary>
    /// World numbers start at 1, matching the keys of _worlds; both the constructor and
    /// resetTutorials set it to 1, and unlockEverything raises it to 5.
    /// </summary>
    private int _highestWorldUnlocked;
    private int _invCoins;
    private int _invBronze;
    private int _invIron;
    private int _invSteel;
    private int _numNukes;
    /// <summary>
    /// Not set by the constructor, so it starts at 0.
    /// </summary>
    private int _craftingStationIndex;
    /// <summary>
    /// A separate setting from _controls below; nothing in this class changes it except its own
    /// property setter.
    /// </summary>
    private CONTROL_TYPE _controlType;
    /// <summary>
    /// Keyed by the WEAPON enum. The reset, unlock and achievement loops cast the integers 1..Count
    /// to WEAPON, so they rely on the loaded weapons' enum values running from 1 upward.
    /// </summary>
    private System.Collections.Generic.Dictionary<WEAPON, WeaponDef> _weapons;
    /// <summary>
    /// Keys 1 to 5, built by the constructor.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, WorldDef> _worlds;
    /// <summary>
    /// Starts as the SWORD_CONAN entry, so the weapons resource must define that weapon or the
    /// constructor throws KeyNotFoundException.
    /// </summary>
    private WeaponDef _currWeapon;
    /// <summary>
    /// The outer list index runs 0..4 while world keys run 1..5; the inner keys 1..5 are level
    /// numbers. For example, levels[2][1] is the third list entry, key 1.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.Generic.Dictionary<int, LevelDef>> _levels;
    /// <summary>
    /// Starts at DateTime.MinValue, earlier than any real timestamp.
    /// </summary>
    private DateTime _lastWatched;
    /// <summary>
    /// Defaults to "english".
    /// </summary>
    private string _language;
    private bool _isMusicMuted;
    private bool _isSfxMuted;
    /// <summary>
    /// Cycled by setToNextControl and setToPreviousControl and read by the left/right checks; it
    /// starts at the enum's zero value, which the cycling code treats as Swipe.
    /// </summary>
    private ControlType _controls;

	// Initialize all saved data values
    public GameData()
    {
		// -------------------------------------------------------------------------------
		// Initialize daily time
		_lastUsedDaily = new DateTime (DateTime.MinValue.Ticks);
		// Set true here, but canSeeDaily always runs checkDaily first, and on a new save that
		// takes the first-run branch, so the first read returns false.
		_canSeeDaily = true;

		_firstTimePlay = true;

		// Tutorials
		_tutorialMainMenu = true;
		_tutorialHigh = true;
		_tutorialLow = true;
		_tutorialRight = true;
		_tutorialWrong = true;
		_tutorialCounter = true;
		_tutorialSpearAtk1 = true;
		_tutorialSpearAtk2 = true;
		_tutorialSpearAtk3 = true;
		_tutorialShieldAtk1 = true; 
		_tutorialShieldAtk2 = true;
		_tutorialShieldAtk3 = true;
		_tutorialEliteQTE = true;
		_tutorialWall = true;
		_tutorialFalling = true;
		_tutorialNuke = true;
		_tutorialForge = true;
		_tutorialGrind = true;
		_tutorialHammer = true;
		_tutorialQuench = true;
		_tutorialWrap = true;
		_tutorialForgeAdv = true;
		_tutorialGrindAdv = true;
		_tutorialHammerAdv = true;
		_tutorialQuenchAdv = true;
		_tutorialWrapAdv = true;

		// Globals
		_highestWorldUnlocked = 1;

		// Player inventory
		_invCoins = _START_COINS;
        _invBronze = _START_BRONZE;
        _invIron = _START_IRON;
		_invSteel = _START_STEEL;
		_numNukes = _START_NUKES;

		_lastWatched = DateTime.MinValue;
		_language = "english";
		// -------------------------------------------------------------------------------

        System.Xml.XmlDocument readStations;
        // These parse buffers are declared once outside the loop and overwritten for each weapon
        // element. stations and costs are replaced with new objects each pass, so every WeaponDef
        // gets its own list and dictionary.
        TYPE_WEAPON type = TYPE_WEAPON.NONE; String resrName = ""; WEAPON enumName = WEAPON.NONE; WEAPON_SPECIAL enumSpecial = WEAPON_SPECIAL.NONE;
        bool unlocked = false; int power = 0, finesse = 0, reach = 0, allure = 0;
        WEAPON_CLASS wClass = WEAPON_CLASS.COMMON;

        System.Collections.Generic.List<STATION> stations = new System.Collections.Generic.List<STATION>();
        System.Collections.Generic.Dictionary<String, int> costs = new System.Collections.Generic.Dictionary<String, int>();

        // Init weapons
        _weapons = new System.Collections.Generic.Dictionary<WEAPON, WeaponDef>();
        // Parses the text resource "Data/xml/weapons" into an XmlDocument; the root must be a
        // weapons element whose weapon children are read in document order.
        readStations = WMUtils.createXml(WMCloud.instance.assets.loadResourceText("Data/xml/weapons"));
        System.Xml.XmlNode weaponList;
        weaponList = readStations.SelectSingleNode("weapons");
        // Each weapon element needs the attributes name, type, special, unlocked and class, plus
        // the child elements power, finesse, reach, allure, stations and tier1 to tier4. A missing
        // one yields null and a NullReferenceException, and a non-integer number makes Int32.Parse
        // throw FormatException, aborting construction.
        foreach (System.Xml.XmlNode weaponXml in weaponList.SelectNodes("weapon"))
        {
            UnityEngine.Debug.Log(weaponXml.Attributes.GetNamedItem("name").InnerText);

            // The type attribute picks the TYPE_WEAPON value and the resource-name prefix. For
            // example, type "axe" gives the prefix "axe_", to which the name attribute is appended
            // before Database.getWeaponNameEnum maps it to a WEAPON key.
            if (weaponXml.Attributes.GetNamedItem("type").InnerText == "sword")
            {
                type = TYPE_WEAPON.SWORD;
                resrName = "sword_";
            }
            else if (weaponXml.Attributes.GetNamedItem("type").InnerText == "axe")
            {
                type = TYPE_WEAPON.AXE;
                resrName = "axe_";
            }
            else if (weaponXml.Attributes.GetNamedItem("type").InnerText == "spear")
            {
                type = TYPE_WEAPON.SPEAR;
                resrName = "spear_";
            }
            else
            {
                UnityEngine.Debug.Log("[SaveData](GameData) Invalid weapon type in weapons.txt");
            }
            resrName += weaponXml.Attributes.GetNamedItem("name").InnerText;
            enumName = Database.instance.getWeaponNameEnum(resrName);
            // resrName is reused here to carry the special attribute into getWeaponSpecialEnum.
            resrName = weaponXml.Attributes.GetNamedItem("special").InnerText;
            enumSpecial = Database.instance.getWeaponSpecialEnum(resrName);
            // Only the exact lowercase strings "true" and "false" are matched; any other value is
            // only logged.
            if (weaponXml.Attributes.GetNamedItem("unlocked").InnerText == "true")
            {
                unlocked = true;
            }
            else if (weaponXml.Attributes.GetNamedItem("unlocked").InnerText == "false")
            {
                unlocked = false;
            }
            else
            {
                UnityEngine.Debug.Log("[SaveData](GameData) Invalid unlocked value in weapons.txt");
            }
            // Each stat is read from the max attribute of its own child element.
            power = Int32.Parse(weaponXml.SelectSingleNode("power").Attributes.GetNamedItem("max").InnerText);
            finesse = Int32.Parse(weaponXml.SelectSingleNode("finesse").Attributes.GetNamedItem("max").InnerText);
            reach = Int32.Parse(weaponXml.SelectSingleNode("reach").Attributes.GetNamedItem("max").InnerText);
            allure = Int32.Parse(weaponXml.SelectSingleNode("allure").Attributes.GetNamedItem("max").InnerText);

            // One-letter class codes: c common, u uncommon, r rare, l legendary; any other letter
            // matches no case.
            switch (weaponXml.Attributes.GetNamedItem("class").InnerText)
            {
                case "c": wClass = WEAPON_CLASS.COMMON; break;
                case "u": wClass = WEAPON_CLASS.UNCOMMON; break;
                case "r": wClass = WEAPON_CLASS.RARE; break;
                case "l": wClass = WEAPON_CLASS.LEGENDARY; break;
            }

            // The order attribute is split on commas with no trimming. So "f,h,g" gives Forge,
            // Hammer, Grind in that order, while "f, h" yields " h", which falls to the default
            // branch and is logged and skipped.
            string[] sNames = weaponXml.SelectSingleNode("stations").Attributes.GetNamedItem("order").InnerText.ToString().Split(',');
            stations = new System.Collections.Generic.List<STATION>();
            foreach (string sName in sNames)
            {
                switch (sName)
                {
                    case "f": stations.Add(STATION.STATION_FORGE); break;
                    case "h": stations.Add(STATION.STATION_HAMMER); break;
                    // Here "c" means the quench station, unlike the class switch above, where "c"
                    // means common.
                    case "c": stations.Add(STATION.STATION_QUENCH); break;
                    case "g": stations.Add(STATION.STATION_GRIND); break;
                    case "w": stations.Add(STATION.STATION_WRAP); break;
                    default: UnityEngine.Debug.Log("[SaveData](GameData) Invalid station detected! Check weapons.wml."); break;
                }
            }
            // Init costs for individual weapons
            costs = new System.Collections.Generic.Dictionary<String, int>() {	// each weapon class has a different cost progression
                {"coins1", Int32.Parse(weaponXml.SelectSingleNode("tier1").Attributes.GetNamedItem("coins").InnerText) },
                {"bronze1", Int32.Parse(weaponXml.SelectSingleNode("tier1").Attributes.GetNamedItem("bronze").InnerText) },
                {"iron1", Int32.Parse(weaponXml.SelectSingleNode("tier1").Attributes.GetNamedItem("iron").InnerText) },
                {"steel1", Int32.Parse(weaponXml.SelectSingleNode("tier1").Attributes.GetNamedItem("steel").InnerText) },
                {"coins2", Int32.Parse(weaponXml.SelectSingleNode("tier2").Attributes.GetNamedItem("coins").InnerText) },
                {"bronze2", Int32.Parse(weaponXml.SelectSingleNode("tier2").Attributes.GetNamedItem("bronze").InnerText) },
                {"iron2", Int32.Parse(weaponXml.SelectSingleNode("tier2").Attributes.GetNamedItem("iron").InnerText) },
                {"steel2", Int32.Parse(weaponXml.SelectSingleNode("tier2").Attributes.GetNamedItem("steel").InnerText) },
                {"coins3", Int32.Parse(weaponXml.SelectSingleNode("tier3").Attributes.GetNamedItem("coins").InnerText) },
                {"bronze3", Int32.Parse(weaponXml.SelectSingleNode("tier3").Attributes.GetNamedItem("bronze").InnerText) },
                {"iron3", Int32.Parse(weaponXml.SelectSingleNode("tier3").Attributes.GetNamedItem("iron").InnerText) },
                {"steel3", Int32.Parse(weaponXml.SelectSingleNode("tier3").Attributes.GetNamedItem("steel").InnerText) },
                {"coins4", Int32.Parse(weaponXml.SelectSingleNode("tier4").Attributes.GetNamedItem("coins").InnerText) },
                {"bronze4", Int32.Parse(weaponXml.SelectSingleNode("tier4").Attributes.GetNamedItem("bronze").InnerText) },
                {"iron4", Int32.Parse(weaponXml.SelectSingleNode("tier4").Attributes.GetNamedItem("iron").InnerText) },
                {"steel4", Int32.Parse(weaponXml.SelectSingleNode("tier4").Attributes.GetNamedItem("steel").InnerText) }
            };
            // Dictionary.Add throws ArgumentException if two elements resolve to the same WEAPON
            // value, so each weapon must map to a distinct enum value.
            _weapons.Add(enumName, new WeaponDef(type, enumName, enumSpecial, unlocked, power, finesse, reach, allure, stations, costs, wClass));
        }

        // Set default weapon
        _currWeapon = _weapons[WEAPON.SWORD_CONAN];

        // Init levels
        _levels = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<int, LevelDef>>();
        // Five entries of five levels each; only key 1 of each inner dictionary gets true as its
        // third LevelDef argument.
        for (int i = 0; i < 5; i++)
        {
            _levels.Add(new System.Collections.Generic.Dictionary<int, LevelDef>() {
                {1, new LevelDef(i,1, true)},
                {2, new LevelDef(i,2, false)},
                {3, new LevelDef(i,3, false)},
                {4, new LevelDef(i,4, false)},
                {5, new LevelDef(i,5, false)}
            });
        }

        // Init worlds
        _worlds = new System.Collections.Generic.Dictionary<int, WorldDef>();
        bool isUnlocked = false;
        // Builds world keys 1 through 5, with isUnlocked true only for world 1.
        for (int i = 1; i < (5 + 1); i++)
        {
            isUnlocked = false;
            if (i == 1) { isUnlocked = true; }
            _worlds.Add(i, new WorldDef(i, isUnlocked));
        }

        // Init achievements
        _achievements = new System.Collections.Generic.Dictionary<string, WMAchievement>();
        // One achievement per index; for example, NUM_ACHIEVEMENTS of 3 gives achievement_0,
        // achievement_1 and achievement_2.
        for (int i = 0; i < ConstantsApp.NUM_ACHIEVEMENTS; i++)
        {
            _achievements.Add("achievement_" + i, new WMAchievement("achievement_" + i));
        }

		_highestWorldUnlocked = 1;
    }

    // -------------------------------------------------------
    //  Achievements
    // -------------------------------------------------------
    public System.Collections.Generic.Dictionary<string, WMAchievement> achievements { get { return _achievements; } }

    // -------------------------------------------------------
    //  Daily
    // -------------------------------------------------------
    public bool canSeeDaily { get { checkDaily(); return _canSeeDaily; } }

    // -------------------------------------------------------
    //  First time player logs on
    // -------------------------------------------------------
    public bool firstTimePlay { get { return _firstTimePlay; } set { _firstTimePlay = value; } }

    // -- number of times the game has been opened
	public int timesOpened { get { return _timesOpened; } }
    /// <summary>
    /// Increments the in-memory count only; nothing here saves it.
    /// </summary>
    public void logOpen() { _timesOpened++; }

    // --------------------------------------------------------
    // Highest world
    // --------------------------------------------------------
    public int highestWorldUnlocked { get { return _highestWorldUnlocked; } set { _highestWorldUnlocked = value; } }

    // Tutorial stuff
    public bool tutorialMainMenu { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialMainMenu; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialMainMenu = value; } else { _tutorialMainMenu = true; } } }
    /// <summary>
    /// Every tutorial property follows the same rule. With ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON
    /// set, the getter returns true and the setter stores true whatever it is given. With the
    /// option off, both pass straight through to the field.
    /// </summary>
    public bool tutorialHigh { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialHigh; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialHigh = value; } else { _tutorialHigh = true; } } }
    public bool tutorialLow { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialLow; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialLow = value; } else { _tutorialLow = true; } } }
    public bool tutorialRight { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialRight; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialRight = value; } else { _tutorialRight = true; } } }
    public bool tutorialWrong { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialWrong; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialWrong = value; } else { _tutorialWrong = true; } } }
    public bool tutorialCounter { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialCounter; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialCounter = value; } else { _tutorialCounter = true; } } }
    public bool tutorialSpearAtk1 { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialSpearAtk1; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialSpearAtk1 = value; } else { _tutorialSpearAtk1 = true; } } }
    public bool tutorialSpearAtk2 { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialSpearAtk2; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialSpearAtk2 = value; } else { _tutorialSpearAtk2 = true; } } }
    public bool tutorialSpearAtk3 { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialSpearAtk3; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialSpearAtk3 = value; } else { _tutorialSpearAtk3 = true; } } }
    public bool tutorialShieldAtk1 { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialShieldAtk1; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialShieldAtk1 = value; } else { _tutorialShieldAtk1 = true; } } }
    public bool tutorialShieldAtk2 { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialShieldAtk2; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialShieldAtk2 = value; } else { _tutorialShieldAtk2 = true; } } }
    public bool tutorialShieldAtk3 { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialShieldAtk3; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialShieldAtk3 = value; } else { _tutorialShieldAtk3 = true; } } }
    public bool tutorialEliteQTE { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialEliteQTE; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialEliteQTE = value; } else { _tutorialEliteQTE = true; } } }
    public bool tutorialWall { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialWall; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialWall = value; } else { _tutorialWall = true; } } }
    public bool tutorialFalling { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialFalling; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialFalling = value; } else { _tutorialFalling = true; } } }
    public bool tutorialNuke { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialNuke; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialNuke = value; } else { _tutorialNuke = true; } } }
    public bool tutorialForge { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialForge; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialForge = value; } else { _tutorialForge = true; } } }
    public bool tutorialGrind { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialGrind; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialGrind = value; } else { _tutorialGrind = true; } } }
    public bool tutorialHammer { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialHammer; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialHammer = value; } else { _tutorialHammer = true; } } }
    public bool tutorialQuench { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialQuench; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialQuench = value; } else { _tutorialQuench = true; } } }
    public bool tutorialWrap { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialWrap; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialWrap = value; } else { _tutorialWrap = true; } } }
    public bool tutorialForgeAdv { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialForgeAdv; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialForgeAdv = value; } else { _tutorialForgeAdv = true; } } }
    public bool tutorialGrindAdv { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialGrindAdv; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialGrindAdv = value; } else { _tutorialGrindAdv = true; } } }
    public bool tutorialHammerAdv { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialHammerAdv; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialHammerAdv = value; } else { _tutorialHammerAdv = true; } } }
    public bool tutorialQuenchAdv { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialQuenchAdv; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialQuenchAdv = value; } else { _tutorialQuenchAdv = true; } } }
    public bool tutorialWrapAdv { get { if (ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { return true; } else { return _tutorialWrapAdv; } } set { if (!ConstantsApp.OPTION_TUTORIALS_ALWAYS_ON) { _tutorialWrapAdv = value; } else { _tutorialWrapAdv = true; } } }

    // -------------------------------------------------------
    //  Controls layout
    // -------------------------------------------------------
    public CONTROL_TYPE controlType { get { return _controlType; } set { _controlType = value; } }

    // Inverted controls
    public bool invertedControls { get { return _flagInvertedControls; } set { _flagInvertedControls = value; } }

    // -------------------------------------------------------
    //  Player Inventory
    // -------------------------------------------------------
    public int invCoins { get { return _invCoins; } set { _invCoins = value; } }
    public int invBronze { get { return _invBronze; } set { _invBronze = value; } }
    public int invIron { get { return _invIron; } set { _invIron = value; } }
    public int invSteel { get { return _invSteel; } set { _invSteel = value; } }
    public int numNukes { get { return _numNukes; } set { _numNukes = value; } }
    public int craftingStationIndex { get { return _craftingStationIndex; } set { _craftingStationIndex = value; } }

    // -------------------------------------------------------
    //  Weapons
    // -------------------------------------------------------
    public System.Collections.Generic.Dictionary<WEAPON, WeaponDef> weapons { get { return _weapons; } set { _weapons = value; } }

    // -------------------------------------------------------
    //  Worlds
    // -------------------------------------------------------
    public System.Collections.Generic.Dictionary<int, WorldDef> worlds { get { return _worlds; } set { _worlds = value; } }

    // -------------------------------------------------------
    //  CURRENT Weapon
    // -------------------------------------------------------
    public WeaponDef currWeapon { get { return _currWeapon; } set { _currWeapon = value; } }

    // -------------------------------------------------------
    //  Levels
    // -------------------------------------------------------
    public System.Collections.Generic.List<System.Collections.Generic.Dictionary<int, LevelDef>> levels { get { return _levels; } set { _levels = value; } }

    // -------------------------------------------------------
    //  Ads
    // -------------------------------------------------------
    public DateTime lastWatched { get { return _lastWatched; } set { _lastWatched = value; } }

    // -------------------------------------------------------
    //  Language
    // -------------------------------------------------------
    public string language { get { return _language; } set { _language = value; } }

    // -------------------------------------------------------
    //  Plugins (used for initial screen settings upon boot up)
    // -------------------------------------------------------
    public bool isMusicMuted { get { return _isMusicMuted; } set { _isMusicMuted = value; } }
    public bool isSfxMuted { get { return _isSfxMuted; } set { _isSfxMuted = value; } }

    // -------------------------------------------------------
    //  Controls
    // -------------------------------------------------------
    public ControlType controls { get { return _controls; } }

    /// <summary>
    /// True for either left-side virtual layout, buttons or joystick.
    /// </summary>
    public bool areControlsOnLeft () {
        return controls.Equals (ControlType.VirtualButtonsLeft) || controls.Equals (ControlType.VirtualJoystickLeft);
    }

    /// <summary>
    /// True for either right-side virtual layout; every other layout makes both this and
    /// areControlsOnLeft false.
    /// </summary>
    public bool areControlsOnRight () {
        return controls.Equals (ControlType.VirtualButtonsRight) || controls.Equals (ControlType.VirtualJoystickRight);
    }

    /// <summary>
    /// Steps _controls back one value and wraps below zero to the last enum value. This relies on
    /// ControlType values being contiguous from 0, so that the count of Enum.GetNames minus one is
    /// the highest value.
    /// </summary>
    public void setToPreviousControl() {
        _controls = (ControlType)(_controls - 1);
        int numControls = Enum.GetNames (typeof(ControlType)).Length;
        if ((int)_controls <= -1) { // Code gets the enum of one below Swipe. Bring it back. Go one full loop.
            _controls = (ControlType)(numControls - 1);
        }

        // Skips layouts that cannot be chosen here by recursing: Controller when Unity reports no
        // joystick names, and Keyboard and FireTv always. Adjacent skipped values are passed one
        // call each, and the recursion stops at the first value none of the checks reject.
        if (UnityEngine.Input.GetJoystickNames ().Length <= 0 && _controls == ControlType.Controller) { // Controller check
            setToPreviousControl ();
        } else if (_controls == ControlType.Keyboard) { // Keyboard check
            setToPreviousControl ();
        } else if (_controls == ControlType.FireTv) { // FireTV check
			setToPreviousControl ();
		}
    }

    /// <summary>
    /// Mirror of setToPreviousControl: steps forward, wraps past the last value to Swipe, then
    /// recurses past the same skipped layouts.
    /// </summary>
    public void setToNextControl() {
        _controls = (ControlType)(_controls + 1);
        int numControls = Enum.GetNames (typeof(ControlType)).Length;
        if ((int)_controls >= numControls) { // Finished all enums. Loop to the 0th, i.e. Swipe.
            _controls = ControlType.Swipe;
        }

        if (UnityEngine.Input.GetJoystickNames ().Length <= 0 && _controls == ControlType.Controller) { // Controller check
            setToNextControl ();
        } else if (_controls == ControlType.Keyboard) { // Keyboard check
            setToNextControl ();
        } else if (_controls == ControlType.FireTv) { // Fire TV check
            setToNextControl ();
        }
    }

    // -------------------------------------------------------
    //  Functions
    // -------------------------------------------------------
    public void checkDaily() {
        // First-run branch: the stamp still equals the constructor's MinValue marker. The prompt
        // is withheld, the stamp is back-dated one day so later checks do not land here again, and
        // the save is written at once.
        if (_lastUsedDaily.CompareTo (new DateTime (DateTime.MinValue.Ticks)) == 0) { // First time running
            UnityEngine.Debug.Log ("First launch");
			_canSeeDaily = false;
			_lastUsedDaily = DateTime.Now.AddDays (-1);
			SaveData.Save ();
		}
        else if (WMUtils.isTodayOrLater (_lastUsedDaily) || !levels [2] [1].complete) { // Seen code today already or at too early in the game
			if (WMUtils.isTodayOrLater (_lastUsedDaily)) { UnityEngine.Debug.Log ("Already seen today"); }
			else if (!levels [2] [1].complete) { UnityEngine.Debug.Log ("Too early in game"); }
            _canSeeDaily = false;
        }
        else {
            UnityEngine.Debug.Log ("Can see rate us screen");
            _canSeeDaily = true;
        }
    }

    /// <summary>
    /// Records that the prompt was shown now and saves, so the date test in checkDaily withholds it
    /// again for as long as isTodayOrLater accepts this stamp.
    /// </summary>
    public void seeDaily() {
        _canSeeDaily = false;
        _lastUsedDaily = DateTime.Now;
        SaveData.Save();
    }

	/// <summary>
	/// Moves the stamp to DateTime.MaxValue, the latest representable date, and saves. _canSeeDaily
	/// is left alone, so the next canSeeDaily read decides through checkDaily.
	/// </summary>
	public void neverSeeDailyAgain() {
		_lastUsedDaily = DateTime.MaxValue;
		SaveData.Save ();
	}

    public void reset() { 
    }

	// Quicker recaller data restore targets
	public void resetTutorials() {
        // Resets 21 of the 25 tutorial flags through the properties, so the always-on option still
        // applies. It then returns the player to a fresh-start state: default weapon, starting
        // coins and metals locally and in WMCloud, inverted controls off, level results, weapons,
        // worlds, achievements and highest world.
        tutorialMainMenu = true;
        tutorialHigh = true;
        tutorialLow = true;
        tutorialRight = true;
        tutorialCounter = true;
        tutorialSpearAtk1 = true;
        tutorialSpearAtk2 = true;
        tutorialEliteQTE = true;
        tutorialWall = true;
        tutorialFalling = true;
        tutorialNuke = true;
        tutorialForge = true;
        tutorialGrind = true;
        tutorialHammer = true;
        tutorialQuench = true;
        tutorialWrap = true;
        tutorialForgeAdv = true;
        tutorialGrindAdv = true;
        tutorialHammerAdv = true;
        tutorialQuenchAdv = true;
        tutorialWrapAdv = true;
        _currWeapon = _weapons [WEAPON.SWORD_CONAN]; // Default weapon
        
		// Player inventory
		_invCoins = _START_COINS;
		_invBronze = _START_BRONZE;
		_invIron = _START_IRON;
		_invSteel = _START_STEEL;
		// The cloud values are written from the fields just reset, so both stores hold the
		// starting amounts.
		WMCloud.instance.setInt( CLOUD.INT_INV_COINS, _invCoins );
		WMCloud.instance.setInt( CLOUD.INT_INV_BRONZE, _invBronze);
		WMCloud.instance.setInt( CLOUD.INT_INV_IRON, _invIron);
		WMCloud.instance.setInt( CLOUD.INT_INV_STEEL, _invSteel);
		
		// Set to defaults
		_flagInvertedControls = false;

		firstTimePlay = true;
		
		// Level scores
		for( int i=0; i<_levels.Count; i++ ) {
			// Inner keys are walked from 1 to Count, matching the 1-based level keys the
			// constructor created.
			for( int j=1; j<=_levels[i].Count; j++ ) {
				_levels[i][j].resetResults();
			}
		}
		// After results are cleared, key 1 of the first level list entry is marked unlocked.
		_levels[0][1].unlocked = true;
		
		// Weapons
		for (int i = 1; i <= _weapons.Count; i++) {
			// Weapon values 1, 8 and 16 are reset with true and indexed without a ContainsKey
			// check, so those keys must exist. Every other value up to Count is reset with false
			// only if present.
			if( i==1 ||	i==8 || i==16 ) {
				_weapons[(WEAPON)i].resetStats(true);}
			else if( _weapons.ContainsKey((WEAPON)i) ) {
				_weapons [(WEAPON)i].resetStats (false);
			}
		}
		
		// Worlds
		for (int i = 1; i <= _worlds.Count; i++) {
			// World 1 is reset with true and the rest with false, matching the constructor's
			// unlock pattern.
			if (i == 1) {
                _worlds[i].resetStats(true);
            }
			else {
				_worlds [i].resetStats (false);
			}
		}

        // Achievements
		for (int i = 0; i < ConstantsApp.NUM_ACHIEVEMENTS; i++) {
			// Keys are rebuilt with the same "achievement_" + i pattern used in the constructor,
			// so every index below NUM_ACHIEVEMENTS must exist.
			_achievements ["achievement_" + i].reset();
        }
        
		_highestWorldUnlocked = 1;
		
		resetIAP ();
    }

	// Reset all IAP stuffs
	public void resetIAP() {
	}

	// Restore all purchases
	public void restoreIAP() {
        // Refreshes Soomla's store inventory first, then reads item balances for the two
        // purchasable weapons.
        Soomla.Store.SoomlaStore.RefreshInventory();

		// Unlock these weapons if they are already purchased on backend
		if (_weapons [WEAPON.SPEAR_WHISKER].purchased || Soomla.Store.StoreInventory.GetItemBalance (ConstantsApp.IAP_WHISKER) > 0) {
			unlockWeapon (WEAPON.SPEAR_WHISKER);
		}
		if (_weapons [WEAPON.AXE_SAURON].purchased || Soomla.Store.StoreInventory.GetItemBalance (ConstantsApp.IAP_DARK_LORD) > 0) {
			unlockWeapon (WEAPON.AXE_SAURON);
		}
	}

	public void unlockWeapon(WEAPON pWeapon) {
        UnityEngine.Debug.Log("[SaveData] (unlockWeapon)");
		// Sets both unlocked and purchased, then re-runs the collector check, so unlocking the
		// last weapon grants the achievement at once. Throws KeyNotFoundException if pWeapon is
		// not in _weapons.
		_weapons [pWeapon].unlocked = true;
		_weapons [pWeapon].purchased = true;
		checkAllWeaponsUnlocked ();
	}

    // -------------------------------------------------------
    //  ACHIEVEMENTSsssssss
    // -------------------------------------------------------
	public void checkAllWeaponsUnlocked() {
		// Counts unlocked weapons over integer keys 1..Count, leaving out AXE_EISENHORN and
		// SPEAR_GRIFFIN, and grants THE_COLLECTOR when the count reaches Count minus 2. For
		// example, with 20 weapons, 18 counted weapons must be unlocked.
		int wepsUnlocked = 0;
		for (int i = 1; i <= _weapons.Count; i++) {
			if (i != (int)WEAPON.AXE_EISENHORN && i != (int)WEAPON.SPEAR_GRIFFIN && _weapons [(WEAPON)i].unlocked) {
                wepsUnlocked++;
            }
        }
        if (wepsUnlocked == _weapons.Count - 2) { // (-2) not counting EVENT weapons
            AchievementManager.instance.unlockAchievement( ACHIEVEMENT.THE_COLLECTOR );
        }
        UnityEngine.Debug.Log("[SaveData] (checkAllWeaponsUnlocked) num unlocked: " + wepsUnlocked);
    }

    public void checkAllLevelsComplete() {
        // Walks every level list entry and keys 1 to 5, so totLevels grows by 5 per entry. For
        // example, 5 entries give 25, and FAMILY_HONOR is granted only when all 25 report
        // complete.
        int totLevels = 0, totCompleted = 0;
		for (int i = 0; i < _levels.Count; i++) {
            for (int j = 1; j < 5 + 1; j++) {
                if (_levels[i][j].complete ) {
                    totCompleted++;
                }
				totLevels++;
            }
        }
        if (totLevels == totCompleted) {
            AchievementManager.instance.unlockAchievement( ACHIEVEMENT.FAMILY_HONOR );
        }
    }

    // -------------------------------------------------------
    //  CHEATS
    // -------------------------------------------------------
    public void unlockEverything() {
		// Unlocks and calls maxTier on every weapon key 1..Count except AXE_EISENHORN and
		// SPEAR_GRIFFIN, which stay as they were.
		for (int i = 1; i <= _weapons.Count; i++) {
			if (i != (int)WEAPON.AXE_EISENHORN && i != (int)WEAPON.SPEAR_GRIFFIN) {
				_weapons [(WEAPON)i].unlocked = true;
				_weapons [(WEAPON)i].maxTier ();
				
			}
		}
		
        // Writes the cheat amounts to WMCloud first and then reads them back into the local
        // fields, so both stores end with the same values; numNukes is set only locally.
        WMCloud.instance.setInt(CLOUD.INT_INV_COINS, 99999);
        WMCloud.instance.setInt(CLOUD.INT_INV_BRONZE, 9999);
        WMCloud.instance.setInt(CLOUD.INT_INV_IRON, 9999);
        WMCloud.instance.setInt(CLOUD.INT_INV_STEEL, 9999);
        numNukes = 99;

        invCoins = WMCloud.instance.getInt(CLOUD.INT_INV_COINS);
        invBronze = WMCloud.instance.getInt(CLOUD.INT_INV_BRONZE);
        invIron = WMCloud.instance.getInt(CLOUD.INT_INV_IRON);
        invSteel = WMCloud.instance.getInt(CLOUD.INT_INV_STEEL);
		
		// Skip tutorials
		
		tutorialMainMenu = false;
		tutorialWrong = false;
		tutorialWrap = false;
		tutorialRight = false;
		tutorialQuench = false;
		tutorialLow = false;
		tutorialHigh = false;
		tutorialHammer = false;
		tutorialGrind = false;
		tutorialForge = false;
		tutorialEliteQTE = false;
		tutorialSpearAtk1 = false;
		tutorialSpearAtk2 = false;
		tutorialSpearAtk3 = false;
		tutorialShieldAtk1 = false;
		tutorialShieldAtk2 = false;
		tutorialShieldAtk3 = false;
		tutorialCounter = false;
		tutorialWall = false;
		tutorialFalling = false;
		tutorialNuke = false;
		tutorialWrapAdv = false;
		tutorialQuenchAdv = false;
		tutorialHammerAdv = false;
		tutorialGrindAdv = false;
		tutorialForgeAdv = false;

		firstTimePlay = false;
		
		
		// ------------------------------------------------
		//  Unlock worlds
		// ------------------------------------------------
		highestWorldUnlocked = 5;
		for (int i = 1; i <= worlds.Count; i++) {
			worlds[i].unlocked = true;
		}
        
        // ------------------------------------------------
        //  Level unlocks and scores
        // ------------------------------------------------
		for (int i = 0; i < levels.Count; i++) {
			for (int j = 1; j <= levels[i].Count; j++) {
				
				// Each level is passed five 1s to levelComplete and unlocked. Levels 1 to 3 then
				// get stars equal to their number, while levels 4 and 5 keep whatever
				// levelComplete left.
				levels [i] [j].levelComplete (1,1,1,1,1);
				levels [i] [j].unlocked = true;
                switch (j) {
                    case 1: case 2: case 3: levels[i][j].stars = j; break;
                }

            }
		}

        // ------------------------------------------------
        //  Achievements
        // ------------------------------------------------
        AchievementManager.instance.unlockAchievement( ACHIEVEMENT.FOR_THE_GLORY_1 ); 
		AchievementManager.instance.unlockAchievement( ACHIEVEMENT.FOR_THE_GLORY_2 ); 
		AchievementManager.instance.unlockAchievement( ACHIEVEMENT.FOR_THE_GLORY_3 ); 
		AchievementManager.instance.unlockAchievement( ACHIEVEMENT.FOR_THE_GLORY_4 ); 
		AchievementManager.instance.unlockAchievement( ACHIEVEMENT.FOR_THE_GLORY_5 ); 
		
        // Run last so both checks see the levels and weapons changed above; each grants its
        // achievement only if its count is met.
        checkAllLevelsComplete();
        checkAllWeaponsUnlocked();

    }

}
