/*
 * An Enemy subclass for elite and boss fights that also drives a quick-time sequence. It draws
 * _actionNum ACTION_QTE steps from a named weighted table whose entries depend on enemy type and
 * world. Health comes from world and level and is then raised when it falls below a multiple of
 * the current weapon's power. Attacks cycle through three combo animations, and animation events
 * dispatch ATTACK_HIT, QTE completion and camera shake. Dying dispatches END_ELITE_FIGHT and adds
 * a score bonus, screen flashes and slow time.
 */
using UnityEngine;
using System.Collections.Generic;

class Elite : Enemy
{
	/// <summary>
	/// This key names the weighted table inside WMCloud's random helper. _rebuildActionWeights
	/// restarts it before each draw.
	/// </summary>
	private const string _WEIGHT = "action_weight";
	
	private List<ACTION_QTE> _actions;
	private int _actionNum;
	
	/// <summary>
	/// Index into the three combo animations. It cycles 0, 1, 2 and back to 0.
	/// </summary>
	private int _comboNum;
	
	public Elite(int pActionNum, WMTweener tween, TYPE_ENEMY pType, ASSET asset = ASSET.NONE, TUTORIAL tutorial = TUTORIAL.NONE, float x = 0, float y = 0, float z = 0) : base(tween, pType, asset, tutorial, x, y, z)
	{
		_actionNum = pActionNum;
		
		_typeEnemy = pType;
		
		_actions = new List<ACTION_QTE>();
		
		_comboNum = 0;
		
		// The override already ran from the Character constructor before this body assigned
		// _typeEnemy, so it is called again to apply the values for pType.
		_setCharacterValues();
		
		resetActions();
	}
	
	public override void dispose()
	{
		_actions = null;
		
		base.dispose();
	}
	
	public List<ACTION_QTE> actions { get { return _actions; } }

	/// <summary>
	/// The base handles colliders and the stumble and death animations first. This layer adds the
	/// run animation on IDLE and the end-of-fight event on DYING.
	/// </summary>
	public override void setState (STATE_CHARACTER pState)
	{
		base.setState (pState);
		
		switch(pState)
		{
			case STATE_CHARACTER.IDLE:
			animate(_animRun);
			break;
			
			case STATE_CHARACTER.PREPARE:
			break;
			
			case STATE_CHARACTER.ATTACK:
			break;
			
			case STATE_CHARACTER.COUNTER:
			break;
			
			case STATE_CHARACTER.STUMBLE:
			break;
			
			case STATE_CHARACTER.HIT:
			break;
			
			case STATE_CHARACTER.DYING:
			WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.END_ELITE_FIGHT));
			break;
			
