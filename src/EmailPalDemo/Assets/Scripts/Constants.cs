/*
 * Declares the game's shared vocabulary: enums, two delegate types and a table of string
 * constants, with no behaviour of its own. Most FLOW members are OPEN/CLOSE pairs of navigation
 * events, SCREEN names the screens themselves, and SCREEN_STATE gives a screen's phase. The input,
 * quick-time-event and scoring enums describe gestures and grading, and SOUND with SOUND_FOLDER
 * name audio entries. Every enum is numbered implicitly from zero in declaration order, so any
 * code that stores or compares the numeric values depends on that order.
 */
using UnityEngine;

/// <summary>
/// Navigation events rather than screens. Most members come in _OPEN/_CLOSE pairs, while a few,
/// such as SPLASH_OPEN, QUIT_GAME, GAME_WIN and SHOPUP_PURCHASE, are single events. Adding a member
/// anywhere but the end renumbers every member after it.
/// </summary>
public enum FLOW {
	SPLASH_OPEN,
	MAIN_MENU_OPEN,
	COLLECTION_OPEN,
	ARMORY_OPEN,
	WEAPON_DETAIL_OPEN,
	
	CRAFTING_OPEN,
	CRAFTING_GAMEPLAY_MENU_OPEN,
	CRAFTING_GAMEPLAY_MENU_CLOSE,
	CRAFTING_HELP_OPEN,
	CRAFTING_HELP_CLOSE,
	CRAFTING_RESULT_OPEN,
	CRAFTING_RESULT_CLOSE,
	
	OVERWORLD_OPEN,
	LEVEL_MAP_OPEN,
	
	FIGHTING_OPEN,
	FIGHTING_GAMEPLAY_MENU_OPEN,
	FIGHTING_GAMEPLAY_MENU_CLOSE,
	FIGHTING_HELP_OPEN,
	FIGHTING_HELP_CLOSE,
	FIGHTING_RESULT_OPEN,
	FIGHTING_RESULT_CLOSE,
	
	STORY_INTRO_OPEN,
	
	GAMEPLAY_MENU_OPEN,
	GAMEPLAY_MENU_CLOSE,
	
	QUIT_CONFIRM_OPEN,
	QUIT_CONFIRM_CLOSE,
	
	CREDITS_OPEN,
	CREDITS_CLOSE,
	
	OPTIONS_OPEN,
	OPTIONS_CLOSE,
	
	QUIT_GAME,
	
	END_GAME_CLOSE,
	
	GAME_LOSE,
	GAME_WIN,
	
	HELP_OPEN,
	HELP_CLOSE,

	RATE_US_OPEN,
	RATE_US_CLOSE,

	/// <summary>
	/// The shop has two opening events, one from gameplay and one otherwise, and a single
	/// SHOP_CLOSE closes both.
	/// </summary>
	SHOP_OPEN_FROM_GAME,
	SHOP_OPEN,
	SHOP_CLOSE,
	PURCHASE_OPEN,
	PURCHASE_CLOSE,

	VIDEO_OPEN,
	VIDEO_CLOSE,

	LOADING_OPEN,

	SETTINGS_OPEN,
	SETTINGS_CLOSE,

	REWARD_OPEN,
	REWARD_CLOSE,

	EULA_OPEN,
	EULA_CLOSE,

	PRIVACY_OPEN,
	PRIVACY_CLOSE,

	SHARE_OPEN,
	SHARE_CLOSE,

	SHOPUP_OPEN,
	SHOPUP_CLOSE,
	SHOPUP_PURCHASE,

	LEVEL_REQUIREMENTS_OPEN,
	LEVEL_REQUIREMENTS_CLOSE,

	CRAFTING_TUTORIAL_OPEN,
	CRAFTING_TUTORIAL_CLOSE,

	CRAFTING_REQUIREMENTS_OPEN,
	CRAFTING_REQUIREMENTS_CLOSE,

	RESET_DATA_OPEN,
	RESET_DATA_CLOSE,

	ACHIEVEMENTS_OPEN,
	ACHIEVEMENTS_CLOSE,

	IAP_OPEN,
	IAP_CLOSE,

	LEVEL_LOCKED_OPEN,
	LEVEL_LOCKED_CLOSE,

	ITEM_PURCHASE_OPEN,
	ITEM_PURCHASE_CLOSE,

	IAP_RESTORE_OPEN,
	IAP_RESTORE_CLOSE
}

