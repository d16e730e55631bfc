/*
 * Keeps achievement progress in the saved game and mirrors it into the IAchievement objects held
 * by WMCloud for reporting through Unity's Social API. Both dictionaries are keyed "achievement_"
 * plus the ACHIEVEMENT enum's integer value. unlockAchievement sets progress to 100, saves,
 * records the index and raises the popup event. It then refreshes every cloud entry through
 * convertToServer and only after that reports the unlocked one. checkPerfectionist unlocks one
 * achievement from the state of others and from weapon tiers, and the sprite lookups give each
 * achievement's complete or incomplete icon.
 */
using UnityEngine;
using System;

using UnityEngine.SocialPlatforms;

public class AchievementManager {
	/// <summary>
	/// Created lazily on the first read of instance; every later read returns the same object, and
	/// nothing else assigns it.
	/// </summary>
	private static AchievementManager _instance;
	public static AchievementManager instance {
		get {
			if(_instance == null) {
				_instance = new AchievementManager();
			}
			return _instance;
		}
	}

	private static Action<bool> _progressCallback;

	// set of info processing

	public void convertToServer() {
		// Indices run from 0 to Count-1 and are cast to ACHIEVEMENT, so the save data is expected
		// to hold entries keyed "achievement_0" upward with no gaps, one per enum value in order.
		for(int i = 0; i < SaveData.savedGame.achievements.Count; i++) {
			string key = "achievement_"+i.ToString();
			string id = string.Empty;
			// A new IAchievement is built on each pass but stored only when the cloud has no entry
			// for the key; an existing entry is instead edited in place, so its object is kept.
			IAchievement achievement = Social.CreateAchievement();
			// The id is the fixed prefix string followed by the suffix from _getGooglePlayID; an
			// unlisted enum value leaves only the prefix.
			achievement.id = "YOUR_GOOGLE_PLAY_ACHIEVEMENT_PREFIX"+this._getGooglePlayID((ACHIEVEMENT)i);
			achievement.percentCompleted = (double)(SaveData.savedGame.achievements[key].percentCompleted);

			if(!WMCloud.instance.achievements.ContainsKey(key)) {
				Debug.Log("[AchievementManager] no data present so adding to array");
				WMCloud.instance.achievements.Add(key, achievement);
			} else {
				Debug.Log("[AchievementManager]  data present so editing");

				WMCloud.instance.achievements[key].id = "YOUR_GOOGLE_PLAY_ACHIEVEMENT_PREFIX"+this._getGooglePlayID((ACHIEVEMENT)i);


				WMCloud.instance.achievements[key].percentCompleted = (double)SaveData.savedGame.achievements[key].percentCompleted;
			}
		}
	}

