/*
 * A breakable obstacle that holds an enemy. The constructor finds child objects named NEW, BUSTED
 * and Enemy, hides BUSTED, takes a collider, and sets health through the overridable
 * _setDestructibleValues. takeDamage lowers health and calls _die at zero. _die swaps to the
 * busted visuals, plays the enemy's die animation, and launches the enemy with a random velocity
 * scaled by the combo count. It also dispatches slow time, effects, debris and sounds, and adds
 * kills and score. After death, update applies gravity to that velocity each frame, moves the
 * enemy, and past a height threshold spawns a combo-tiered explosion and hides the enemy.
 */
using UnityEngine;

class Destructible : AnimatedElement
{
	protected WMTweener _tween;
	
	private GameObject _newState;
	private GameObject _bustedState;
	private GameObject _enemy;
	private WMPoint _enemyVelocity;
	
	protected bool _isAlive;
	
	protected int _maxHealth;
	protected int _health;
	
	protected BoxCollider _hitbox;
	
	private TUTORIAL _tutorial;
	
	public Destructible(WMTweener tween, ASSET asset = ASSET.NONE, TUTORIAL tutorial = TUTORIAL.NONE, float x = 0, float y = 0, float z = 0, float rotY = 0) : base(asset, string.Empty, x, y, z, 0, rotY, 0, 1, 0, 0, 0)
	{
		_tween = tween;
		_isAlive = true;
		
		Transform[] ts = root.GetComponentsInChildren<Transform>();
		
		// Matching is by exact object name. A later duplicate name overwrites an earlier one, and
		// a missing name leaves its field null for _die to use.
		foreach(Transform t in ts)
		{
			switch(t.name)
			{
				case "NEW":
				_newState = t.gameObject;
				break;
				
				case "BUSTED":
				_bustedState = t.gameObject;
				_bustedState.SetActive(false);
				break;
				
				case "Enemy":
				_enemy = t.gameObject;
				break;
				
				default:
				break;
			}
		}
		
		_enemyVelocity = new WMPoint(0, 0, 0);
		
		// No tag filter is applied, unlike Character, so _hitbox ends up as the last BoxCollider
		// in the returned array.
		foreach(BoxCollider b in _root.GetComponentsInChildren<BoxCollider>())
		{
			_hitbox = b;
		}
		
		_tutorial = tutorial;
		
		_setDestructibleValues();
	}
	
	public override void dispose()
	{
		_tween = null;
		_newState = null;
		_bustedState = null;
		_enemy = null;
		_enemyVelocity = null;
		_hitbox = null;
		
		base.dispose();
	}
	
	public bool isAlive { get { return _isAlive; } }
	
	public BoxCollider hitbox { get { return _hitbox; } }
	
	public int health { get { return _health; } }
	public int maxHealth { get { return _maxHealth; } }
	
	public TUTORIAL tutorial { get { return _tutorial; } set { _tutorial = value; } }
	
	protected virtual void _setDestructibleValues()
	{
		_maxHealth = 1;
		_health = _maxHealth;
	}