/// <summary>
/// Screen identifiers, kept separate from FLOW, and the two enums do not map one to one. For
/// example, the single FIGHTING_RESULT_OPEN event has two screens here, FIGHTING_RESULT_LOSE and
/// FIGHTING_RESULT_WIN.
/// </summary>
public enum SCREEN {
	LOGOS,
	MAIN_MENU,
	COLLECTION,
	ARMORY,
	WEAPON_DETAIL,
	
	CRAFTING_HUD,
	CRAFTING_GAMEPLAY_MENU,
	CRAFTING_HELP,
	CRAFTING_RESULT,
	
	OVERWORLD,
	
	FIGHTING_HUD,
	FIGHTING_GAMEPLAY_MENU,
	FIGHTING_HELP,
	FIGHTING_RESULT_LOSE,
	FIGHTING_RESULT_WIN,
	
	STORY_HUD,
	SPLASH,
	GAMEPLAY_HUD,
	GAMEPLAY_MENU,
	
	HELP,
	QUIT_CONFIRM,
	OPTIONS,
	END_GAME,
	
	PURCHASE_EX,
	SHOP,
	SETTINGS,
	
	VIDEO,
	LOADING,
	REWARD,
	CREDITS,
	EULA,
	PRIVACY_POLICY,
	SHARE_POPUP,
	SHOP_POPUP,
	
	CRAFTING_TUTORIAL,
	CRAFTING_REQUIREMENTS,
	CONTROL_MESSAGE,
	RESET_DATA,
	LEVEL_REQUIREMENTS,

	ACHIEVEMENTS,
	IAP,
	LEVEL_LOCKED,

	ITEM_PURCHASED,
	IAP_RESTORED_MESAGE,

	RATE_US
}

/// <summary>
/// NONE is declared last, so a default-initialised SCREEN_STATE field holds IN, not NONE.
/// </summary>
public enum SCREEN_STATE {
	IN,
	OPEN,
	CLOSE,
	NONE
}

/// <summary>
/// Callback type that takes no arguments and returns nothing, so any parameterless void method or
/// lambda can be assigned to it.
/// </summary>
public delegate void FadeDelegate();

/// <summary>
/// NONE is the zero value, so an unassigned swipe field reads as no swipe.
/// </summary>
public enum POINTER_SWIPE {
	NONE,
	LEFT,
	RIGHT,
	UP,
	DOWN
}

/// <summary>
/// Callback that reports the outcome of one quick-time event: its type, whether it passed, two
/// position values and a rotation.
/// </summary>
public delegate void QteResult(QTE_TYPE pType, bool pPass, float pPosX, float pPosY, float pRot);

/// <summary>
/// Declared internal, so only this assembly can use it; MISS is the default value.
/// </summary>
internal enum GRADE {
	MISS,
	GOOD,
	PERFECT
}

public enum SCORE_UNIT_TYPE {
	SECONDS_TAKEN,
	SECONDS_REMAINING,
	HITS
}

internal enum GrindBladeState {IDLE, FLIPPING};
internal enum GrindSparksType { YELLOW, BLUE, NONE };

/// <summary>
/// DOWN is the zero value, so an unset phase reads as DOWN rather than as a neutral state.
/// </summary>
public enum INPUT_PHASE {DOWN, UP, MOVE};

internal enum MOVE_TYPE {
	SWIPE_UP,
	SWIPE_DOWN,
	TAP_DOWN,
	TAP_UP,
	SWIPE_LEFT,
	SWIPE_RIGHT
}

/// <summary>
/// NONE as the zero value gives an unset QTE_TYPE a neutral meaning.
/// </summary>
public enum QTE_TYPE {
	NONE,
	SWIPE,
	TAP,
	CONNECT
}

/// <summary>
/// Grouped by source: mouse, touch, joystick, keyboard (with SPACE, ESC and CONFIRM), virtual
/// controls, then four-direction sets for the right stick, left stick and d-pad.
/// </summary>
public enum INPUT_TYPE {
	MOUSE,
	MOUSER,
	UP_TOUCH,
	DOWN_TOUCH,
	LEFT_TOUCH,
	RIGHT_TOUCH,

	UP_JOYSTICK,
	DOWN_JOYSTICK,
	LEFT_JOYSTICK,
	RIGHT_JOYSTICK,

