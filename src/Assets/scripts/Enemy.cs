using UnityEngine;
using System.Collections.Generic;

// a foot soldier of the fighting worlds; Elite builds on it
class Enemy : Character
{
	private const float _ATTACK_TIMING = 0.5f;
	private const float _DEAD_Y = 200f;
	private const string _ANIM_PREPARE = "prepare";
	
	protected TYPE_ENEMY _typeEnemy;
	protected TYPE_ENEMY _typeOrig;
	protected TUTORIAL _tutorial;
	
	protected bool _isActive;
	protected bool _canPrepare;
	protected bool _canAttackHit;
	protected float _attackTiming;
	
	public Enemy(WMTweener tween, TYPE_ENEMY pType, ASSET asset = ASSET.NONE, TUTORIAL tutorial = TUTORIAL.NONE, float x = 0, float y = 0, float z = 0) : base(tween, asset, x, y, z, 90f)
	{
		_typeEnemy = pType;
		_typeOrig = pType;
		_tutorial = tutorial;
		
		_attackTiming = _ATTACK_TIMING;
		_isActive = true;
		_canPrepare = true;
		
		setState(STATE_CHARACTER.NONE);
	}
	
	public TYPE_ENEMY typeEnemy { get { return _typeEnemy; } }
	public TYPE_ENEMY typeOrig { get { return _typeOrig; } }
	
	public TUTORIAL tutorial { get { return _tutorial; } set { _tutorial = value; } }
	
	// still in play: not dead, not stunned, not swinging
	public bool isActive { get { return _isActive && _isAlive; } }
	public bool canPrepare { get { return _canPrepare && isActive; } }
	
	// a wrong attack may be tried again while the enemy has not struck and was not countered
	public bool canRedo { get { return _isAlive && _typeEnemy == _typeOrig && _state != STATE_CHARACTER.ATTACK; } }
	
	public bool canAttackHit { get { return _canAttackHit; } set { _canAttackHit = value; } }
	
	// seconds from the start of the attack to its hit
	public float attackTiming { get { return _attackTiming; } }
	
	// counter enemies and elites keep their weapon out
	private bool _isArmed()
	{
		return _typeEnemy == TYPE_ENEMY.SPEAR_COUNTER || _typeEnemy == TYPE_ENEMY.SHIELD_COUNTER || _typeEnemy == TYPE_ENEMY.ELITE || _typeEnemy == TYPE_ENEMY.BOSS;
	}
	
	protected override void _setCharacterValues()
	{
		base._setCharacterValues();
		
		_animRun = "run";
		_animAttackHigh = "attack_high";
		_animAttackLow = "attack_low";
		_animAttackRight = "attack_right";
		_animCounter = "counter";
		_animStumble = "stumble";
		_animDeaths.Add("die");
	}
	
	public override void setState(STATE_CHARACTER pState)
	{
		base.setState(pState);
		
		switch(pState)
		{
			case STATE_CHARACTER.NONE:
			animate(_animRun);
			_attackbox.enabled = _isArmed();
			_canAttackHit = _typeEnemy == TYPE_ENEMY.SPEAR_COUNTER || _typeEnemy == TYPE_ENEMY.SHIELD_COUNTER;
			break;
			
			case STATE_CHARACTER.PREPARE:
			animate(_ANIM_PREPARE);
			break;
			
			case STATE_CHARACTER.ATTACK:
			switch(_typeEnemy)
			{
				case TYPE_ENEMY.HIGH:
				animate(_animAttackHigh);
				break;
				
				case TYPE_ENEMY.LOW:
				animate(_animAttackLow);
				break;
				
				default:
				animate(_animAttackRight);
				break;
			}
			break;
			
			case STATE_CHARACTER.COUNTER:
			animate(_animCounter);
			_attackbox.enabled = false;
			break;
			
			case STATE_CHARACTER.STUMBLE:
			_attackbox.enabled = false;
			break;
			
			case STATE_CHARACTER.DYING:
			if(_animDeaths.Count > 0)
			{
				animate(_animDeaths[WMCloud.instance.random.getRandomInt(0, _animDeaths.Count - 1)]);
			}
			break;
		}
		
		_state = pState;
	}
	
