/*
 * Holds one weapon's upgrade state: tier, tier XP, station rotation and per-tier upgrade costs.
 * upgrade() drives progression: it adds XP, advances the station cycle, raises the tier when XP
 * reaches the current threshold, and saves. _setTierXPMax() recomputes that threshold from the
 * weapon class and the tier. Stat getters scale each stored maximum by the current tier, and cost
 * getters look up keys built from the tier number. movedUpATier() lets a caller notice a tier rise
 * once, by syncing _previousTier.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class WeaponDef
{
	private TYPE_WEAPON                     _type;
    private WEAPON                          _name;
    private WEAPON_CLASS                    _weaponClass;
    private WEAPON_SPECIAL                  _special;

	private bool                            _purchased;
    private bool                            _unlocked;

    private int                             _timesUsed;
    private int                             _tierXP;
    private int                             _tierXPMax;
    private int                             _previousTierXPMax;
    private int                             _previousTier;
    private int                             _tier;
    private int                             _powerMax;
    private int                             _finesseMax;
    private int                             _reachMax;
    private int                             _allureMax;
    private int                             _stationIndex;

    private List<STATION>                   _stationOrder;
	private Dictionary<string, int>         _upgradeCost;

	/// <summary>
	/// Base XP thresholds per weapon class; _TIER_MULT doubles the threshold once for each tier
	/// above TIER.ONE.
	/// </summary>
	private static int 						_STARTING_TIER                  = 1;
	private static int 						_TIER_XP_COMMON                 = 50;
	private static int 						_TIER_XP_UNCOMMON               = 63;
	private static int 						_TIER_XP_RARE                   = 75;
	private static int 						_TIER_XP_LEGENDARY              = 88;
	private static int 						_TIER_MULT                      = 2;

	public WeaponDef(TYPE_WEAPON            pType,
		             WEAPON                 pName,
		             WEAPON_SPECIAL         pSpecial,
		             bool                   pUnlocked,
                     int                    pPowerMax,
                     int                    pFinesseMax,
                     int                    pReachMax,
                     int                    pAllureMax,
		             List<STATION>          pStationOrder,
		             Dictionary<string, int> pUpgradeCost,
		             WEAPON_CLASS           pWeaponClass)
	{
		_type               = pType;
		_name               = pName;
		_special            = pSpecial;
        _powerMax           = pPowerMax;
		_finesseMax         = pFinesseMax;
		_reachMax           = pReachMax;
        _allureMax          = pAllureMax;
		_stationIndex       = 0;
		_stationOrder       = pStationOrder;
		_upgradeCost        = pUpgradeCost;
        _unlocked           = pUnlocked;
        _timesUsed          = 0;
        _tierXP             = 0;
        _tier               = _STARTING_TIER;      
        _previousTier       = _tier;              
        _weaponClass        = pWeaponClass;
		_purchased			= false;
        // Must come after _tier and _weaponClass are assigned, since _setTierXPMax() reads both.
        _setTierXPMax();
        _previousTierXPMax  = _tierXPMax;
    }

	/// <summary>
	/// GETTERS
	/// </summary>
	/// 

	public TYPE_WEAPON 									type                    { get { return _type; } }
	public WEAPON 										name                    { get { return _name; } }
	public WEAPON_SPECIAL 								special                 { get { return _special; } }

	public bool 										unlocked 				{ get { return _unlocked; } set { _unlocked = value; } }
	public bool 										purchased 				{ get { return _purchased; } set { _purchased = value; } }
    public WEAPON_CLASS                                 weaponClass             { get { return _weaponClass; } }


    public int                                          getTierCurrent()        { return _tier; }
    public int                                          getTierXP()             { return _tierXP; }
    public int                                          getTierXPMax()          { return _tierXPMax; }
    public int                                          getPrevTierXPMax()      { return _previousTierXPMax; }
    public int                                          getPower()              { return getTierValue(_powerMax); }
    public int                                          getPowerMax()           { return _powerMax; }
	public int                                          getFinesse()            { return getTierValue(_finesseMax); }
	public int                                          getFinesseMax()         { return _finesseMax; }
	public int                                          getReach()              { return getTierValue(_reachMax); }
	public int                                          getReachMax()           { return _reachMax; }
    public int                                          getAllure()             { return getTierValue(_allureMax); }
    public int                                          getAllureMax()          { return _allureMax; }

    /// <summary>
    /// Throws if the station list is empty, because upgrade() resets the index to 0 rather than
    /// bounding it by the count.
    /// </summary>
    public STATION                                      getCurrentStation()     { return _stationOrder[_stationIndex]; }

    public List<STATION>                                getStations()           { return _stationOrder; }

    /// <summary>
    /// Keys join a resource name to the current tier number, e.g. "coins" + 2 gives "coins2"; a
    /// missing key throws KeyNotFoundException from the dictionary indexer.
    /// </summary>
    public int 											getCostCoins()   		{ return _upgradeCost["coins" + getTierCurrent().ToString()]; }
	public int 											getCostBronze()  		{ return _upgradeCost["bronze" + getTierCurrent().ToString()]; }
	public int 											getCostIron()    		{ return _upgradeCost["iron" + getTierCurrent().ToString()]; }
    public int                                          getCostSteel()          { return _upgradeCost["steel" + getTierCurrent().ToString()]; }
    public int                                          getTimesUsed()          { return _timesUsed; }

    /// <summary>
    /// OTHERS
    /// </summary>
    /// 
	public void resetStats(bool pUnlocked)
	{
        // Restores the starting tier, XP and threshold and sets the unlock flag, but leaves
        // purchase state, use count and station position as they are.
        _tier               = _STARTING_TIER;
        _previousTier       = _tier;              
        _unlocked           = pUnlocked;
        _tierXP             = 0;
        _setTierXPMax();
        _previousTierXPMax  = _tierXPMax;
	}

    public void maxTier()
    {
        // Only the tier changes: the XP threshold keeps its old value and _previousTier is not
        // updated, so the next movedUpATier() returns true if the tier rose.
        _tier = (int)TIER.FOUR;
    }

    /// <summary>
    /// Returns a truncated share of the maximum by tier: FOUR gives 100%, THREE 75%, TWO 50%, ONE
    /// 25%, and any other value 0. With pMax 10, TWO gives 5 and THREE gives (int)7.5 = 7.
    /// </summary>
    public int getTierValue(int pMax)
    {
        if (_tier == (int)TIER.FOUR)
            return pMax;
        else if (_tier == (int)TIER.THREE)
            return (int)(pMax * 0.75f);
        else if (_tier == (int)TIER.TWO)
            return (int)(pMax * 0.50f);
        else if (_tier == (int)TIER.ONE)
            return (int)(pMax * 0.25f);
        return 0;
    }

    public bool movedUpATier()
    {
        // Reports a rise only once; syncing _previousTier here makes later calls return false
        // until the tier rises again.
        if(_previousTier < _tier)
        {
            _previousTier = _tier;
            return true;
        }

        return false;
    }

    public void upgrade(int pXP)
    {
        // Each upgrade advances to the next station, wrapping to the first after the last.
        _stationIndex++;
        if (_stationIndex >= _stationOrder.Count)
            _stationIndex = 0;

        _tierXP += pXP;
        // At most one tier is gained per call, and leftover XP carries over. Example: with a
        // threshold of 50 and 40 XP, upgrade(30) gives 70, so the tier rises, XP becomes 20 and
        // the threshold is recomputed for the new tier. XP beyond the new threshold waits for the
        // next call.
        if (_tierXP >= _tierXPMax)
        {
            _tier++;
            
            // The tier is capped at FOUR. Reaching the cap fires the analytics event and unlocks
            // the achievement, and both repeat on any later overflow while the weapon is already
            // at FOUR.
            if (_tier >= (int)TIER.FOUR)
            {
                _tier = (int)TIER.FOUR;
                WMFlurryManager.instance.fireEvent("MaxedWeapon", new Dictionary<string, string>() { { "Weapon", Database.instance.getWeaponNameString(name) } });
                AchievementManager.instance.unlockAchievement(ACHIEVEMENT.SMITHING_PERFECTION);
            }

            // The threshold just filled is kept before _setTierXPMax() replaces it; it is used for
            // the carry-over subtraction and is returned by getPrevTierXPMax().
            _previousTierXPMax = _tierXPMax;
            _tierXP -= _previousTierXPMax;
            _setTierXPMax();
        }
        // Every upgrade saves, whether or not the tier changed.
        SaveData.Save();
    }

    private void _setTierXPMax()
	{
		int index;
		index = _tier;

		// If the class matches none of the four, _tierXPMax keeps its previous value before the
		// doubling below.
		if (_weaponClass == WEAPON_CLASS.COMMON)
			_tierXPMax = _TIER_XP_COMMON;
		else if (_weaponClass == WEAPON_CLASS.UNCOMMON)
			_tierXPMax = _TIER_XP_UNCOMMON;
		else if (_weaponClass == WEAPON_CLASS.RARE)
        	_tierXPMax = _TIER_XP_RARE;
        else if (_weaponClass == WEAPON_CLASS.LEGENDARY)
        	_tierXPMax = _TIER_XP_LEGENDARY;

        // Counts down from the tier to TIER.ONE, doubling once per step; a common weapon two tiers
        // above TIER.ONE gets 50 * 2 * 2 = 200.
        while (index > (int)TIER.ONE)
		{
			_tierXPMax = _tierXPMax * _TIER_MULT;
            index--;
		}
	}
}