	/// <summary>
	/// For an enum value of 3 the key is "achievement_3", and that same key addresses both the save
	/// entry and the cloud entry.
	/// </summary>
	public void unlockAchievement(ACHIEVEMENT pAchievement) {
		int index = (int)pAchievement;
		string key = "achievement_"+index.ToString();
		string id = string.Empty;
		id = "YOUR_GOOGLE_PLAY_ACHIEVEMENT_PREFIX"+this._getGooglePlayID(pAchievement);

		// Repeat unlocks return here, before any save, popup or report. The exact comparison holds
		// because this method writes exactly 100.0f. Unlike getAchievement, nothing here adds an
		// absent entry.
		if(SaveData.savedGame.achievements[key].percentCompleted == 100.0f) return;
		SaveData.savedGame.achievements[key].percentCompleted = 100.0f;

		// save it locally
		SaveData.Save();
		// The index is stored before the popup event is raised, and that event carries no keys of
		// its own.
		WMCloud.instance.setInt(CLOUD.INT_LAST_ACHIEVEMENT, index);
		// if there's any graphics to do, do 'em
		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.OPEN_ACHIEVEMENT_POPUP));

		// Must run before ReportProgress: it creates the cloud entry for this key if absent and
		// copies the new 100 percent into it.
		convertToServer();

		// The callback only logs. A failed report changes nothing locally, and because local
		// progress is already 100, a later call for the same achievement returns at the early
		// check rather than reporting again.
		WMCloud.instance.achievements[key].ReportProgress((bool result) => {
			if(result) {
				Debug.Log("[AchievementManager] success reported progress.");
			} else {
				Debug.Log("[AchievementManager] failed to report progress.");
			}
		});

		Debug.Log("[AchievementManager] achievement: "+key+" unlocked: "+SaveData.savedGame.achievements[key].percentCompleted);
	}

	/// <summary>
	/// Always yields an entry: an absent key is first filled with a new WMAchievement. That entry
	/// is added under tempA.id but read back by key, so this relies on the WMAchievement
	/// constructor setting id to the string it is given. SaveData.Save is not called here.
	/// </summary>
	public WMAchievement getAchievement(ACHIEVEMENT pAchievement) {
		int index = (int)pAchievement;
		string key = "achievement_"+index.ToString();

		if(!SaveData.savedGame.achievements.ContainsKey(key)) {
			Debug.Log("[AchievementManager] (getAchievement) no achievement "+key+" found.");
			WMAchievement tempA = new WMAchievement(key);
			SaveData.savedGame.achievements.Add(tempA.id, tempA);
		}

		return SaveData.savedGame.achievements[key];
	}

	// support conversions
	private string _getAppleID(ACHIEVEMENT pAchievement) {
		// Returns a per-achievement string for each of the 14 listed enum values; any other value
		// falls through to an empty string.
		switch(pAchievement) {
		case ACHIEVEMENT.COMBO_CRAFTSMAN				: return "90";
		case ACHIEVEMENT.COMBO_GOD 						: return "91";
		case ACHIEVEMENT.DESTROYER_OF_GENERALS 	: return "94";
		case ACHIEVEMENT.FAMILY_HONOR 					: return "97";
		case ACHIEVEMENT.FOR_THE_GLORY_1 				: return "98";
		case ACHIEVEMENT.FOR_THE_GLORY_2 				: return "56";
		case ACHIEVEMENT.FOR_THE_GLORY_3 				: return "57";
		case ACHIEVEMENT.FOR_THE_GLORY_4 				: return "58";
		case ACHIEVEMENT.FOR_THE_GLORY_5 				: return "59";
		case ACHIEVEMENT.IRON_SKIN 							: return "95";
		case ACHIEVEMENT.ON_FIRE 								: return "96";
		case ACHIEVEMENT.PERFECTIONIST 					: return "60";
		case ACHIEVEMENT.SMITHING_PERFECTION 		: return "93";
		case ACHIEVEMENT.THE_COLLECTOR 					: return "92";
		}
		return string.Empty;
	}

	private string _getGooglePlayID(ACHIEVEMENT pAchievement) {
		// Supplies the suffix appended to the prefix in convertToServer and unlockAchievement;
		// unlisted values return an empty string.
		switch(pAchievement) {
		case ACHIEVEMENT.COMBO_CRAFTSMAN				: return "AQ";
		case ACHIEVEMENT.COMBO_GOD 						: return "Ag";
		case ACHIEVEMENT.DESTROYER_OF_GENERALS 	: return "BQ";
		case ACHIEVEMENT.FAMILY_HONOR 					: return "CA";
		case ACHIEVEMENT.FOR_THE_GLORY_1 				: return "CQ";
		case ACHIEVEMENT.FOR_THE_GLORY_2 				: return "Cg";
		case ACHIEVEMENT.FOR_THE_GLORY_3 				: return "Cw";
		case ACHIEVEMENT.FOR_THE_GLORY_4 				: return "DA";
		case ACHIEVEMENT.FOR_THE_GLORY_5 				: return "DQ";
		case ACHIEVEMENT.IRON_SKIN 							: return "Bg";
		case ACHIEVEMENT.ON_FIRE 								: return "Bw";
		case ACHIEVEMENT.PERFECTIONIST 					: return "Dg";
		case ACHIEVEMENT.SMITHING_PERFECTION 		: return "BA";
		case ACHIEVEMENT.THE_COLLECTOR 					: return "Aw";
		}
		return string.Empty;
	}

	// check perfectionist
	public void checkPerfectionist() {
		int maxWeapons = 0;
		// i runs from 1 to Count inclusive and is cast to WEAPON, so weapon entries are expected
		// under enum values 1 through Count.
		for(int i = 1; i <= SaveData.savedGame.weapons.Count; i++) {
			WEAPON weapon = (WEAPON)i;
			// Only tier-4 weapons count, and KATANA and KING_RETRIBUTION are skipped even at tier
			// 4.
			if(SaveData.savedGame.weapons[weapon].getTierCurrent() == 4 && weapon != WEAPON.KATANA && weapon != WEAPON.KING_RETRIBUTION) {
				maxWeapons ++;
			}
		}

		Debug.Log("[AchievementManager] (checkPerfectionist) num max weapons: "+maxWeapons+" == 21 for perfection");

		// All five FOR_THE_GLORY achievements must be complete and every counted weapon must be at
		// tier 4; with 23 weapons, for example, maxWeapons must be 21. Each getAchievement call
		// may add an absent save entry. Once PERFECTIONIST is unlocked, further calls end early
		// inside unlockAchievement.
		if(
			this.getAchievement(ACHIEVEMENT.FOR_THE_GLORY_1).completed &&
			this.getAchievement(ACHIEVEMENT.FOR_THE_GLORY_2).completed &&
			this.getAchievement(ACHIEVEMENT.FOR_THE_GLORY_3).completed &&
			this.getAchievement(ACHIEVEMENT.FOR_THE_GLORY_4).completed &&
			this.getAchievement(ACHIEVEMENT.FOR_THE_GLORY_5).completed &&
			maxWeapons == SaveData.savedGame.weapons.Count-2) { // excluding katana and kingRetribution
			this.unlockAchievement(ACHIEVEMENT.PERFECTIONIST);
		}
	}

	// incomplete assets
	public SPRITE getIncompleteAsset(ACHIEVEMENT pAchievement) {
		// Incomplete icons are the _2 sprites. All five FOR_THE_GLORY values share one incomplete
		// icon but get distinct complete icons in getCompleteAsset, and unlisted values give
		// SPRITE.NONE.
		switch(pAchievement) {
		case ACHIEVEMENT.COMBO_CRAFTSMAN 		: return SPRITE.award_icon_combo_craftsman_2;
		case ACHIEVEMENT.COMBO_GOD 				: return SPRITE.award_icon_combo_god_2;
		case ACHIEVEMENT.DESTROYER_OF_GENERALS	: return SPRITE.award_icon_destroyer_generals_2;
		case ACHIEVEMENT.FAMILY_HONOR 			: return SPRITE.award_icon_family_honor_2;
		case ACHIEVEMENT.FOR_THE_GLORY_1 		: return SPRITE.award_icon_glory_all_2;
		case ACHIEVEMENT.FOR_THE_GLORY_2 		: return SPRITE.award_icon_glory_all_2;
		case ACHIEVEMENT.FOR_THE_GLORY_3 		: return SPRITE.award_icon_glory_all_2;
		case ACHIEVEMENT.FOR_THE_GLORY_4 		: return SPRITE.award_icon_glory_all_2;
		case ACHIEVEMENT.FOR_THE_GLORY_5 		: return SPRITE.award_icon_glory_all_2;
		case ACHIEVEMENT.IRON_SKIN 				: return SPRITE.award_icon_iron_skin_2;
		case ACHIEVEMENT.ON_FIRE 				: return SPRITE.award_icon_on_fire_2;
		case ACHIEVEMENT.PERFECTIONIST 			: return SPRITE.award_icon_perfectionist_2;
		case ACHIEVEMENT.SMITHING_PERFECTION 	: return SPRITE.award_icon_smithing_perfection_2;
		case ACHIEVEMENT.THE_COLLECTOR 			: return SPRITE.award_icon_the_collector_2;
		}
		return SPRITE.NONE;
	}

	// complete assets
	public SPRITE getCompleteAsset(ACHIEVEMENT pAchievement) {
		switch(pAchievement) {
		case ACHIEVEMENT.COMBO_CRAFTSMAN 		: return SPRITE.award_icon_combo_craftsman_1;
		case ACHIEVEMENT.COMBO_GOD 				: return SPRITE.award_icon_combo_god_1;
		case ACHIEVEMENT.DESTROYER_OF_GENERALS	: return SPRITE.award_icon_destroyer_generals_1;
		case ACHIEVEMENT.FAMILY_HONOR 			: return SPRITE.award_icon_family_honor_1;
		case ACHIEVEMENT.FOR_THE_GLORY_1 		: return SPRITE.award_icon_glory_germania_1;
		case ACHIEVEMENT.FOR_THE_GLORY_2 		: return SPRITE.award_icon_glory_shogun_1;
		case ACHIEVEMENT.FOR_THE_GLORY_3 		: return SPRITE.award_icon_glory_crusade_1;
		case ACHIEVEMENT.FOR_THE_GLORY_4 		: return SPRITE.award_icon_glory_invasion_1;
		case ACHIEVEMENT.FOR_THE_GLORY_5 		: return SPRITE.award_icon_glory_stronghold_1;
		case ACHIEVEMENT.IRON_SKIN 				: return SPRITE.award_icon_iron_skin_1;
		case ACHIEVEMENT.ON_FIRE 				: return SPRITE.award_icon_on_fire_1;
		case ACHIEVEMENT.PERFECTIONIST 			: return SPRITE.award_icon_perfectionist_1;
		case ACHIEVEMENT.SMITHING_PERFECTION 	: return SPRITE.award_icon_smithing_perfection_1;
		case ACHIEVEMENT.THE_COLLECTOR 			: return SPRITE.award_icon_the_collector_1;
		}
		return SPRITE.NONE;
	}
}