    public override void update(float dt)
    {
        base.update(dt);
		
		// The flight only runs after death, because _isAlive stays true until _die.
		if(_enemyVelocity != null && !_isAlive)
		{
			// The y velocity is subtracted from local y below, so the negative launch values from
			// _die move the enemy up while the GRAVITY term changes that velocity each frame.
			_enemyVelocity.y += ConstantsApp.GRAVITY * dt;
			// This fires once, because the enemy is deactivated right after and activeSelf then
			// fails.
			if(pos.y > 200 && _enemy.activeSelf)
			{
				ASSET tParticle = ASSET.NONE;
				
				// Tiers are quarters of MAX_COMBO. If MAX_COMBO were 20, a combo of 12 is at least
				// 10 but below 15, which gives Enemy_explode_2. Below 5 gives no particle.
				if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) < ConstantsApp.MAX_COMBO * 0.25f)
				{
					tParticle = ASSET.NONE;
				}
				else if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) < ConstantsApp.MAX_COMBO * 0.5f)
				{
					tParticle = ASSET.Enemy_explode_1;
				}
				else if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) < ConstantsApp.MAX_COMBO * 0.75f)
				{
					tParticle = ASSET.Enemy_explode_2;
				}
				else
				{
					tParticle = ASSET.Enemy_explode_3;
				}
				
				// The effect sits 150 below the enemy's local y and is rotated 90 on x.
				WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.SPAWN_EFFECT, new WMDictionary<string, object>().Add("prefab", (int)tParticle).Add("x", _enemy.transform.localPosition.x).Add("y", _enemy.transform.localPosition.y - 150).Add("z", _enemy.transform.localPosition.z).Add("rotX", 90f)));
				
				_enemy.SetActive(false);
			}
			// Integration goes on after the enemy is hidden, since only the velocity and alive
			// checks gate this block.
			_enemy.transform.localPosition = new Vector3(_enemy.transform.localPosition.x + _enemyVelocity.x * dt, _enemy.transform.localPosition.y - _enemyVelocity.y * dt, _enemy.transform.localPosition.z + _enemyVelocity.z * dt);
		}
    }
	
	/// <summary>
	/// Unlike Character, surviving a hit causes no state change. Only reaching zero or below does
	/// anything.
	/// </summary>
	public virtual void takeDamage(WMPoint pFlight = null, string pEnemy = "")
	{
		_health--;
		
		if(_health <= 0)
		{
			_die(pFlight);
		}
	}
	
	protected virtual void _die(WMPoint pFlight)
	{
		if(!_isAlive) { return; }
		
		// The slow-time length grows with combo: a combo at half of MAX_COMBO gives 0.075 + 0.4 ×
		// 0.5 = 0.275.
		float tTime = 0.075f + (0.4f * (WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO));
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.SLOW_TIME, new WMDictionary<string, object>().Add("time", tTime)));
		
		// Clearing the flag here both blocks a repeat death and starts the enemy's flight in
		// update.
		_isAlive = false;
		
		_newState.SetActive(false);
		_bustedState.SetActive(true);
		
		_enemy.GetComponentInChildren<Animator>().Play("die", -1, float.NegativeInfinity);
		
		_enemyVelocity.x = WMCloud.instance.random.getRandomFloat(-100, 400);
		_enemyVelocity.y = WMCloud.instance.random.getRandomFloat(-800, -1200);
		_enemyVelocity.z = WMCloud.instance.random.getRandomFloat(200, 300);
		
		// The combo ratio adds to the random launch: at a ratio of 0.5, x gains 400, y drops by
		// 400 more (faster upward), and z gains 200.
		_enemyVelocity.x += (WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO) * 800;
		_enemyVelocity.y -= (WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO) * 800;
		_enemyVelocity.z += (WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO) * 400;
		
		// sometimes we want to send the enemy flying to the other side
		if(WMCloud.instance.random.getRandomFloat(0f, 1f) >= 0.8f)
		{
			_enemyVelocity.z = (float)_enemyVelocity.z * -1;
		}
		
		ASSET tParticle = ASSET.NONE;
		// The hit effect follows the equipped weapon's special, and any special not listed uses
		// the normal effect.
		switch(SaveData.savedGame.currWeapon.special)
		{
			case WEAPON_SPECIAL.ICE:
			tParticle = ASSET.enemy_hit_ice_3;
			break;

			case WEAPON_SPECIAL.LIGHT:
			tParticle = ASSET.enemy_hit_light_3;
			break;
			
			case WEAPON_SPECIAL.FIRE:
			tParticle = ASSET.enemy_hit_fire_3;
			break;
			
			case WEAPON_SPECIAL.LIGHTNING:
			tParticle = ASSET.enemy_hit_lightning_3;
			break;
			
			case WEAPON_SPECIAL.POISON:
			tParticle = ASSET.enemy_hit_earth_3;
			break;
			
			case WEAPON_SPECIAL.DARK:
			tParticle = ASSET.enemy_hit_darkness_3;
			break;
			
			case WEAPON_SPECIAL.WATER:
			tParticle = ASSET.enemy_hit_water_3;
			break;
			
			default:
			tParticle = ASSET.enemy_hit_normal_3;
			break;
		}
		
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.SPAWN_EFFECT, new WMDictionary<string, object>().Add("prefab", (int)tParticle).Add("x", pos.x - 150).Add("y", pos.y)));
		
		ASSET tWood = ASSET.NONE;
		// The pre-decrement runs the loop 20 times, with n going from 19 down to 0.
		int n = 20;
		while((--n) >= 0)
		{
			//spawn a few wood pieces flying
			
			switch(WMCloud.instance.random.getRandomInt(0, 4))
			{
				case 0:
				tWood = ASSET.Barricade_Barrel;
				break;
				
				case 1:
				tWood = ASSET.Barricade_Post_1;
				break;
				
				case 2:
				tWood = ASSET.Barricade_Post_2;
				break;
				
				case 3:
				tWood = ASSET.Barricade_Post_3;
				break;
				
				case 4:
				tWood = ASSET.Barricade_Rope;
				break;
				
				default:
				break;
			}
			
			ConstantsEvent.spawnWorldFightingParticle(TYPE_PARTICLE.EXPLOSION,
				tWood,
				pos.x - 50,
				pos.y,
				-150
			);
		}
		
		// One of several wood-hit clips is picked at random. The last one is quieter with a wider
		// pitch range.
		switch(WMCloud.instance.random.getRandomInt(0, 3))
		{
			case 0:
			WMCloud.instance.sound.playClip(SOUND.wood_hit1, 1f, true, false, false, 0.85f + (0.15f * Random.value));
			break;
			
			case 1:
			WMCloud.instance.sound.playClip(SOUND.wood_hit3, 1f, true, false, false, 0.85f + (0.15f * Random.value));
			break;
			
			case 2:
			WMCloud.instance.sound.playClip(SOUND.wood_hit5, 1f, true, false, false, 0.85f + (0.15f * Random.value));
			break;
			
			case 3:
			WMCloud.instance.sound.playClip(SOUND.wood_hit6, 0.75f, true, false, false, 0.65f + (0.30f * Random.value));
			break;
			
			default:
			break;
		}
		
		WMCloud.instance.sound.playClip(SOUND.CrashWood, 0.4f, true, false, false, 0.85f + (0.15f * Random.value));
		
		// Score per kill is SCORE_PER_ENEMY plus the combo count at the moment of death.
		WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_KILLS, 1);
		WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_SCORE, (ConstantsApp.SCORE_PER_ENEMY + WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT)));
	}
}