	SPACE,
	ESC,
	CONFIRM,
	UP_KEYBOARD,
	DOWN_KEYBOARD,
	LEFT_KEYBOARD,
	RIGHT_KEYBOARD,

	UP_VIRTUAL,
	DOWN_VIRTUAL,
	LEFT_VIRTUAL,
	RIGHT_VIRTUAL,

	UP_FIRE_RSTICK,
	DOWN_FIRE_RSTICK,
	LEFT_FIRE_RSTICK,
	RIGHT_FIRE_RSTICK,

	UP_FIRE_LSTICK,
	DOWN_FIRE_LSTICK,
	LEFT_FIRE_LSTICK,
	RIGHT_FIRE_LSTICK,

	UP_FIRE_DPAD,
	DOWN_FIRE_DPAD,
	LEFT_FIRE_DPAD,
	RIGHT_FIRE_DPAD
}

public enum FONT {
	NONE,
	Avenir_White,
	Butch_Sundance
}

/// <summary>
/// Purchasable items, internal to this assembly; the semicolon after the closing brace is legal and
/// has no effect.
/// </summary>
internal enum IAP {
	FIVE_PACK,
	TWELVE_PACK,
	INFINITE_PACK,
	WHISKER,
	DARK_LORD
};

/// <summary>
/// Achievement identifier strings are const, so they can be used as switch case labels and
/// attribute arguments. Each value is ACHIEVEMENT_ID_ followed by the upper-cased part of the
/// member name after achievement_, e.g. achievement_on_fire gives ACHIEVEMENT_ID_ON_FIRE.
/// </summary>
public static class GPGSIds {
	// Achievements
	public const string achievement_perfectionist = "ACHIEVEMENT_ID_PERFECTIONIST";
	public const string achievement_on_fire = "ACHIEVEMENT_ID_ON_FIRE";
	public const string achievement_combo_god = "ACHIEVEMENT_ID_COMBO_GOD";
	public const string achievement_combo_craftsman = "ACHIEVEMENT_ID_COMBO_CRAFTSMAN";
	public const string achievement_destroyer_of_generals = "ACHIEVEMENT_ID_DESTROYER_OF_GENERALS";
	public const string achievement_for_the_glory_pt_1 = "ACHIEVEMENT_ID_FOR_THE_GLORY_PT_1";
	public const string achievement_for_the_glory_pt_2 = "ACHIEVEMENT_ID_FOR_THE_GLORY_PT_2";
	public const string achievement_for_the_glory_pt_3 = "ACHIEVEMENT_ID_FOR_THE_GLORY_PT_3";
	public const string achievement_for_the_glory_pt_4 = "ACHIEVEMENT_ID_FOR_THE_GLORY_PT_4";
	public const string achievement_for_the_glory_pt_5 = "ACHIEVEMENT_ID_FOR_THE_GLORY_PT_5";
	public const string achievement_family_honor = "ACHIEVEMENT_ID_FAMILY_HONOR";
	public const string achievement_smithing_perfection = "ACHIEVEMENT_ID_SMITHING_PERFECTION";
	public const string achievement_the_collector = "ACHIEVEMENT_ID_THE_COLLECTOR";
	public const string achievement_iron_skin = "ACHIEVEMENT_ID_IRON_SKIN";
}

