/*
 * A lazily created singleton serves as a lookup table that translates between weapon enums, the
 * lowercase weapon strings used in save data and texture paths, asset ids, and per-world sprites,
 * music, enemies and hazards. The static weapons array sets the shared weapon order:
 * getWeaponIndex and getFirstWeaponOfType both return positions in it. setWeaponTextureByTier
 * chains getWeaponNameString or getWeaponNameEnum with SaveData.savedGame to build a Resources
 * path and apply a texture. The world lookups all accept world numbers 0 to 5. Anything outside
 * their tables falls back to a NONE value, an empty string or a default icon, and some of them log
 * when that happens.
 */
using UnityEngine;

/// <summary>
/// Holds no instance fields, so every instance method depends only on its arguments, the static
/// arrays and global state such as SaveData and WMCloud.
/// </summary>
class Database {
	//singleton
	private static Database _instance = null;
	public static Database instance {
		get {
			// The first read of instance creates the object, and every later read returns that
			// same object.
			if (_instance == null) {
				_instance = new Database();
			}
			return _instance;
		}
	}

	//settings
	public static WEAPON[] weapons = new WEAPON[] { WEAPON.SWORD_CONAN, WEAPON.SWORD_FROST, WEAPON.SWORD_KATANA, WEAPON.SWORD_SHAMSHIR, WEAPON.SWORD_SCIMITAR, WEAPON.SWORD_ZENITH, WEAPON.SWORD_SKULL, 
													WEAPON.AXE_BATTLE, WEAPON.AXE_DRAGON, WEAPON.AXE_STONE, WEAPON.AXE_MAGIC, WEAPON.AXE_MJOLNIR, WEAPON.AXE_GIMLI, WEAPON.AXE_SAURON, WEAPON.AXE_EIKTHYRNIR,
													WEAPON.SPEAR_SPARTAN, WEAPON.SPEAR_VENOM, WEAPON.SPEAR_KAGEMUSHA, WEAPON.SPEAR_HEAVEN, WEAPON.SPEAR_NEPTUNE, WEAPON.SPEAR_AEGLOS, WEAPON.SPEAR_CRESCENT, WEAPON.SPEAR_WHISKER }; 

	/// <summary>
	/// Both entries here also appear in weapons, so this is a subset of the main list rather than
	/// extra weapons.
	/// </summary>
	public static WEAPON[] iaps = new WEAPON[] { WEAPON.AXE_SAURON, WEAPON.SPEAR_WHISKER };

	/// <summary>
	/// Compares pWeapon.name against the weapons array in order and returns the first matching
	/// position. For example, AXE_BATTLE gives 7. A null pWeapon throws when .name is read.
	/// </summary>
	public int getWeaponIndex (WeaponDef pWeapon) {
		for (int i = 0; i < weapons.Length; i++) {
			if (weapons[i] == pWeapon.name) {
				return (i);
			}
		}
		Debug.Log ("[Database](getWeaponIndex) Didn't find weapon in database array.");
		// A miss returns 0, which is also SWORD_CONAN's index, so callers cannot tell a missing
		// weapon from the first sword. Only the log line shows the difference.
		return (0);
	}

	//get first weapon of type
	public int getFirstWeaponOfType (TYPE_WEAPON pType) {
		for (int i = 0; i < weapons.Length; i++) {
			// Looks up each weapon's saved record by enum and checks its type. Because the loop
			// follows the weapons array, swords are tested before axes and axes before spears. The
			// first match wins.
			if (SaveData.savedGame.weapons[weapons[i]].type == pType) {
				return (i);
			}
		}
		Debug.Log ("[Database](getFirstWeaponOfType) Didn't find weapon of this type in database array.");
		// As in getWeaponIndex, finding no weapon of the type gives 0, the same as a match on the
		// first array entry.
		return (0);
	}

