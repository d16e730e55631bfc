using System;
using UnityEngine;
using System.Xml;

/// <summary>
/// Serializable so it can be written with binary serialization along with the rest of the save
/// data.
/// </summary>
[System.Serializable]
public class LevelDef{
	int _world;
	int _day;
	
	bool _unlocked;
	bool _complete;
	bool _perfect;

	TYPE_WEAPON _levelUnlockType;
	WEAPON_CLASS _levelUnlockClass;
	int _levelUnlockTier;

	int _stars;
	
	int _percentComplete;
	int _perfectScore;
	
	int _bestScore;
	int _bestTime;
	int _bestCombo;
	int _bestHeads;
	int _bestKills;

	WEAPON _weaponUnlock;
	WEAPON _weaponPerfect;
	
	

	/// <summary>
	/// Loads "world_" plus (_world + 1), so world is zero-based while the XML files start at 1:
	/// world 0 reads Data/xml/world_1. Only level nodes whose index equals _day are used.
	/// </summary>
	public LevelDef(int pWorld, int pDay, bool pUnlocked){
		_world = pWorld;
		_day = pDay;
		_unlocked = pUnlocked;
		_complete = false;
		_perfect = false;
		
		_stars = 0;
		_percentComplete = 0;
		_bestScore = 0;
		// Starts at 9999 so that any first recorded time is lower and replaces it.
		_bestTime = 9999;
		_bestCombo = 0;
		_bestHeads = 0;
		_bestKills = 0;
		
		//create xml
		XmlDocument lxmlDoc =  WMUtils.createXml(WMCloud.instance.assets.loadResourceText("Data/xml/world_" + (_world+1)));
		
		//find perfect score
		_perfectScore = 0;
		// The combo carries over from enemies into destructibles and stops rising at MAX_COMBO.
		// Three plain enemies below the cap give 3 * SCORE_PER_ENEMY + 0 + 1 + 2.
		int currentCombo = 0;
		
		foreach (XmlNode lnode in lxmlDoc.SelectSingleNode("world").SelectNodes("level")){
			
			//check is our index matches the listed index
			if(int.Parse(lnode.Attributes.GetNamedItem("index").InnerText) == _day){
				
				//check enemies
				foreach(XmlNode lnode2 in lnode.SelectNodes("enemy")){
					
					// The combo is added before it is raised, so the first hit earns no combo
					// bonus.
					_perfectScore = _perfectScore + (ConstantsApp.SCORE_PER_ENEMY + currentCombo);
					
					//add more score if its an elite or boss
					if(lnode2.Attributes.GetNamedItem("type").InnerText == "elite" || lnode2.Attributes.GetNamedItem("type").InnerText == "boss"){
						// The elite and boss bonus is flat and never scaled by the combo.
						_perfectScore = _perfectScore + ConstantsApp.SCORE_BONUS_ELITE;
					}
					
					//raise combo
					if(currentCombo < ConstantsApp.MAX_COMBO){
						currentCombo++;
					}
				}
				
				//check destructibles
				foreach(XmlNode lnode3 in lnode.SelectNodes("destructible")){
					
					_perfectScore = _perfectScore + (ConstantsApp.SCORE_PER_ENEMY + currentCombo);
					
					//raise combo
					if(currentCombo < ConstantsApp.MAX_COMBO){
						currentCombo++;
					}
				}
			}
		}
		
		// A second pass over the same nodes. If several level nodes share this index, the last
		// one's values are kept.
		foreach (XmlNode lnode in lxmlDoc.SelectSingleNode("world").SelectNodes("level")){
			
			//check is our index matches the listed index
			if(int.Parse(lnode.Attributes.GetNamedItem("index").InnerText) == _day){
				
				// Every construction writes this level's weaponComplete into the cloud string,
				// even when it is empty.
				WMCloud.instance.setString(CLOUD.STRING_WEAPON_COMPLETE, lnode.Attributes.GetNamedItem("weaponComplete").InnerText);
				
				//grab some info
				_weaponUnlock = WEAPON.NONE;
				_weaponPerfect = WEAPON.NONE;
				// An empty attribute means no weapon, so the field stays NONE.
				if(lnode.Attributes.GetNamedItem("weaponComplete").InnerText != string.Empty){
					_weaponUnlock = Database.instance.getWeaponNameEnum(lnode.Attributes.GetNamedItem("weaponComplete").InnerText);
				}
				if(lnode.Attributes.GetNamedItem("weaponPerfect").InnerText != string.Empty){
					_weaponPerfect = Database.instance.getWeaponNameEnum(lnode.Attributes.GetNamedItem("weaponPerfect").InnerText);
				}

				//interpret level unlock params
				if(lnode.Attributes.GetNamedItem("levelUnlockType").InnerText == "sword"){
					_levelUnlockType = TYPE_WEAPON.SWORD;
				}else if(lnode.Attributes.GetNamedItem("levelUnlockType").InnerText == "axe"){
					_levelUnlockType = TYPE_WEAPON.AXE;
				}else if(lnode.Attributes.GetNamedItem("levelUnlockType").InnerText == "spear"){
					_levelUnlockType = TYPE_WEAPON.SPEAR;
				}else{
					_levelUnlockType = TYPE_WEAPON.NONE;
				}

				// Any unknown code falls back to COMMON, just like "c".
				switch (lnode.Attributes.GetNamedItem("levelUnlockClass").InnerText){
					case "u": _levelUnlockClass = WEAPON_CLASS.UNCOMMON;
						break;
					case "c": _levelUnlockClass = WEAPON_CLASS.COMMON;
						break;
					case "r": _levelUnlockClass = WEAPON_CLASS.RARE;
						break;
					case "l": _levelUnlockClass = WEAPON_CLASS.LEGENDARY;
						break;
				default: _levelUnlockClass = WEAPON_CLASS.COMMON;
						break;
				}
				
				_levelUnlockTier = int.Parse(lnode.Attributes.GetNamedItem("levelUnlockTier").InnerText);
				// Any tier outside 2 to 4 becomes 1, so the stored tier is always between 1 and 4.
				if(_levelUnlockTier != 2 && _levelUnlockTier != 3 && _levelUnlockTier != 4){
					_levelUnlockTier = 1;
				}
			}
		}
	}

