/*
 * The player character. It loads attack timing and flight data from an XML resource into a table
 * indexed by combo step, weapon and attack height. It applies weapon stats to the attack box and
 * to the swing speed, and it handles attacks, counters, QTE animations and damage. attackHigh,
 * attackLow and attackRight are refused while _noAttackTimer is positive; otherwise they pick an
 * animation from _comboAttack. The animation's hit event then sets the cooldown, dispatches
 * ATTACK_HIT with the last flight vector and spawns a swing particle. getAttackTime needs
 * typeWeapon set and comboAttack below the number of XML attack entries. takeDamage lowers health
 * and score and may use a one-time revive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

// class for the player
class Player : Character
{
	protected string _animCombo1;
	protected string _animCombo2;
	protected string _animCombo3;
	protected string _animCombo4;
	protected string _animCombo5;

	protected string _animQTEUp;
	protected string _animQTEDown;
	protected string _animQTELeft;
	protected string _animQTERight;
	protected string _animQTETap;

	/// <summary>
	/// Indexed by combo step in XML order, then weapon, then "high", "low" or "right". Each list
	/// holds time divided by speed first, then whichever of flightX, flightY and flightZ the node
	/// had.
	/// </summary>
	protected List<Dictionary<TYPE_WEAPON, Dictionary<string, List<float>>>> _attackTimes;
	/// <summary>
	/// Filled by getAttackTime only when an entry has flight values, so it keeps the previous
	/// values otherwise; it is sent with ATTACK_HIT.
	/// </summary>
	protected WMPoint _lastAttackFlight;

	protected GameObject _counterEffect; // Reference to mesh object
	
	protected TYPE_ATTACK _typeAttack;
	protected TYPE_WEAPON _typeWeapon;
	protected float _weaponSpeed;

	protected int _comboAttack;
	/// <summary>
	/// Counts down by the speed-scaled delta every update and may go negative; attacks are refused
	/// while it is positive.
	/// </summary>
	protected float _noAttackTimer;

	protected float _reboundMult;
	protected float _reboundFlat;

	/// <summary>
	/// When true, the hit event sets no cooldown and spawns no effects; it is set from pIgnoreHit
	/// and during the QTE prepare animation.
	/// </summary>
	protected bool _preventAttack;

	/// <summary>
	/// Lets the REVIVE weapon special work only once per Player instance.
	/// </summary>
	protected bool _wasRevived;

	protected string _killedBy;

    public Player(WMTweener tween, ASSET asset = ASSET.NONE, float x = 0, float y = 0, float z = 0) : 
		base(tween, asset, x, y, z, -90f)
	{
		// The shield mesh must exist in the scene under this name, or the following lines throw a
		// NullReferenceException.
		_counterEffect = GameObject.Find("ShieldFX_Mesh");
		_counterEffect.GetComponent<MeshRenderer>().sortingOrder = 0;
		_counterEffect.GetComponent<MeshRenderer>().sortingLayerName = "Particles";
		_counterEffect.SetActive(false);
		_typeWeapon = TYPE_WEAPON.NONE;
		_typeAttack = TYPE_ATTACK.NONE;
		_weaponSpeed = 1f;

		_lastAttackFlight = new WMPoint();
		_comboAttack = 0;
		_noAttackTimer = 0f;
		_preventAttack = false;

		_reboundMult = 1.75f;
		_reboundFlat = 12;

		_wasRevived = false;

		_killedBy = string.Empty;

    	XmlDocument xml = WMUtils.createXml(WMCloud.instance.assets.loadResourceText("Data/xml/player_attacks"));

		//max index 0 = sword, 1 = axe, 2 = spear
		_attackTimes = new List<Dictionary<TYPE_WEAPON, Dictionary<string, List<float>>>>();
		Dictionary<TYPE_WEAPON, Dictionary<string, List<float>>> subList = new Dictionary<TYPE_WEAPON, Dictionary<string, List<float>>>();
		Dictionary<string, List<float>> subSubList = new Dictionary<string, List<float>>();
		XmlNode node = null;

		float time = 0f, speedX = 0f, speedY = 0f, speedZ = 0f;
		foreach(XmlNode attack in xml.SelectSingleNode("attacks").SelectNodes("attack"))
		{
			subList = new Dictionary<TYPE_WEAPON, Dictionary<string, List<float>>>();

			// The post-decrement test runs weaponI as 2, 1, 0 (spear, axe, sword); the order does
			// not matter because the results become dictionary keys.
			for(int weaponI = 3; weaponI-- > 0; )
			{
				subSubList = new Dictionary<string, List<float>>();

				string weaponKey = string.Empty;
				TYPE_WEAPON weaponType = TYPE_WEAPON.NONE;

				switch(weaponI)
				{
					case 0:
						weaponKey = "sword";
						weaponType = TYPE_WEAPON.SWORD;
					break;
					case 1:
						weaponKey = "axe";
						weaponType = TYPE_WEAPON.AXE;
					break;
					case 2:
						weaponKey = "spear";
						weaponType = TYPE_WEAPON.SPEAR;
					break;
				}

				for(int heightI = 3; heightI-- > 0; )
				{
					string heightKey = string.Empty;
					switch(heightI)
					{
						case 0:
							heightKey = "high";
						break;
						case 1:
							heightKey = "low";
						break;
						case 2:
							heightKey = "right";
						break;
					}
					
					// Every attack element needs sword, axe and spear children, each with high,
					// low and right nodes, or SelectSingleNode returns null and the next access
					// throws.
					node = attack.SelectSingleNode(weaponKey).SelectSingleNode(heightKey);
					List<float> weaponList = new List<float>();

					//store the attack timing
					time = float.Parse(node.Attributes.GetNamedItem("time").InnerText) / float.Parse(node.Attributes.GetNamedItem("speed").InnerText);
					weaponList.Add(time);

					//store the flight speeds 
					if(node.Attributes["flightX"] != null)
					{
						speedX = int.Parse(node.Attributes.GetNamedItem("flightX").InnerText);
						weaponList.Add (speedX);
					}
					if(node.Attributes["flightY"] != null)
					{
						speedY = int.Parse(node.Attributes.GetNamedItem("flightY").InnerText);
						weaponList.Add (speedY);
					}
					if(node.Attributes["flightZ"] != null)
					{
						speedZ = int.Parse(node.Attributes.GetNamedItem("flightZ").InnerText);
						weaponList.Add (speedZ);
					}
					subSubList.Add(heightKey, weaponList);
				}
				subList.Add(weaponType, subSubList);
			}
			_attackTimes.Add(subList);
		}
    }

	override public void dispose()
	{
		_attackTimes = null;
		_lastAttackFlight = null;
		_counterEffect = null;

		base.dispose();
	}

	public TYPE_ATTACK typeAttack
	{
		get{return _typeAttack;}
	}
	
	public TYPE_WEAPON typeWeapon
	{
		get {return _typeWeapon;}
		set {_setWeaponType(value);}
	}

	public int comboAttack
	{
		get {return _comboAttack;}
		set {_comboAttack = value;}
	}

	public float noAttackTimer
	{
		get{return _noAttackTimer;}
	}

	public float reboundMult
	{
		get{return _reboundMult;}
	}

	public float reboundFlat
	{
		get{return _reboundFlat;}
	}

	public string killedBy
	{
		get{return _killedBy;}
	}

    override public void setState(STATE_CHARACTER pState)
	{
		base.setState(pState);
		// base.setState runs first; in this switch only IDLE and COUNTER add behavior, and _state
		// is assigned again afterwards.
		switch(pState)
		{
			case STATE_CHARACTER.IDLE:
				
				_typeAttack = TYPE_ATTACK.NONE;
				break;
			case STATE_CHARACTER.PREPARE:
				
				break;
			case STATE_CHARACTER.ATTACK:
				
				break;
			case STATE_CHARACTER.COUNTER:

				_typeAttack = TYPE_ATTACK.COUNTER;
				// The shield mesh shown here is hidden again by endCounter and takeDamage.
				_counterEffect.SetActive(true);
				animate(_animCounter);
				break;
			case STATE_CHARACTER.STUMBLE:
				
				break;
			case STATE_CHARACTER.HIT:
				
				break;
			case STATE_CHARACTER.DYING:
				
				break;
			case STATE_CHARACTER.DEAD:
				
				break;
		}
		_state = pState;
	}

	//set animations and health values
	override protected void _setCharacterValues()
	{
		_animAttackHigh = "attack_high";
		_animAttackLow = "attack_low";
		_animAttackRight = "attack_right";
		_animCounter = "counter";

		_animCombo1 = "combo_1";
		_animCombo2 = "combo_2";
		_animCombo3 = "combo_3";
		_animCombo4 = "combo_4";
		_animCombo5 = "combo_5";

		_animRun = "run";
		_animStumble = "knock_back";
		_animDeaths = new List<string>();
		_animDeaths.Add("fall_back");
		
		_animQTEUp = "qte_up";
		_animQTEDown = "qte_down";
		_animQTELeft = "qte_left";
		_animQTERight = "qte_right";
		_animQTETap = "qte_tap";

		// A maximum of 12 is also published to the cloud health values for display.
		_maxHealth = 12;

		_health = _maxHealth;
		WMCloud.instance.setInt(CLOUD.INT_HEALTH, _health);
		WMCloud.instance.setInt(CLOUD.INT_HEALTH_MAX, _maxHealth);
	}
	
	private void _setWeaponType(TYPE_WEAPON pWeapon)
	{
		float reach = 0f, reachFlat = 0f, finesse = 0f, finesseFlat = 0f;
		// Example: with an upgrade modifier of 1.2, the spear gives an attack box depth of 1.55 ×
		// 1.2 + 1.2 = 3.06.
		float upgradeModifier = 1 + SaveData.savedGame.currWeapon.getReach() / 100;

		// TYPE_WEAPON.NONE matches no case, so reach, finesse and the resulting weapon speed are
		// all zero.
		switch(pWeapon)
		{
			case TYPE_WEAPON.SWORD:
				reachFlat = 0.75f;
				reach = 1f;
				finesse = 1f;
			break;
			case TYPE_WEAPON.AXE:
				reachFlat = 0.3f;
				reach = 1.1f;
				finesse = 0.75f;
				finesseFlat = 0.1f;
			break;
			case TYPE_WEAPON.SPEAR:
				reachFlat = 1.2f;
				reach = 1.55f;
				finesse = 0.85f;
			break;
		}
		
		Debug.Log("Weapon reach: " + reach + " * " + upgradeModifier + " + " + reachFlat + " = " + ((reach * upgradeModifier) + reachFlat));
		_attackbox.size = new Vector3(_attackbox.size.x, _attackbox.size.y, (reach * upgradeModifier) + reachFlat);
		// Axe example: with no finesse upgrade, (1 + 0.1) × 0.75 gives a speed of 0.825, so the
		// hit cooldown becomes 0.7 / 0.825 ≈ 0.85 s.
		_weaponSpeed = ((1f + finesseFlat + SaveData.savedGame.currWeapon.getFinesse() / 100) * finesse);
		Debug.Log("Weapon finesse: " + finesse + " * " + (1 + finesseFlat + SaveData.savedGame.currWeapon.getFinesse() / 100) + " = " + _weaponSpeed);
		_typeWeapon = pWeapon;
	}
	
	override public void update(float dt)
	{
		float newDelta = dt;
		
   		// Scaling both the delta and the animator by _moveSpeed means a speed of 0 freezes
   		// animation, the cooldown and the base update together.
   		newDelta *= _moveSpeed; //for tutorial time freeze
		_animator.speed = _moveSpeed; 
		
		base.update(newDelta);

		_noAttackTimer -= newDelta;
	}

	public void resetAttackTimer()
	{
		_noAttackTimer = 0;
		_preventAttack = false;
	}

	override public void attackHigh(bool pIgnoreHit = false)
	{
		if(_noAttackTimer > 0)//after doing the attack, "stun" the player for some time
			return;

		base.attackHigh(pIgnoreHit);
		_typeAttack = TYPE_ATTACK.HIGH;
		// _preventAttack is set after the animation starts, so a true pIgnoreHit makes this
		// swing's hit event skip the cooldown and effects.
		_doComboAttack(_typeAttack);
		_preventAttack = pIgnoreHit;
	}
	
	override public void attackLow(bool pIgnoreHit = false)
	{
		if(_noAttackTimer > 0)//after doing the attack, "stun" the player for some time
			return;

		base.attackLow(pIgnoreHit);
		
		_typeAttack = TYPE_ATTACK.LOW;
		_doComboAttack(_typeAttack);
		_preventAttack = pIgnoreHit;
	}

	
	override public void attackRight(bool pIgnoreHit = false)
	{
		if(_noAttackTimer > 0)//after doing the attack, "stun" the player for some time
			return;

		base.attackRight(pIgnoreHit);

		_typeAttack = TYPE_ATTACK.RIGHT;
		_doComboAttack(_typeAttack);
		_preventAttack = pIgnoreHit;
	}
	
	override public void counter()
	{
		if(!_isAlive) return;

		base.counter();
	}

	/// <summary>
	/// Resets attack state and writes _state directly without calling setState, so neither the base
	/// state handling nor IDLE's branch runs here.
	/// </summary>
	public void endCounter(bool pRun = true)
	{
		_noAttackTimer = 0;
		_preventAttack = false;
		_typeAttack = TYPE_ATTACK.NONE;
		_state = STATE_CHARACTER.IDLE;
		_counterEffect.SetActive(false);
		
		if(pRun)
		{
			animate(_animRun);
		}
	}

	/// <summary>
	/// Makes the player wait pTime seconds before the next attack while keeping hit effects enabled
	/// for it.
	/// </summary>
	public void rebound(float pTime)
	{
		_noAttackTimer = pTime;
		_preventAttack = false;
	}

	public void animateAttackQTE()
	{
		// Blocks hit effects from the prepare animation until doQTEAttack clears the flag.
		_preventAttack = true;
		animate("prepare");
	}

	public void doQTEAttack(QTEResultData pData)
	{
		_preventAttack = false;
		_noAttackTimer = 0f;
		string animToPlay = string.Empty;
		switch(pData.qteType)
		{
			case QTE_TYPE.SWIPE:
				// A swipe maps its rotation to face 1 to 4, meaning up, right, down or left. Any
				// other result leaves animToPlay empty, so nothing plays.
				int dir = WMMath.angleToFaceMapping(pData.rotation, 4);
				switch(dir)
				{
					case 1:
						animToPlay = _animQTEUp;
					break;
					case 2:
						animToPlay = _animQTERight;
					break;
					case 3:
						animToPlay = _animQTEDown;
					break;
					case 4:
						animToPlay = _animQTELeft;
					break;
				}
			break;
			case QTE_TYPE.TAP:
				animToPlay = _animQTETap;
			break;
			case QTE_TYPE.CONNECT:
				// CONNECT picks one of the four directional QTE animations at random; a value
				// outside 1 to 4 plays nothing.
				switch(WMCloud.instance.random.getRandomInt(1,4))
				{
					case 1:
						animToPlay = _animQTEUp;
					break;
					case 2:
						animToPlay = _animQTERight;
					break;
					case 3:
						animToPlay = _animQTEDown;
					break;
					case 4:
						animToPlay = _animQTELeft;
					break;
				}
			break;
		}

		if(animToPlay != string.Empty)
		{
			animate(animToPlay, 0f);
		}
		animToPlay = null;
	}

	public float getAttackTime()
	{
		string heightKey = string.Empty;
		// Types without a height, such as COUNTER or NONE, fall back to the "high" timing.
		switch(_typeAttack)
		{
			case TYPE_ATTACK.HIGH:
				heightKey = "high";
			break;
			case TYPE_ATTACK.LOW:
				heightKey = "low";
			break;
			case TYPE_ATTACK.RIGHT:
				heightKey = "right";
			break;
			default:
				heightKey = "high";
			break;
		}

		float time = _attackTimes[_comboAttack][_typeWeapon][heightKey][0];
		if(_attackTimes[_comboAttack][_typeWeapon][heightKey].Count > 1)
		{
			_lastAttackFlight.x = _attackTimes[_comboAttack][_typeWeapon][heightKey][1];
			_lastAttackFlight.y = _attackTimes[_comboAttack][_typeWeapon][heightKey][2];
			_lastAttackFlight.z = _attackTimes[_comboAttack][_typeWeapon][heightKey][3];
		}

		// Example: a stored time of 0.4 at move speed 1 returns 0.4 + ENEMY_PREPARE_EARLY_TIME; a
		// move speed of 0 returns 0.
		return (time + ConstantsApp.ENEMY_PREPARE_EARLY_TIME) * _moveSpeed;
	}

	private void _doComboAttack(TYPE_ATTACK pType)
	{
		// Step 0 plays the plain height animation. Steps 1 to 5 set that combo's blend to 0, 1 or
		// 2 for high, low or right, then play the combo animation. Other steps play nothing.
		switch(_comboAttack)
		{
			case 0:
				switch(pType)
				{
					case TYPE_ATTACK.HIGH:
						animate(_animAttackHigh);
					break;
					case TYPE_ATTACK.LOW:
						animate(_animAttackLow);
					break;
					case TYPE_ATTACK.RIGHT:
						animate(_animAttackRight);
					break;
				}
			break;
			case 1:
				switch(pType)
				{
					case TYPE_ATTACK.HIGH:
						_animator.SetFloat("combo_1_blend", 0f);
					break;
					case TYPE_ATTACK.LOW:
						_animator.SetFloat("combo_1_blend", 1f);
					break;
					case TYPE_ATTACK.RIGHT:
						_animator.SetFloat("combo_1_blend", 2f);
					break;
				}
				animate(_animCombo1);
			break;
			case 2:
				switch(pType)
				{
					case TYPE_ATTACK.HIGH:
						_animator.SetFloat("combo_2_blend", 0f);
					break;
					case TYPE_ATTACK.LOW:
						_animator.SetFloat("combo_2_blend", 1f);
					break;
					case TYPE_ATTACK.RIGHT:
						_animator.SetFloat("combo_2_blend", 2f);
					break;
				}
				animate(_animCombo2);
			break;
			case 3:
				switch(pType)
				{
					case TYPE_ATTACK.HIGH:
						_animator.SetFloat("combo_3_blend", 0f);
					break;
					case TYPE_ATTACK.LOW:
						_animator.SetFloat("combo_3_blend", 1f);
					break;
					case TYPE_ATTACK.RIGHT:
						_animator.SetFloat("combo_3_blend", 2f);
					break;
				}
				animate(_animCombo3);
			break;
			case 4:
				switch(pType)
				{
					case TYPE_ATTACK.HIGH:
						_animator.SetFloat("combo_4_blend", 0f);
					break;
					case TYPE_ATTACK.LOW:
						_animator.SetFloat("combo_4_blend", 1f);
					break;
					case TYPE_ATTACK.RIGHT:
						_animator.SetFloat("combo_4_blend", 2f);
					break;
				}
				animate(_animCombo4);
			break;
			case 5:
				switch(pType)
				{
					case TYPE_ATTACK.HIGH:
						_animator.SetFloat("combo_5_blend", 0f);
					break;
					case TYPE_ATTACK.LOW:
						_animator.SetFloat("combo_5_blend", 1f);
					break;
					case TYPE_ATTACK.RIGHT:
						_animator.SetFloat("combo_5_blend", 2f);
					break;
				}
				animate(_animCombo5);
			break;
		}
	}

	override public void takeDamage (WMPoint pFlight = null, string pEnemy = "")
	{
		// While invincible, the hit is ignored entirely: no event, no health loss and no score
		// loss.
		if(!WMCloud.instance.getBool(CLOUD.BOOL_IS_INVINCIBLE))
		{
			WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.PLAYER_HIT));
			// Cloud health and the local _health are decremented separately; a revive later
			// overwrites the cloud value.
			WMCloud.instance.modifyInt(CLOUD.INT_HEALTH, -1);

			_noAttackTimer = 0f;
			_preventAttack = false;
			_typeAttack = TYPE_ATTACK.NONE;
			_counterEffect.SetActive(false);
			
			WMCloud.instance.sound.playClip(SOUND.flesh_sword_stab_01, 0.55f, true, false, false, 0.9f + 0.2f * UnityEngine.Random.value);
			
			//reduce score by ten points
			if(WMCloud.instance.getInt(CLOUD.INT_LEVEL_SCORE) > 10)
				WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_SCORE, -10);
			else
				WMCloud.instance.setInt(CLOUD.INT_LEVEL_SCORE,0);

			_health -= 1;
			if(_health > 0)
			{
				setState(STATE_CHARACTER.HIT);
			}
			else
			{
				WEAPON_SPECIAL special = SaveData.savedGame.currWeapon.special;
				switch(special)
				{
					case WEAPON_SPECIAL.REVIVE:
						if(!_wasRevived)
						{
							_wasRevived = true;
							// At 0 health, a revive adds 12 / 2 = 6, leaving 6; a second death
							// with this weapon goes to _die.
							_health += _maxHealth / 2;
							WMCloud.instance.setInt(CLOUD.INT_HEALTH, _health);
						}
						else
						{
							_killedBy = pEnemy;
							_die (pFlight);	
						}
					break;
					default:
						_killedBy = pEnemy;
						_die (pFlight);
					break;
				}
			}			
		}
	}

	override protected void _onAnimationEventAttackHit(AnimationEvent pAnimEvent)
	{
		base._onAnimationEventAttackHit(pAnimEvent);

		// The base handler always runs first. The first hit event sets the cooldown, and later hit
		// events inside it return early, so one swing triggers its effects once. With sword speed
		// 1 the cooldown is 0.7 s.
		if(_noAttackTimer > 0 || _preventAttack)
			return;
		_noAttackTimer = 0.7f / _weaponSpeed;

		ANIM anim = ANIM.NONE;
		SPRITE sprite = SPRITE.NONE;
		float flipY = 1;
		// The event's string picks the particle, and "up_down" flips it on Y; an unknown string
		// falls back to the attack type, where only HIGH flips.
		if(pAnimEvent.stringParameter == "up_down")
		{
			anim = ANIM.Particle_swing_hitupdown;
			sprite = SPRITE.attack_up_down_1;
			flipY = -1;
		}
		else if(pAnimEvent.stringParameter == "down_up")
		{
			anim = ANIM.Particle_swing_hitupdown;
			sprite = SPRITE.attack_up_down_1;
		}
		else if(pAnimEvent.stringParameter == "round")
		{
			anim = ANIM.Particle_swing_hitround;
			sprite = SPRITE.attack_round_1;
		}
		if(anim == ANIM.NONE)
		{
			switch(_typeAttack)
			{
				case TYPE_ATTACK.HIGH:
					anim = ANIM.Particle_swing_hitupdown;
					sprite = SPRITE.attack_up_down_1;
					flipY = -1;
				break;
				case TYPE_ATTACK.LOW:
					anim = ANIM.Particle_swing_hitupdown;
					sprite = SPRITE.attack_up_down_1;
					flipY = 1;
				break;
				default:
					anim = ANIM.Particle_swing_hitupdown;
					sprite = SPRITE.attack_up_down_1;
					flipY = 1;
				break;
			}
		}

		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.ATTACK_HIT, new WMDictionary<string, object> { { "player", true }, {"flight", _lastAttackFlight} }));
		ConstantsEvent.spawnWorldFightingParticle(TYPE_PARTICLE.HIT, sprite, anim, _attackbox.bounds.max.x+25, -110, -150, 1, 0, flipY);
		// _typeAttack is cleared 0.05 s after the hit unless the player has moved into a counter,
		// so a counter's type survives.
		_tween.timer(0.05f, 0f).onComplete(()=>
			{
				if(typeAttack != TYPE_ATTACK.COUNTER)
					_typeAttack = TYPE_ATTACK.NONE;
			});
	}

	override protected void _onAnimationEventQTEComplete()
	{
		base._onAnimationEventQTEComplete();
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.QTE_ATTACK_COMPLETE));
	}
}