	//weapon enum helpers
	public WEAPON getWeaponNameEnum (string pWeapon) {
		// The comparison is exact and case-sensitive, so "Sword_Conan" or a name with trailing
		// spaces falls through to the log and WEAPON.NONE. This mirrors getWeaponNameString for
		// the 23 listed weapons. "none" is not listed, so the round trip NONE → "none" → NONE
		// happens only through this fallback.
		if (pWeapon == "sword_conan") { return WEAPON.SWORD_CONAN; }
		if (pWeapon == "sword_frost") { return WEAPON.SWORD_FROST; }
		if (pWeapon == "sword_katana") { return WEAPON.SWORD_KATANA; }
		if (pWeapon == "sword_shamshir") { return WEAPON.SWORD_SHAMSHIR; }
		if (pWeapon == "sword_scimitar") { return WEAPON.SWORD_SCIMITAR; }
		if (pWeapon == "sword_zenith") { return WEAPON.SWORD_ZENITH; }
		if (pWeapon == "sword_skull") { return WEAPON.SWORD_SKULL; }
		if (pWeapon == "axe_battle") { return WEAPON.AXE_BATTLE; }
		if (pWeapon == "axe_stone") { return WEAPON.AXE_STONE; }
		if (pWeapon == "axe_magic") { return WEAPON.AXE_MAGIC; }
		if (pWeapon == "axe_dragon") { return WEAPON.AXE_DRAGON; }
		if (pWeapon == "axe_mjolnir") { return WEAPON.AXE_MJOLNIR; }
		if (pWeapon == "axe_sauron") { return WEAPON.AXE_SAURON; }
		if (pWeapon == "axe_gimli") { return WEAPON.AXE_GIMLI; }
		if (pWeapon == "axe_eikthyrnir") { return WEAPON.AXE_EIKTHYRNIR; }
		if (pWeapon == "spear_spartan") { return WEAPON.SPEAR_SPARTAN; }
		if (pWeapon == "spear_venom") { return WEAPON.SPEAR_VENOM; }
		if (pWeapon == "spear_kagemusha") { return WEAPON.SPEAR_KAGEMUSHA; }
		if (pWeapon == "spear_neptune") { return WEAPON.SPEAR_NEPTUNE; }
		if (pWeapon == "spear_heaven") { return WEAPON.SPEAR_HEAVEN; }
		if (pWeapon == "spear_aeglos") { return WEAPON.SPEAR_AEGLOS; }
		if (pWeapon == "spear_crescent") { return WEAPON.SPEAR_CRESCENT; }
		if (pWeapon == "spear_whisker") { return WEAPON.SPEAR_WHISKER; }
		Debug.Log("[Database](getWeaponNameEnum) Didn't find enum of weapon string.");
		return WEAPON.NONE;
	}

	/// <summary>
	/// These strings become the texture path prefix in setWeaponTextureByTier. Changing one means
	/// renaming the matching "&lt;name&gt;_tier_&lt;n&gt;" resources too, or those loads find
	/// nothing.
	/// </summary>
	public string getWeaponNameString (WEAPON pWeapon) {
		switch (pWeapon) {
		case WEAPON.SWORD_CONAN: return "sword_conan";
		case WEAPON.SWORD_FROST: return "sword_frost";
		case WEAPON.SWORD_KATANA: return "sword_katana";
		case WEAPON.SWORD_SHAMSHIR: return "sword_shamshir";
		case WEAPON.SWORD_SCIMITAR: return "sword_scimitar";
		case WEAPON.SWORD_ZENITH: return "sword_zenith";
		case WEAPON.SWORD_SKULL: return "sword_skull";
		case WEAPON.AXE_BATTLE: return "axe_battle";
		case WEAPON.AXE_STONE: return "axe_stone";
		case WEAPON.AXE_MAGIC: return "axe_magic";
		case WEAPON.AXE_DRAGON: return "axe_dragon";
		case WEAPON.AXE_MJOLNIR: return "axe_mjolnir";
		case WEAPON.AXE_SAURON: return "axe_sauron";
		case WEAPON.AXE_GIMLI: return "axe_gimli";
		case WEAPON.AXE_EIKTHYRNIR: return "axe_eikthyrnir";
		case WEAPON.SPEAR_SPARTAN: return "spear_spartan";
		case WEAPON.SPEAR_VENOM: return "spear_venom";
		case WEAPON.SPEAR_KAGEMUSHA: return "spear_kagemusha";
		case WEAPON.SPEAR_NEPTUNE: return "spear_neptune";
		case WEAPON.SPEAR_HEAVEN: return "spear_heaven";
		case WEAPON.SPEAR_AEGLOS: return "spear_aeglos";
		case WEAPON.SPEAR_CRESCENT: return "spear_crescent";
		case WEAPON.SPEAR_WHISKER: return "spear_whisker";
		}
		Debug.Log("[Database](getWeaponNameString) Didn't find string of weapon enum.");
		return "none";
	}