	public override void update(float dt)
	{
		if(_animator != null)
		{
			_animator.speed = _moveSpeed;
		}
		
		base.update(dt * _moveSpeed);
		
		// the slain body flies off, lands and is done
		if(_state == STATE_CHARACTER.DYING)
		{
			_velocity.y += ConstantsApp.GRAVITY * dt;
			_updatePosFromVelocity(dt);
			
			if(_velocity.y > 0 && _pos.y > _DEAD_Y)
			{
				float tCombo = WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO;
				if(tCombo >= 0.25f)
				{
					ASSET tExplode = tCombo < 0.5f ? ASSET.Enemy_explode_1 : (tCombo < 0.75f ? ASSET.Enemy_explode_2 : ASSET.Enemy_explode_3);
					WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.SPAWN_EFFECT, new WMDictionary<string, object>().Add("prefab", (int)tExplode).Add("x", pos.x).Add("y", _DEAD_Y - 150).Add("z", pos.z).Add("rotX", 90f)));
				}
				
				setState(STATE_CHARACTER.DEAD);
			}
		}
	}
	
	public void prepareAttack()
	{
		if(!canPrepare) return;
		
		_canPrepare = false;
		setState(STATE_CHARACTER.PREPARE);
	}
	
	public virtual void attack()
	{
		if(!_isAlive) return;
		
		_isActive = false;
		_canPrepare = false;
		_canAttackHit = true;
		setState(STATE_CHARACTER.ATTACK);
		
		SOUND[] tShouts = { SOUND.ha, SOUND.hah3, SOUND.huhh1 };
		WMCloud.instance.sound.playClip(tShouts[WMCloud.instance.random.getRandomInt(0, tShouts.Length - 1)], 0.3f, false, false, false, 0.8f + (0.2f * Random.value));
	}
	
	// the attack is over without a hit: the enemy comes on again
	public void resetAttack()
	{
		if(!_isAlive) return;
		
		_isActive = true;
		_canPrepare = true;
		setState(STATE_CHARACTER.NONE);
	}
	
	// the player countered a counter enemy with the wrong weapon: it staggers, open to one attack
	public void counterAttack()
	{
		if(!_isAlive) return;
		
		_typeEnemy = _typeOrig == TYPE_ENEMY.SHIELD_COUNTER ? TYPE_ENEMY.LOW : TYPE_ENEMY.HIGH;
		_isActive = false;
		_canPrepare = false;
		_canAttackHit = false;
		setState(STATE_CHARACTER.COUNTER);
		
		WMCloud.instance.sound.playClip(SOUND.metal_dang2_even_higher, 0.6f, true, false, false, 0.9f + (0.2f * Random.value));
	}
	
	// the player countered with the right weapon: the enemy stands helpless
	public void paralyze()
	{
		if(!_isAlive) return;
		
		_isActive = false;
		_canPrepare = false;
		_canAttackHit = false;
		setState(STATE_CHARACTER.STUMBLE);
	}
	
	// a blow takes off the weapon's power: Elite gives an elite or a general health for so many blows of it (a soldier's
	// one point goes at any blow)
	public override void takeDamage(WMPoint pFlight = null, string pEnemy = "")
	{
		if(!_isAlive) return;
		
		_health -= Mathf.Max(SaveData.savedGame.currWeapon.getPower(), 1) - 1;
		base.takeDamage(pFlight, pEnemy);
		
		if(_isAlive)
		{
			SOUND[] tHurts = { SOUND.hit_hard_wet, SOUND.hit_wet, SOUND.hit_wet2 };
			WMCloud.instance.sound.playClip(tHurts[WMCloud.instance.random.getRandomInt(0, tHurts.Length - 1)], 0.6f, false, false, false, 0.9f + (0.2f * Random.value));
		}
	}
	
	// a kill: counted, scored by the combo, cried out and thrown
	protected override void _die(WMPoint pFlight)
	{
		if(!_isAlive) return;
		
		_isActive = false;
		_canAttackHit = false;
		_moveSpeed = 1;
		
		base._die(pFlight);
		
		WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_KILLS, 1);
		WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_SCORE, ConstantsApp.SCORE_PER_ENEMY + WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT));
		_dropMaterials();
		
		_dieSfx();
		_enemyDeath(pFlight, WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO);
	}
	
	// the slain drop their pay into the pouch (shown by the HUD and the pause menu, kept by a won battle): coins as the
	// kill scores and a piece of bronze; an elite adds iron, a general iron and steel. BONUS_COIN doubles the coins,
	// BONUS_MAT the metals, BONUS_ELITES an elite's or a general's whole drop.
	private void _dropMaterials()
	{
		bool tIsElite = _typeOrig == TYPE_ENEMY.ELITE || _typeOrig == TYPE_ENEMY.BOSS;
		WEAPON_SPECIAL tSpecial = SaveData.savedGame.currWeapon.special;
		int tMult = (tIsElite && tSpecial == WEAPON_SPECIAL.BONUS_ELITES) ? 2 : 1;
		int tMetal = tMult * (tSpecial == WEAPON_SPECIAL.BONUS_MAT ? 2 : 1);
		
		_drop(CLOUD.INT_NEW_COINS, TYPE_PARTICLE.COIN, SPRITE.material_coin, (ConstantsApp.SCORE_PER_ENEMY + WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT)) * tMult * (tSpecial == WEAPON_SPECIAL.BONUS_COIN ? 2 : 1));
		_drop(CLOUD.INT_NEW_BRONZE, TYPE_PARTICLE.BRONZE, SPRITE.material_bronze, tMetal);
		if(tIsElite)
		{
			_drop(CLOUD.INT_NEW_IRON, TYPE_PARTICLE.IRON, SPRITE.material_iron, tMetal);
		}
		if(_typeOrig == TYPE_ENEMY.BOSS)
		{
			_drop(CLOUD.INT_NEW_STEEL, TYPE_PARTICLE.STEEL, SPRITE.material_titanium, tMetal);
		}
	}
	
	private void _drop(CLOUD pMaterial, TYPE_PARTICLE pType, SPRITE pSprite, int pAmount)
	{
		WMCloud.instance.modifyInt(pMaterial, pAmount);
		ConstantsEvent.spawnWorldFightingParticle(pType, pSprite, pos.x, pos.y - 100);
	}
	
	protected virtual void _dieSfx()
	{
		SOUND[] tCries;
		if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) >= ConstantsApp.MAX_COMBO / 2)
		{
			tCries = new SOUND[] { SOUND.huuh1, SOUND.huuuunnn1, SOUND.huuuuuoooo1_alt, SOUND.huwaaah1_low_distance };
		}
		else
		{
			tCries = new SOUND[] { SOUND.ahh1_low, SOUND.egh_low, SOUND.oogh2 };
		}
		
		WMCloud.instance.sound.playClip(tCries[WMCloud.instance.random.getRandomInt(0, tCries.Length - 1)], 0.7f, false, false, false, 0.85f + (0.3f * Random.value));
	}
	
	protected virtual void _enemyDeath(WMPoint pFlight, float pCombo)
	{
		// thrown along the player's swing, harder with the combo
		if(pFlight != null && (pFlight.x != 0 || pFlight.y != 0))
		{
			_velocity.to(Mathf.Abs(pFlight.x), -Mathf.Abs(pFlight.y), pFlight.z);
		}
		else
		{
			_velocity.to(WMCloud.instance.random.getRandomFloat(-100, 400), WMCloud.instance.random.getRandomFloat(-800, -1200), WMCloud.instance.random.getRandomFloat(200, 300));
		}
		_velocity.x += pCombo * 800;
		_velocity.y -= pCombo * 800;
		_velocity.z += pCombo * 400;
		
		string tElement;
		switch(SaveData.savedGame.currWeapon.special)
		{
			case WEAPON_SPECIAL.ICE: tElement = "ice"; break;
			case WEAPON_SPECIAL.LIGHT: tElement = "light"; break;
			case WEAPON_SPECIAL.FIRE: case WEAPON_SPECIAL.SAURON: tElement = "fire"; break;
			case WEAPON_SPECIAL.LIGHTNING: tElement = "lightning"; break;
			case WEAPON_SPECIAL.POISON: tElement = "earth"; break;
			case WEAPON_SPECIAL.DARK: tElement = "darkness"; break;
			case WEAPON_SPECIAL.WATER: tElement = "water"; break;
			case WEAPON_SPECIAL.CAT: tElement = "kitten"; break;
			default: tElement = "normal"; break;
		}
		int tTier = pCombo < 1f / 3f ? 1 : (pCombo < 2f / 3f ? 2 : 3);
		ASSET tHit = (ASSET)System.Enum.Parse(typeof(ASSET), "enemy_hit_" + tElement + "_" + tTier);
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.SPAWN_EFFECT, new WMDictionary<string, object>().Add("prefab", (int)tHit).Add("x", pos.x).Add("y", pos.y - 100)));
		
		// pieces fly off; at the top of the combo (or with a beheading blade) the head goes too
		ConstantsEvent.spawnWorldFightingParticle(TYPE_PARTICLE.SHRAPNEL, ASSET.Enemy_Part_1, pos.x, pos.y - 100);
		ConstantsEvent.spawnWorldFightingParticle(TYPE_PARTICLE.SHRAPNEL, ASSET.Enemy_Part_2, pos.x, pos.y - 100);
		if(pCombo >= 0.5f)
		{
			ConstantsEvent.spawnWorldFightingParticle(TYPE_PARTICLE.SHRAPNEL, ASSET.Enemy_Part_3, pos.x, pos.y - 100);
			ConstantsEvent.spawnWorldFightingParticle(TYPE_PARTICLE.SHRAPNEL, ASSET.Enemy_Part_4, pos.x, pos.y - 100);
		}
		if(SaveData.savedGame.currWeapon.special == WEAPON_SPECIAL.DECAPITATE || WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) >= ConstantsApp.MAX_COMBO - 1)
		{
			ConstantsEvent.spawnWorldFightingParticle(TYPE_PARTICLE.HEAD, ASSET.Enemy_Head, pos.x, pos.y - 150);
		}
		
		// a short hit-stop, longer with the combo
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.SLOW_TIME, new WMDictionary<string, object>().Add("time", 0.05f + (0.2f * pCombo))));
	}
	
	protected override void _onAnimationEventAttackHit(AnimationEvent pAnimEvent)
	{
		base._onAnimationEventAttackHit(pAnimEvent);
		
		if(!_canAttackHit || _state != STATE_CHARACTER.ATTACK) return;
		
		_canAttackHit = false;
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.ATTACK_HIT, new WMDictionary<string, object>().Add("player", false)));
	}
}