/// <summary>
/// NONE is zero, so an unset sound field names no entry. Members mix case, underscores and digits,
/// and Enum.ToString and Enum.Parse use those names exactly as written, so renaming a member
/// changes that text.
/// </summary>
public enum SOUND {
	NONE,
	agintro,
	flesh_hit_quick1,
	flesh_rip_short,
	flesh_rip_short2,
	scrape1_high,
	wood_hit1,
	wood_hit3,
	wood_hit5,
	wood_hit6,
	metal_sword_hone2,
	metal_sword_hone3,
	metal_sword_hone4,
	metal_sword_hone7_down,
	metal_sword_slice4,
	maa_wind,
	maa_wind_fast,
	milesfromtomorrowland_actionapp_sfx_ice2,
	milesfromtomorrowland_actionapp_sfx_ice3,
	milesfromtomorrowland_actionapp_sfx_ice4,
	maa_sfx_sauron_hit,
	cat_meow_happy_03,
	cat_meow_little_angry_02,
	cat_purring_happy_01,
	CrashWood,
	metal_dang2_low,
	breath_blow_sfx,
	breath_in_sfx,
	metal_ding4,
	metal_ding7,
	metal_dong4,
	SEE_18_41_Death_Planet_Muhrbeck_669044,
	SEE_18_42_Reaction_Twist_Muhrbeck_669045_slamonly,
	SwordShing52,
	yhah1_low_slow,
	eeeehhhn1_low,
	haweerr1_low_distance,
	hit_hard_wet,
	hit_wet,
	hit_wet2,
	ha,
	hah3,
	huhh1,
	metal_dang2_high,
	metal_sword_hit_sword2,
	huuh1,
	huuuunnn1,
	huuuuuoooo1_alt,
	huwaaah1_low_distance,
	ahh1_low,
	egh_low,
	oogh2,
	sb4_sfx_countdown_boom,
	Swish09,
	Tomahawk1,
	Tomahawk2,
	flesh_sword_stab_01,
	coins_drop1,
	coins_shake1,
	coins_drop_chunky1,
	Ilmarinen_hammer,
	Ilmarinen_quench_slow,
	maa_music_crafting_sting_lose,
	maa_music_crafting_sting_win,
	maa_music_menu_hammerhitsonly,
	maa_music_boss,
	maa_music_holyland,
	maa_music_holyland_sting_lose,
	maa_music_holyland_sting_win,
	maa_music_germania,
	maa_music_germania_sting_lose,
	maa_music_germania_sting_win,
	maa_music_greece,
	maa_music_greece_sting_lose,
	maa_music_greece_sting_win,
	maa_sfx_battleambiance_4,
	maa_music_japan,
	maa_music_japan_sting_lose,
	maa_music_japan_sting_win,
	maa_music_middleearth,
	maa_music_middleearth_sting_lose,
	maa_music_middleearth_sting_win,
	maa_music_menu,
	maa_music_story,
	maa_music_story_sting_lose,
	maa_music_story_sting_win,
	lg_wind_loop,
	maa_sfx_axedrop,
	maa_sfx_catapult_firing,
	maa_sfx_catapult_impact_1,
	maa_sfx_catapult_impact_2,
	maa_sfx_catapult_impact_3,
	maa_sfx_chain_in,
	maa_sfx_chain_out,
	maa_sfx_chain_scroll,
	maa_sfx_flagpole,
	maa_sfx_flamefwoosh,
	maa_sfx_grinder_loop,
	maa_sfx_negative_hit,
	maa_sfx_negative_loop,
	maa_sfx_pointcounter,
	maa_sfx_pointcounter_shorter,
	maa_sfx_positive_hit,
	maa_sfx_positive_loop,
	maa_sfx_rockhit,
	maa_sfx_rocksmash,
	maa_sfx_starchoir_1,
	maa_sfx_starchoir_2,
	maa_sfx_starchoir_3,
	maa_sfx_starslam,
	maa_sfx_steambubbles_ending,
	maa_sfx_storm_loop,
	maa_sfx_wrapping_loop,
	metal_sword_hone5_removedsilence,
	sb4_sfx_wing_flaps,
	metal_dang2_even_higher,
	rope_tension,
	sword_small_clang07,
	sword_whoosh06,
	sword_whoosh09,
	sword_whoosh14,
	torch_dungeon02,
	metal_sword_hone5,
	maa_vo_boss_1,
	maa_vo_boss_2,
	maa_vo_boss_3,
	maa_vo_boss_4,
	maa_vo_boss_5,
	maa_vo_story_1,
	maa_vo_story_2,
	maa_vo_story_3,
	maa_vo_story_4,
	maa_vo_story_5,
	wood_dign_1,
	wood_sword_hit_1
}

/// <summary>
/// Audio folder categories, again with NONE as the zero default; as with SOUND, ToString returns
/// the member name as spelled.
/// </summary>
public enum SOUND_FOLDER {
	NONE,
	Sound,
	AttackHitFlesh,
	AttackHitHammer,
	AttackHitHone,
	AttackHitIce,
	AttackHitSauron,
	AttackHitWhisker,
	Block,
	CraftingResults,
	EliteAttack,
	EliteDeath,
	EliteHurt,
	EnemyAttack,
	EnemyClash,
	EnemyDeathHighCombo,
	EnemyDeathLowCombo,
	FallingArrow,
	Get,
	Spend,
	Crafting,
	Boss,
	Crusade,
	Germania,
	Invasion,
	Fighting,
	Shogun,
	Stronghold,
	Menu,
	Story,
	New,
	Parry,
	SwapWeapons,
	Intro
}