	/// <summary>
	/// pIsUI picks between two parallel families, UI_ assets and GAME_ assets, for the same weapon.
	/// Some asset names differ from the weapon names, such as SWORD_SHAMSHIR → sword_leonidas and
	/// SPEAR_NEPTUNE → spear_trident. The pairing lives in these switches and not in matching
	/// names.
	/// </summary>
	public ASSET getWeaponAsset (WEAPON pWeapon, bool pIsUI) {
		// The UI and game switches list the same 23 weapons. A weapon added to one switch but not
		// the other returns ASSET.NONE in the other mode.
		if (pIsUI == true) {
			switch (pWeapon) {
			case WEAPON.SWORD_CONAN: return ASSET.UI_sword_barbarian;
			case WEAPON.SWORD_FROST: return ASSET.UI_sword_frost;
			case WEAPON.SWORD_KATANA: return ASSET.UI_sword_katana;
			case WEAPON.SWORD_SHAMSHIR: return ASSET.UI_sword_leonidas;
			case WEAPON.SWORD_SCIMITAR: return ASSET.UI_sword_scimitar;
			case WEAPON.SWORD_ZENITH: return ASSET.UI_sword_zenith;
			case WEAPON.SWORD_SKULL: return ASSET.UI_sword_skull;
			case WEAPON.AXE_BATTLE: return ASSET.UI_axe_battle;
			case WEAPON.AXE_STONE: return ASSET.UI_axe_stone;
			case WEAPON.AXE_MAGIC: return ASSET.UI_axe_magic;
			case WEAPON.AXE_DRAGON: return ASSET.UI_axe_dragon;
			case WEAPON.AXE_MJOLNIR: return ASSET.UI_axe_mjolnir;
			case WEAPON.AXE_SAURON: return ASSET.UI_axe_sauron;
			case WEAPON.AXE_GIMLI: return ASSET.UI_axe_gimli;
			case WEAPON.AXE_EIKTHYRNIR: return ASSET.UI_axe_eikthyrnir;
			case WEAPON.SPEAR_SPARTAN: return ASSET.UI_spear_spartan;
			case WEAPON.SPEAR_VENOM: return ASSET.UI_spear_snakes;
			case WEAPON.SPEAR_KAGEMUSHA: return ASSET.UI_spear_kagemusha;
			case WEAPON.SPEAR_NEPTUNE: return ASSET.UI_spear_trident;
			case WEAPON.SPEAR_HEAVEN: return ASSET.UI_spear_crusader;
			case WEAPON.SPEAR_AEGLOS: return ASSET.UI_spear_aeglos;
			case WEAPON.SPEAR_CRESCENT: return ASSET.UI_spear_crescent;
			case WEAPON.SPEAR_WHISKER: return ASSET.UI_spear_whisker;
			}
			// Reached for WEAPON.NONE or any enum value not listed above.
			Debug.Log("[Database](getWeaponNameAsset) This weapon isn't added to the enum.");
			return ASSET.NONE;
		} else {
			switch (pWeapon) {
			case WEAPON.SWORD_CONAN: return ASSET.GAME_sword_barbarian;
			case WEAPON.SWORD_FROST: return ASSET.GAME_sword_frost;
			case WEAPON.SWORD_KATANA: return ASSET.GAME_sword_katana;
			case WEAPON.SWORD_SHAMSHIR: return ASSET.GAME_sword_leonidas;
			case WEAPON.SWORD_SCIMITAR: return ASSET.GAME_sword_scimitar;
			case WEAPON.SWORD_ZENITH: return ASSET.GAME_sword_zenith;
			case WEAPON.SWORD_SKULL: return ASSET.GAME_sword_skull;
			case WEAPON.AXE_BATTLE: return ASSET.GAME_axe_battle;
			case WEAPON.AXE_STONE: return ASSET.GAME_axe_stone;
			case WEAPON.AXE_MAGIC: return ASSET.GAME_axe_magic;
			case WEAPON.AXE_DRAGON: return ASSET.GAME_axe_dragon;
			case WEAPON.AXE_MJOLNIR: return ASSET.GAME_axe_mjolnir;
			case WEAPON.AXE_SAURON: return ASSET.GAME_axe_sauron;
			case WEAPON.AXE_GIMLI: return ASSET.GAME_axe_gimli;
			case WEAPON.AXE_EIKTHYRNIR: return ASSET.GAME_axe_eikthyrnir;
			case WEAPON.SPEAR_SPARTAN: return ASSET.GAME_spear_spartan;
			case WEAPON.SPEAR_VENOM: return ASSET.GAME_spear_snakes;
			case WEAPON.SPEAR_KAGEMUSHA: return ASSET.GAME_spear_kagemusha;
			case WEAPON.SPEAR_NEPTUNE: return ASSET.GAME_spear_trident;
			case WEAPON.SPEAR_HEAVEN: return ASSET.GAME_spear_crusader;
			case WEAPON.SPEAR_AEGLOS: return ASSET.GAME_spear_aeglos;
			case WEAPON.SPEAR_CRESCENT: return ASSET.GAME_spear_crescent;
			case WEAPON.SPEAR_WHISKER: return ASSET.GAME_spear_whisker;
			}
			Debug.Log("[Database](getWeaponNameAsset) This weapon isn't added to the enum");
			return ASSET.NONE;
		}
	}