			case STATE_CHARACTER.DEAD:
			break;
		}
		
		_state = pState;
	}
	
	protected override void _setCharacterValues()
	{
		if(_typeEnemy == TYPE_ENEMY.BOSS)
		{
			// Boss health scales with world: world 2 gives 150 + 300 = 450.
			_maxHealth = 150 + (150 * WMCloud.instance.getInt(CLOUD.INT_WORLD));
			_health = _maxHealth;
			
			_animRun = "idle";
			_animAttackHigh = "combo_1";
			_animAttackLow = "combo_2";
			_animAttackRight = "combo_3";
			
			_animStumble = "stumble";
			
			_animDeaths = new List<string>();
			_animDeaths.Add("die");
			_animDeaths.Add("die");
			_animDeaths.Add("die");
			
			string tWeaponNoReward = string.Empty;
			// The weapon from STRING_WEAPON_COMPLETE is checked first and PERFECT only if it
			// fails. Each counts only when its string is non-empty and that weapon is still
			// locked.
			if(WMCloud.instance.getString(CLOUD.STRING_WEAPON_COMPLETE) != string.Empty && !SaveData.savedGame.weapons[Database.instance.getWeaponNameEnum(WMCloud.instance.getString(CLOUD.STRING_WEAPON_COMPLETE))].unlocked)
			{
				tWeaponNoReward = WMCloud.instance.getString(CLOUD.STRING_WEAPON_COMPLETE);
			}
			else if(WMCloud.instance.getString(CLOUD.STRING_WEAPON_PERFECT) != string.Empty && !SaveData.savedGame.weapons[Database.instance.getWeaponNameEnum(WMCloud.instance.getString(CLOUD.STRING_WEAPON_PERFECT))].unlocked)
			{
				tWeaponNoReward = WMCloud.instance.getString(CLOUD.STRING_WEAPON_PERFECT);
			}
			
			if(tWeaponNoReward != string.Empty)
			{
				Transform t = null;
				// The last mesh named BOSS_WEAPON is the placeholder that gets replaced.
				foreach(MeshRenderer m in _root.GetComponentsInChildren<MeshRenderer>())
				{
					if(m.name == "BOSS_WEAPON")
					{
						t = m.transform;
					}
				}
				
				if(t != null)
				{
					Element tElement;
					// Swords and other weapon types use different local offsets and rotations so
					// the model sits in the boss's hand.
					if(SaveData.savedGame.weapons[Database.instance.getWeaponNameEnum(tWeaponNoReward)].type == TYPE_WEAPON.SWORD)
					{
						tElement = addElement(new Element(Database.instance.getWeaponAsset(Database.instance.getWeaponNameEnum(tWeaponNoReward), false), SPRITE.NONE, "Element", -0.3665f, 0.0235f, -0.0255f, 4.7711f, 91.667f, -103.603f, 1.26689f, 0, 0, 0, "Default", 1));
					}
					else
					{
						tElement = addElement(new Element(Database.instance.getWeaponAsset(Database.instance.getWeaponNameEnum(tWeaponNoReward), false), SPRITE.NONE, "Element", -0.0221f, 0.07339f, 0.0448f, -9.59838f, 89.245f, -103.941f, 1.26689f, 0, 0, 0, "Default", 1));
					}
					
					// The new weapon takes the placeholder's parent, and then the placeholder
					// object is destroyed.
					tElement.root.transform.parent = t.parent;
					GameObject.Destroy(t.gameObject);
				}
			}
		}
		else
		{
			// Elite health in world 1 is -5 + 15 × level, so level 3 gives 40. Other worlds use 60
			// × world + 10 × level, so world 2 level 3 gives 150.
			if(WMCloud.instance.getInt(CLOUD.INT_WORLD) == 1)
			{
				_maxHealth = -5 + (15 * WMCloud.instance.getInt(CLOUD.INT_LEVEL));	
			}
			else
			{
				_maxHealth = (60 * WMCloud.instance.getInt(CLOUD.INT_WORLD)) + (10 * WMCloud.instance.getInt(CLOUD.INT_LEVEL));
			}
			_health = _maxHealth;
			
			_animRun = "run";
			_animAttackHigh = "combo_1";
			_animAttackLow = "combo_2";
			_animAttackRight = "combo_3";
			
			_animStumble = "stumble";
			_animDeaths = new List<string>();
			_animDeaths.Add("die");
			_animDeaths.Add("die");
			_animDeaths.Add("die");
		}
		
		// This is a floor tied to weapon power. For a sword of power 20 the threshold is 60, so 40
		// health becomes 80. Axes use 2 and 3, spears use 4 and 5, and other types are unchanged.
		if(SaveData.savedGame.currWeapon.type == TYPE_WEAPON.SWORD && _maxHealth < SaveData.savedGame.currWeapon.getPower() * 3)
		{
			_maxHealth = SaveData.savedGame.currWeapon.getPower() * 4;
			_health = _maxHealth;
		}
		else if(SaveData.savedGame.currWeapon.type == TYPE_WEAPON.AXE && _maxHealth < SaveData.savedGame.currWeapon.getPower() * 2)
		{
			_maxHealth = SaveData.savedGame.currWeapon.getPower() * 3;
			_health = _maxHealth;
		}
		else if(SaveData.savedGame.currWeapon.type == TYPE_WEAPON.SPEAR && _maxHealth < SaveData.savedGame.currWeapon.getPower() * 4)
		{
			_maxHealth = SaveData.savedGame.currWeapon.getPower() * 5;
			_health = _maxHealth;
		}
	}
	
	/// <summary>
	/// SWIPE and TAP always get 50 each. An elite in world 4 also gets SWIPE_2 and TAP_2 at 60
	/// each. A boss gets SWIPE_2 and TAP_2 at 100 each, plus SWIPE_3 and TAP_3 at world × 15 from
	/// world 3.
	/// </summary>
	private void _rebuildActionWeights()
	{
		//rebuild action weights
		
		WMCloud.instance.random.startWeight(_WEIGHT);
		
		WMCloud.instance.random.addWeight(ACTION_QTE.SWIPE, 50, _WEIGHT);
		WMCloud.instance.random.addWeight(ACTION_QTE.TAP, 50, _WEIGHT);
		
		switch(_typeEnemy)
		{
			case TYPE_ENEMY.BOSS:
			
			WMCloud.instance.random.addWeight(ACTION_QTE.SWIPE_2, 100, _WEIGHT);
			WMCloud.instance.random.addWeight(ACTION_QTE.TAP_2, 100, _WEIGHT);
			
			if(WMCloud.instance.getInt(CLOUD.INT_WORLD) >= 3)
			{
				WMCloud.instance.random.addWeight(ACTION_QTE.SWIPE_3, WMCloud.instance.getInt(CLOUD.INT_WORLD) * 15, _WEIGHT);
				WMCloud.instance.random.addWeight(ACTION_QTE.TAP_3, WMCloud.instance.getInt(CLOUD.INT_WORLD) * 15, _WEIGHT);
			}
			break;
			
			case TYPE_ENEMY.ELITE:
			
			if(WMCloud.instance.getInt(CLOUD.INT_WORLD) >= 3)
			{
				WMCloud.instance.random.addWeight(ACTION_QTE.SWIPE_2, WMCloud.instance.getInt(CLOUD.INT_WORLD) * 15, _WEIGHT);
			}
			
			if(WMCloud.instance.getInt(CLOUD.INT_WORLD) >= 4)
			{
				WMCloud.instance.random.addWeight(ACTION_QTE.TAP_2, WMCloud.instance.getInt(CLOUD.INT_WORLD) * 15, _WEIGHT);
			}
			break;
		}
	}
	
	/// <summary>
	/// Clears and redraws the whole list, one weighted pick per action. An _actionNum of 0 leaves
	/// the list empty.
	/// </summary>
	public void resetActions()
	{
		_actions.Clear();
		
		_rebuildActionWeights();
		
		for(int i = 0; i < _actionNum; i++)
		{
			ACTION_QTE tQTE;
			
			tQTE = WMCloud.instance.random.getWeight<ACTION_QTE>(_WEIGHT);
						
			_actions.Add(tQTE);
		}
	}
	
    public override void update(float dt)
    {
		// Skips the whole update, base update included, while _animator is missing.
		if(_animator == null || object.ReferenceEquals(_animator, null))
		{
			return;
		}
		
        base.update(dt);
    }
	
	/// <summary>
	/// Arms _canAttackHit for the hit event, plays the animation for the current combo step, then
	/// advances the step so the three animations rotate.
	/// </summary>
	public override void attack ()
	{
		_canAttackHit = true;
		
		switch(_comboNum)
		{
			case 0:
			animate(_animAttackHigh);
			break;
			
			case 1:
			animate(_animAttackLow);
			break;
			
			case 2:
			animate(_animAttackRight);
			break;
			
			default:
			animate(_animAttackHigh);
			break;
		}
		
		WMCloud.instance.sound.playClip(SOUND.yhah1_low_slow, 0.7f, false, false, false, 0.8f + (0.2f * Random.value));
		
		_comboNum++;
		if(_comboNum > 2)
		{
			_comboNum = 0;
		}
	}
	
	/// <summary>
	/// Mirrors the remaining health into INT_QTE_ENEMY_HEALTH and writes 0 once health runs out.
	/// </summary>
	public override void takeDamage(WMPoint pFlight = null, string pEnemy = "")
	{
		base.takeDamage(pFlight, string.Empty);
		
		if(_health > 0)
		{
			animate(_animStumble);
			
			WMCloud.instance.setInt(CLOUD.INT_QTE_ENEMY_HEALTH, _health);
		}
		else
		{
			WMCloud.instance.setInt(CLOUD.INT_QTE_ENEMY_HEALTH, 0);
		}
	}
	
	protected override void _die(WMPoint pFlight)
	{
		base._die(pFlight);
		
		// The elite bonus is added on top of whatever scoring the base death performs.
		WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_SCORE, ConstantsApp.SCORE_BONUS_ELITE);
	}

    protected override void _dieSfx()
    {
        // A coin flip chooses between two death cries, each with a slightly random pitch.
        if(Random.value > 0.5f)
        {
            WMCloud.instance.sound.playClip(SOUND.eeeehhhn1_low, 0.8f, false, false, false, 0.8f + (0.2f * Random.value));
        }
        else
        {
            WMCloud.instance.sound.playClip(SOUND.haweerr1_low_distance, 1f, false, false, false, 0.8f + (0.2f * Random.value));
        }
    }

    /// <summary>
    /// Weapon specials not listed fall back to the normal effect. DECAPITATE, FIRE and SAURON share
    /// the fire effect.
    /// </summary>
    protected override void _enemyDeath(WMPoint pFlight, float pCombo)
	{
		ASSET tExplosion = ASSET.NONE;
		
		switch(SaveData.savedGame.currWeapon.special)
		{
			case WEAPON_SPECIAL.ICE:
			tExplosion = ASSET.enemy_hit_ice_3;
			break;

			case WEAPON_SPECIAL.LIGHT:
			tExplosion = ASSET.enemy_hit_light_3;
			break;
			
			case WEAPON_SPECIAL.DECAPITATE:
            case WEAPON_SPECIAL.FIRE:
			case WEAPON_SPECIAL.SAURON:
			tExplosion = ASSET.enemy_hit_fire_3;
			break;
			
			case WEAPON_SPECIAL.LIGHTNING:
			tExplosion = ASSET.enemy_hit_lightning_3;
			break;
			
			case WEAPON_SPECIAL.POISON:
			tExplosion = ASSET.enemy_hit_earth_3;
			break;
			
			case WEAPON_SPECIAL.DARK:
			tExplosion = ASSET.enemy_hit_darkness_3;
			break;
			
			case WEAPON_SPECIAL.WATER:
			tExplosion = ASSET.enemy_hit_water_3;
			break;
			
			case WEAPON_SPECIAL.CAT:
			tExplosion = ASSET.enemy_hit_kitten_3;
			break;

			default:
			tExplosion = ASSET.enemy_hit_normal_3;
			break;
		}
		
		_velocity.x = WMCloud.instance.random.getRandomFloat(200, 600);
		_velocity.y = WMCloud.instance.random.getRandomFloat(-600, -1000);
		_velocity.z = WMCloud.instance.random.getRandomFloat(100, 200);
		
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.FLASH_SCREEN));
		// Flashes at 0, 0.5 and 1 seconds, plus a fourth at 1.5 seconds for bosses.
		_tween.timer(0.5f).onComplete(delegate()
		{
			WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.FLASH_SCREEN));
		});
		_tween.timer(1f).onComplete(delegate()
		{
			WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.FLASH_SCREEN));
		});
		if(_typeEnemy == TYPE_ENEMY.BOSS) _tween.timer(1.5f).onComplete(delegate()
		{
			WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.FLASH_SCREEN));
		});
		
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.SPAWN_EFFECT, new WMDictionary<string, object>().Add("prefab", (int)tExplosion).Add("x", pos.x).Add("y", pos.y - 100)));
		// Elites get 1.25 seconds of slow time and any other type gets 1.75.
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.SLOW_TIME, new WMDictionary<string, object>().Add("time", _typeEnemy == TYPE_ENEMY.ELITE ? 1.25f : 1.75f)));
	}
	
	protected override void _onAnimationEventAttackHit(AnimationEvent pAnimEvent)
	{
		// Only the first hit event after attack() counts. Later events in the same swing send a
		// fakeAttack ATTACK_HIT instead.
		if(!_canAttackHit)
		{
			WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.ATTACK_HIT, new WMDictionary<string, object>().Add("player", false).Add("fakeAttack", true)));
			return;
		}
		
		_canAttackHit = false;
		
		// Move speed goes back to 1 whenever a real hit lands.
		_moveSpeed = 1;
		
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.ATTACK_HIT, new WMDictionary<string, object>().Add("player", false)));
	}
	
	protected override void _onAnimationEventQTEComplete()
	{
		base._onAnimationEventQTEComplete();
		
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.QTE_ATTACK_COMPLETE));
	}

    protected override void _onAnimationEventShake()
    {
        base._onAnimationEventShake();

        // The camera shake lasts 1.5 seconds, using the flat and multiplier values passed in the
        // event.
        WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.SHAKE_CAMERA, new WMDictionary<string, object>().Add("time", 1.5f).Add("shakeFlat", -600).Add("shakeMult", 1400)));
    }
}