	//Get Set
	public int world {
		get { return _world; }
	}
	public int day {
		get { return _day; }
	}
	public bool unlocked {
		get { return _unlocked; }
		set{ _unlocked = value;}
	}
	public bool complete {
		get { return _complete; }
	}
	public bool perfect {
		get { return _perfect; }
	}
	
	public TYPE_WEAPON levelUnlockType {
		get { return _levelUnlockType; }
	}
	public WEAPON_CLASS levelUnlockClass {
		get { return _levelUnlockClass; }
	}
	public int levelUnlockTier {
		get { return _levelUnlockTier; }
	}
	
	public int stars {
		get { return _stars; }
		set { _stars = value;}
	}
	
	public float percentComplete {
		get { return _percentComplete; }
	}
	public int perfectScore {
		get { return _perfectScore; }
	}
	
	public int bestScore {
		get { return _bestScore; }
	}
	public float bestTime {
		get { return _bestTime; }
	}
	public int bestCombo {
		get { return _bestCombo; }
	}
	public int bestHeads {
		get { return _bestHeads; }
	}
	public int bestKills {
		get { return _bestKills; }
	}
	
	public WEAPON weaponUnlock {
		get { return _weaponUnlock; }
	}
	public WEAPON weaponPerfect {
		get { return _weaponPerfect; }
	}
	
	//reset all level data (weapon upgrade, win, perfect)
	public void resetResults(){
		_complete = false;
		_perfect = false;
		_unlocked = false;
		
		_stars = 0;
		_percentComplete = 0;
		_bestScore = 0;
		_bestTime = 9999;
		_bestCombo = 0;
		_bestHeads = 0;
		_bestKills = 0;
	}
	
	//chceck if we have the requisite weapons to play this level
	public bool checkLevelRequirements(TYPE_WEAPON tType, WEAPON_CLASS tClass, int tTier){
		// All three checks run without stopping early, so every failing requirement is logged.
		bool lreturn = true;

		
		// A requirement of NONE accepts any weapon type.
		if(tType != _levelUnlockType && _levelUnlockType != TYPE_WEAPON.NONE){
			Debug.Log("wrong type");
			lreturn = false;
		}
		// Classes are compared by enum order, and a COMMON requirement skips this check entirely.
		if(tClass < _levelUnlockClass && _levelUnlockClass != WEAPON_CLASS.COMMON){
			Debug.Log("wrong class");
			lreturn = false;
		}
		if(tTier < _levelUnlockTier){
			Debug.Log("wrong tier");
			lreturn = false;
		}
			
		return lreturn;
	}
	
	//process results for a level attempt
	public void levelComplete(int pScore, int pTime, int pCombo, int pHeads, int pKills){
		//complete!
		_complete = true;
		
		//did you get better score?
		if(pScore >= _bestScore){
			_bestScore = pScore;
			
			//recalculate stars (4 stars is the max for your final level play hopefully)
			_stars = Mathf.RoundToInt((pScore*4f)/_perfectScore);
			
			//cap at 3 for practice
			if(_stars > 3){
				_stars = 3;
			}
			
			//did you get a perfect score
			if(pScore >= _perfectScore){
				_perfect = true;
			}
		}
		
		//did you get better time?
		if(pTime < _bestTime){
			_bestTime = pTime;
		}
		//did you get better combo?
		if(pCombo > _bestCombo){
			_bestCombo = pCombo;
		}
		//did you snipe more heads?
		if(pHeads > _bestHeads){
			_bestHeads = pHeads;
		}
		//did you snipe more humans?
		if(pKills > _bestKills){
			_bestKills = pKills;
		}
	}
	
	//calculate the number of stars this level is worth (0-3)
	private int _calculateStars(int pScore){
		// ie   300 / 3000 = 0.1   *4 = 0.4         
		//300500/3000 = 100.1   *4 = 400.4
		stars = Mathf.RoundToInt((pScore * 4f) / _perfectScore);
		
		//cap at 3
		if(stars > 3){
			stars = 3;
		}
		return stars;
	}
}