	/// <summary>
	/// Builds "Textures/Weapons/&lt;name&gt;_tier_&lt;tier&gt;" and assigns the loaded texture to
	/// the material of rootTransform's first child. An empty wepName means the currently equipped
	/// weapon, and a tTierOverride of 0 means the saved current tier. Because 0 is the "no
	/// override" marker, tier 0 cannot be forced through this parameter.
	/// </summary>
	public void setWeaponTextureByTier (Element pWeapon, string wepName = "", int tTierOverride = 0) {
		if (wepName == string.Empty) {
			if (tTierOverride == 0) {
				// No name and no override: both the name and the tier come from
				// SaveData.savedGame.currWeapon.
				pWeapon.rootTransform.GetChild (0).GetComponent<Renderer>().material.mainTexture = Resources.Load ("Textures/Weapons/" + instance.getWeaponNameString (SaveData.savedGame.currWeapon.name) + "_tier_" + SaveData.savedGame.currWeapon.getTierCurrent().ToString(), typeof(Texture)) as Texture;
			} else {
				// No name but an override: the current weapon's name is kept and the tier is
				// replaced. For example, with currWeapon SPEAR_VENOM and override 3, the path is
				// "Textures/Weapons/spear_venom_tier_3".
				pWeapon.rootTransform.GetChild (0).GetComponent<Renderer>().material.mainTexture = Resources.Load ("Textures/Weapons/" + instance.getWeaponNameString (SaveData.savedGame.currWeapon.name) + "_tier_" + tTierOverride.ToString(), typeof(Texture)) as Texture;
			}
		} else {
			if (tTierOverride == 0) {
				// A name without an override: wepName is turned back into an enum to find that
				// weapon's saved record and current tier. The int is appended without ToString,
				// and string concatenation produces the same text. An unrecognised wepName becomes
				// WEAPON.NONE for that lookup.
				pWeapon.rootTransform.GetChild (0).GetComponent<Renderer>().material.mainTexture = Resources.Load ("Textures/Weapons/" + wepName + "_tier_" + SaveData.savedGame.weapons[Database.instance.getWeaponNameEnum(wepName)].getTierCurrent(), typeof(Texture)) as Texture;
			} else {
				// A name and an override: no save data is read. For example, "axe_stone" with 2
				// loads "Textures/Weapons/axe_stone_tier_2". If no texture sits at that path,
				// Resources.Load returns null, and the material's texture is set to null.
				pWeapon.rootTransform.GetChild (0).GetComponent<Renderer>().material.mainTexture = Resources.Load ("Textures/Weapons/" + wepName + "_tier_" + tTierOverride.ToString(), typeof(Texture)) as Texture;
			}
		}
	}

	/// <summary>
	/// "none" and any unrecognised string both return WEAPON_SPECIAL.NONE. Only the unrecognised
	/// case reaches the log line, so the two can be told apart only in the log.
	/// </summary>
	public WEAPON_SPECIAL getWeaponSpecialEnum (string pWeaponSpecial) {
		if (pWeaponSpecial == "none") { return WEAPON_SPECIAL.NONE; }
		if (pWeaponSpecial == "ice") { return WEAPON_SPECIAL.ICE; }
		if (pWeaponSpecial == "bonus_elites") { return WEAPON_SPECIAL.BONUS_ELITES; }
		if (pWeaponSpecial == "revive") { return WEAPON_SPECIAL.REVIVE; }
		if (pWeaponSpecial == "combo_double") { return WEAPON_SPECIAL.COMBO_DOUBLE; }
		if (pWeaponSpecial == "light") { return WEAPON_SPECIAL.LIGHT; }
		if (pWeaponSpecial == "decapitate") { return WEAPON_SPECIAL.DECAPITATE; }
		if (pWeaponSpecial == "shake") { return WEAPON_SPECIAL.SHAKE; }
		if (pWeaponSpecial == "bonus_coin") { return WEAPON_SPECIAL.BONUS_COIN; }
		if (pWeaponSpecial == "fire") { return WEAPON_SPECIAL.FIRE; }
		if (pWeaponSpecial == "lightning") { return WEAPON_SPECIAL.LIGHTNING; }
		if (pWeaponSpecial == "sauron") { return WEAPON_SPECIAL.SAURON; }
		if (pWeaponSpecial == "bonus_mat") { return WEAPON_SPECIAL.BONUS_MAT; }
		if (pWeaponSpecial == "deer") { return WEAPON_SPECIAL.DEER; }
		if (pWeaponSpecial == "poison") { return WEAPON_SPECIAL.POISON; }
		if (pWeaponSpecial == "dark") { return WEAPON_SPECIAL.DARK; }
		if (pWeaponSpecial == "water") { return WEAPON_SPECIAL.WATER; }
		if (pWeaponSpecial == "zoom_out") { return WEAPON_SPECIAL.ZOOM_OUT; }
		if (pWeaponSpecial == "hearty") { return WEAPON_SPECIAL.HEARTY; }
		if (pWeaponSpecial == "fireworks") { return WEAPON_SPECIAL.FIREWORKS; }
		if (pWeaponSpecial == "cat") { return WEAPON_SPECIAL.CAT; }
		Debug.Log("[Database](getWeaponEffectEnum) Didn't find enum of effect string.");
		return WEAPON_SPECIAL.NONE;
	}

	//world select helper
	public SPRITE getWorldSelectAsset (int pIndex) {
		// The germania icon is the starting value, so index 0, negative numbers and anything above
		// 5 all return it silently. Only 2 to 5 give a different sprite.
		SPRITE lReturn = SPRITE.scenario_select_icon_germania;
		switch (pIndex) {
		case 1: lReturn = SPRITE.scenario_select_icon_germania; break;
		case 2: lReturn = SPRITE.scenario_select_icon_shogun; break;
		case 3: lReturn = SPRITE.scenario_select_icon_mideast; break;
		case 4: lReturn = SPRITE.scenario_select_icon_300; break;
		case 5: lReturn = SPRITE.scenario_select_icon_helmdeep; break;
		}
		return lReturn;
	}

	//UI helpers
	public string getWorldString (int pIndex) {
		// Index 0 is the tutorial and 1 to 5 are the scenario worlds. Any other index logs and
		// returns string.Empty.
		switch (pIndex) {
		case 0: return ConstantsApp.WORLD_TUTORIAL;
		case 1: return ConstantsApp.WORLD_GERMANIA;
		case 2: return ConstantsApp.WORLD_SHOGUN;
		case 3: return ConstantsApp.WORLD_3;
		case 4: return ConstantsApp.WORLD_4;
		case 5: return ConstantsApp.WORLD_5;
		}
		Debug.Log("[Database](getWorldString) No string for this world number!"); 
		return string.Empty;
	}

	/// <summary>
	/// Indexed the same way as getWorldString, with 0 for the story/tutorial track. Out-of-range
	/// worlds return SOUND.NONE without logging.
	/// </summary>
	public SOUND getWorldMusic (int pIndex) {
		switch (pIndex) {
		case 0: return SOUND.maa_music_story;
		case 1: return SOUND.maa_music_germania;
		case 2: return SOUND.maa_music_japan;
		case 3: return SOUND.maa_music_holyland;
		case 4: return SOUND.maa_music_greece;
		case 5: return SOUND.maa_music_middleearth;
		}
		return SOUND.NONE;
	}

	/// <summary>
	/// The win sting follows the same 0 to 5 order as getWorldMusic, so a world's music and stings
	/// stay matched by index.
	/// </summary>
	public SOUND getWorldStingWin (int pIndex) {
		switch (pIndex) {
		case 0: return SOUND.maa_music_story_sting_win;
		case 1: return SOUND.maa_music_germania_sting_win;
		case 2: return SOUND.maa_music_japan_sting_win;
		case 3: return SOUND.maa_music_holyland_sting_win;
		case 4: return SOUND.maa_music_greece_sting_win;
		case 5: return SOUND.maa_music_middleearth_sting_win;
		}
		return SOUND.NONE;
	}

	/// <summary>
	/// Parallel to getWorldStingWin. A new world needs entries in all three sound tables and in
	/// getWorldString.
	/// </summary>
	public SOUND getWorldStingLose (int pIndex) {
		switch (pIndex) {
		case 0: return SOUND.maa_music_story_sting_lose;
		case 1: return SOUND.maa_music_germania_sting_lose;
		case 2: return SOUND.maa_music_japan_sting_lose;
		case 3: return SOUND.maa_music_holyland_sting_lose;
		case 4: return SOUND.maa_music_greece_sting_lose;
		case 5: return SOUND.maa_music_middleearth_sting_lose;
		}
		return SOUND.NONE;
	}

	//enemy helpers
	public TYPE_ENEMY getEnemyType (string pType) {
		// The inverse of getEnemyString. The short words "spear" and "shield" map to the *_COUNTER
		// types, so the data strings differ from the enum names.
		if (pType == "high") { return TYPE_ENEMY.HIGH; }
		if (pType == "low") { return TYPE_ENEMY.LOW; }
		if (pType == "right") { return TYPE_ENEMY.RIGHT; }
		if (pType == "spear") { return TYPE_ENEMY.SPEAR_COUNTER; }
		if (pType == "shield") { return TYPE_ENEMY.SHIELD_COUNTER; }
		if (pType == "elite") { return TYPE_ENEMY.ELITE; }
		if (pType == "boss") { return TYPE_ENEMY.BOSS; }
		Debug.Log("[Database](getEnemyType) Didn't find enum of enemy type.");
		return TYPE_ENEMY.NONE;
	}

	/// <summary>
	/// Returns string.Empty for TYPE_ENEMY.NONE or unlisted types, after logging.
	/// </summary>
	public string getEnemyString (TYPE_ENEMY pType) {
		switch (pType) {
		case TYPE_ENEMY.HIGH: return "high";
		case TYPE_ENEMY.LOW: return "low";
		case TYPE_ENEMY.RIGHT: return "right";
		case TYPE_ENEMY.SPEAR_COUNTER: return "spear";
		case TYPE_ENEMY.SHIELD_COUNTER: return "shield";
		case TYPE_ENEMY.ELITE: return "elite";
		case TYPE_ENEMY.BOSS: return "boss";
		}
		Debug.Log("[Database](getEnemyString) Didn't find enemy string to match this type.");
		return string.Empty;
	}

	/// <summary>
	/// Worlds 0 and 1 share a table. All five tables give the same assets for HIGH, LOW, RIGHT and
	/// both counter types. They differ only in ELITE, where ELITE_1 is used for worlds 0, 1, 3 and
	/// 5 and ELITE_2 for worlds 2 and 4, and in BOSS, where world n uses BOSS_n and world 0 reuses
	/// BOSS_1.
	/// </summary>
	public ASSET getEnemyAsset (int pWorld, TYPE_ENEMY pType) {
		switch (pWorld) {
			case 0: case 1:
				switch (pType) {
				case TYPE_ENEMY.HIGH:
					// Draws a number from the shared WMCloud random source. 0 gives the axe
					// variant, 1 gives the sword variant, and any other value gives ASSET.NONE.
					// Repeated calls for HIGH can therefore return different assets.
					switch (WMCloud.instance.random.getRandomInt(0, 1))
					{
						case 0: return ASSET.Enemy_Axe_HIGH;
						case 1: return ASSET.Enemy_Sword_HIGH;
						default: return ASSET.NONE;
					}
				case TYPE_ENEMY.LOW:
					switch (WMCloud.instance.random.getRandomInt(0, 1))
					{
						case 0: return ASSET.Enemy_Axe_LOW;
						case 1: return ASSET.Enemy_Sword_LOW;
						default: return ASSET.NONE;
					}
				case TYPE_ENEMY.RIGHT:
						// RIGHT has no random pick; it always uses the axe model in every world.
						return ASSET.Enemy_Axe_RIGHT;
				case TYPE_ENEMY.SPEAR_COUNTER:
						return ASSET.Enemy_SPEAR_COUNTER;
				case TYPE_ENEMY.SHIELD_COUNTER:
						return ASSET.Enemy_SHIELD_COUNTER;
				case TYPE_ENEMY.ELITE:
						return ASSET.Enemy_ELITE_1;
				case TYPE_ENEMY.BOSS:
						return ASSET.Enemy_BOSS_1;
				}
				// Reached within a known world when pType is NONE or unlisted. The return here
				// ends the world case before the next one, as C# requires.
				Debug.Log("[Database](getEnemyAsset) Didn't find enemy asset to match this type.");
				return ASSET.NONE;
			case 2:
				switch (pType) {
				case TYPE_ENEMY.HIGH:
					switch (WMCloud.instance.random.getRandomInt(0, 1))
					{
						case 0: return ASSET.Enemy_Axe_HIGH;
						case 1: return ASSET.Enemy_Sword_HIGH;
						default: return ASSET.NONE;
					}
				case TYPE_ENEMY.LOW:
					switch (WMCloud.instance.random.getRandomInt(0, 1))
					{
						case 0: return ASSET.Enemy_Axe_LOW;
						case 1: return ASSET.Enemy_Sword_LOW;
						default: return ASSET.NONE;
					}
				case TYPE_ENEMY.RIGHT:
						return ASSET.Enemy_Axe_RIGHT;
				case TYPE_ENEMY.SPEAR_COUNTER:
						return ASSET.Enemy_SPEAR_COUNTER;
				case TYPE_ENEMY.SHIELD_COUNTER:
						return ASSET.Enemy_SHIELD_COUNTER;
				case TYPE_ENEMY.ELITE:
						// World 2 differs from worlds 0 and 1 only in the elite and boss assets.
						return ASSET.Enemy_ELITE_2;
				case TYPE_ENEMY.BOSS:
						return ASSET.Enemy_BOSS_2;
				}
				Debug.Log("[Database](getEnemyAsset) Didn't find enemy asset to match this type.");
				return ASSET.NONE;
			case 3:
				switch (pType) {
				case TYPE_ENEMY.HIGH:
					switch (WMCloud.instance.random.getRandomInt(0, 1))
					{
						case 0: return ASSET.Enemy_Axe_HIGH;
						case 1: return ASSET.Enemy_Sword_HIGH;
						default: return ASSET.NONE;
					}
				case TYPE_ENEMY.LOW:
					switch (WMCloud.instance.random.getRandomInt(0, 1))
					{
						case 0: return ASSET.Enemy_Axe_LOW;
						case 1: return ASSET.Enemy_Sword_LOW;
						default: return ASSET.NONE;
					}
				case TYPE_ENEMY.RIGHT:
						return ASSET.Enemy_Axe_RIGHT;
				case TYPE_ENEMY.SPEAR_COUNTER:
						return ASSET.Enemy_SPEAR_COUNTER;
				case TYPE_ENEMY.SHIELD_COUNTER:
						return ASSET.Enemy_SHIELD_COUNTER;
				case TYPE_ENEMY.ELITE:
						return ASSET.Enemy_ELITE_1;
				case TYPE_ENEMY.BOSS:
						// World 3 goes back to ELITE_1 and has its own boss.
						return ASSET.Enemy_BOSS_3;
				}
				Debug.Log("[Database](getEnemyAsset) Didn't find enemy asset to match this type.");
				return ASSET.NONE;
			case 4:
				switch (pType) {
				case TYPE_ENEMY.HIGH:
					switch (WMCloud.instance.random.getRandomInt(0, 1))
					{
						case 0: return ASSET.Enemy_Axe_HIGH;
						case 1: return ASSET.Enemy_Sword_HIGH;
						default: return ASSET.NONE;
					}
				case TYPE_ENEMY.LOW:
					switch (WMCloud.instance.random.getRandomInt(0, 1))
					{
						case 0: return ASSET.Enemy_Axe_LOW;
						case 1: return ASSET.Enemy_Sword_LOW;
						default: return ASSET.NONE;
					}
				case TYPE_ENEMY.RIGHT:
						return ASSET.Enemy_Axe_RIGHT;
				case TYPE_ENEMY.SPEAR_COUNTER:
						return ASSET.Enemy_SPEAR_COUNTER;
				case TYPE_ENEMY.SHIELD_COUNTER:
						return ASSET.Enemy_SHIELD_COUNTER;
				case TYPE_ENEMY.ELITE:
						return ASSET.Enemy_ELITE_2;
				case TYPE_ENEMY.BOSS:
						// World 4 shares ELITE_2 with world 2 and has its own boss.
						return ASSET.Enemy_BOSS_4;
				}
				Debug.Log("[Database](getEnemyAsset) Didn't find enemy asset to match this type.");
				return ASSET.NONE;
			case 5:
				switch (pType) {
				case TYPE_ENEMY.HIGH:
					switch (WMCloud.instance.random.getRandomInt(0, 1))
					{
						case 0: return ASSET.Enemy_Axe_HIGH;
						case 1: return ASSET.Enemy_Sword_HIGH;
						default: return ASSET.NONE;
					}
				case TYPE_ENEMY.LOW:
					switch (WMCloud.instance.random.getRandomInt(0, 1))
					{
						case 0: return ASSET.Enemy_Axe_LOW;
						case 1: return ASSET.Enemy_Sword_LOW;
						default: return ASSET.NONE;
					}
				case TYPE_ENEMY.RIGHT:
						return ASSET.Enemy_Axe_RIGHT;
				case TYPE_ENEMY.SPEAR_COUNTER:
						return ASSET.Enemy_SPEAR_COUNTER;
				case TYPE_ENEMY.SHIELD_COUNTER:
						return ASSET.Enemy_SHIELD_COUNTER;
				case TYPE_ENEMY.ELITE:
						return ASSET.Enemy_ELITE_1;
				case TYPE_ENEMY.BOSS:
						// World 5 uses ELITE_1 and BOSS_5.
						return ASSET.Enemy_BOSS_5;
				}
				Debug.Log("[Database](getEnemyAsset) Didn't find enemy asset to match this type.");
				return ASSET.NONE;
		}
		// Reached only for world numbers outside 0 to 5.
		Debug.Log("[Database](getEnemyAsset) Didn't find enemy asset to match this world and type.");
		return ASSET.NONE;
	}

	//destruct helpers
	public ASSET getDestructibleAsset (int pWorld) {
		switch (pWorld) {
			// Every valid world gets the same barricade, so the world number here only separates
			// known worlds from the NONE fallback.
			case 0: case 1: case 2: case 3: case 4: case 5:
				return ASSET.Barricade;
		}
		Debug.Log("[Database](getDestructibleAsset) Didn't find destructible asset to match this world and type.");
		return ASSET.NONE;
	}

	//arrow helpers
	public ASSET getFallingArrowAsset (int pWorld) {
		switch (pWorld) {
			case 0: case 1: case 2: case 3: case 4: case 5:		 
				// As with destructibles, every world from 0 to 5 shares the same falling-arrow
				// asset.
				return ASSET.temp_fallingarrow;
		}
		Debug.Log("[Database](getDestructibleAsset) Didn't find destructible asset to match this world and type.");
		return ASSET.NONE;
	}

	/// <summary>
	/// Pairs with getDownArrowAsset: up uses the _1 asset and down uses the matching _2 asset.
	/// Worlds 0 and 1 get regular arrows, world 2 fire arrows, world 3 regular catapult shots, and
	/// worlds 4 and 5 fire catapult shots.
	/// </summary>
	public ASSET getUpArrowAsset (int pWorld) {
		switch (pWorld) {
			case 0: case 1:		 
				return ASSET.Incoming_Arrows_Reg_1;
			case 2:		 
				return ASSET.Incoming_Arrows_Fire_1;
			case 3:		 
				return ASSET.Incoming_Catapult_Reg_1;
			case 4: case 5:		 
				return ASSET.Incoming_Catapult_Fire_1;
		}
		Debug.Log("[Database](getDestructibleAsset) Didn't find destructible asset to match this world and type.");
		return ASSET.NONE;
	}

	/// <summary>
	/// Keep this world grouping identical to getUpArrowAsset so each world's up and down hazards
	/// come from the same set. Worlds outside 0 to 5 log and return ASSET.NONE.
	/// </summary>
	public ASSET getDownArrowAsset (int pWorld) {
		switch (pWorld) {
			case 0: case 1:		 
				return ASSET.Incoming_Arrows_Reg_2;
			case 2:		 
				return ASSET.Incoming_Arrows_Fire_2;
			case 3:		 
				return ASSET.Incoming_Catapult_Reg_2;
			case 4: case 5:		 
				return ASSET.Incoming_Catapult_Fire_2;
		}
		Debug.Log("[Database](getDestructibleAsset) Didn't find destructible asset to match this world and type.");
		return ASSET.NONE;
	}
}
