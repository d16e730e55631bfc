/*
 * Base combatant built on AnimatedElement. The constructor finds the hit and attack colliders by
 * tag, enters IDLE, and then calls the overridable _setCharacterValues to fill in animation names
 * and health. Every state change goes through setState, which toggles colliders or plays stumble
 * and death animations before it records the new state. Attack and counter calls return early once
 * the character is dead. takeDamage lowers health by one and sends the character either to HIT or
 * to _die.
 */
using UnityEngine;
using System.Collections.Generic;

class Character : AnimatedElement
{
	protected string _animAttackHigh;
	protected string _animAttackLow;
	protected string _animAttackRight;
	protected string _animCounter;
	protected string _animRun;
	protected string _animStumble;
	protected List<string> _animDeaths;
	
	protected STATE_CHARACTER _state;
	protected WMTweener _tween;
	protected bool _isAlive;
	
	protected int _maxHealth;
	protected int _health;
	
	protected BoxCollider _hitbox;
	protected BoxCollider _attackbox;
	
	// Variables to control how we move the object
	protected float _moveSpeed;
	
	public Character(WMTweener tween, ASSET asset = ASSET.NONE, float x = 0, float y = 0, float z = 0, float rotY = 0) : base(asset, string.Empty, x, y, z, 0, rotY, 0, 100, 0, 0, 0)
	{
		_tween = tween;
		_isAlive = true;
		
		_moveSpeed = 1;
		
		// The last collider with a matching tag wins, and a field stays null if no child carries
		// its tag.
		foreach(BoxCollider b in _root.GetComponentsInChildren<BoxCollider>())
		{
			if(b.tag == "Player" || b.tag == "Enemy")
			{
				_hitbox = b;
			}
			else if(b.tag == "CollisionElement")
			{
				_attackbox = b;
			}
		}
		
		// setState and _setCharacterValues are virtual, so subclass overrides run here before the
		// subclass constructor body. IDLE only disables the attack box, so animation names are not
		// needed yet.
		setState(STATE_CHARACTER.IDLE);
		_setCharacterValues();
	}
	
	public override void dispose()
	{
		_tween = null;
		_hitbox = null;
		_attackbox = null;
		_animDeaths = null;
		
		base.dispose();
	}
	
	public STATE_CHARACTER state { get { return _state; } }
	
	public bool isAlive { get { return _isAlive; } }
	
	public BoxCollider hitbox { get { return _hitbox; } }
	public BoxCollider attackBox { get { return _attackbox; } }
	
	public float moveSpeed { get { return _moveSpeed; } set { _moveSpeed = value; } }
	
	public int health { get { return _health; } }
	public int maxHealth { get { return _maxHealth; } }
	
	/// <summary>
	/// Side effects run first and _state is assigned last, so overrides that call this first still
	/// see the old state in _state.
	/// </summary>
	public virtual void setState(STATE_CHARACTER pState)
	{
		switch(pState)
		{
			case STATE_CHARACTER.IDLE:
			_attackbox.enabled = false;
			break;
			
			case STATE_CHARACTER.PREPARE:
			break;
			
			case STATE_CHARACTER.ATTACK:
			_attackbox.enabled = true;
			break;
			
			case STATE_CHARACTER.COUNTER:
			break;
			
			case STATE_CHARACTER.STUMBLE:
			animate(_animStumble);
			break;
			
			case STATE_CHARACTER.HIT:
			animate(_animStumble);
			break;
			
			case STATE_CHARACTER.DYING:
			// Plays the last death animation in the list. The default empty list plays none.
			if(_animDeaths.Count > 0)
			{
				animate(_animDeaths[_animDeaths.Count - 1]);
			}
			// Both colliders are turned off so a dying character neither receives nor deals hits.
			_hitbox.enabled = false;
			_attackbox.enabled = false;
			break;
			
			case STATE_CHARACTER.DEAD:
			break;
		}
		_state = pState;
	}
	
	protected virtual void _setCharacterValues()
	{
		_animAttackHigh = "none";
		_animAttackLow = "none";
		_animAttackRight = "none";
		_animCounter = "none";
		_animRun = "none";
		_animStumble = "none";
		_animDeaths = new List<string>();
		
		_maxHealth = 1;
		_health = _maxHealth;
	}
	
	public override void update (float dt)
	{
		base.update (dt);
	}
	
	public virtual void attackHigh(bool pIgnoreHit = false)
	{
		if(!_isAlive) return;
		
		setState(STATE_CHARACTER.ATTACK);
	}
	
	public virtual void attackLow(bool pIgnoreHit = false)
	{
		if(!_isAlive) return;
		
		setState(STATE_CHARACTER.ATTACK);
	}
	
	public virtual void attackRight(bool pIgnoreHit = false)
	{
		if(!_isAlive) return;
		
		setState(STATE_CHARACTER.ATTACK);
	}
	
	public virtual void counter()
	{
		if(!_isAlive) return;
		
		setState(STATE_CHARACTER.COUNTER);
	}
	
	/// <summary>
	/// There is no alive check here. A character at 1 health drops to 0 and goes to _die, whose own
	/// guard stops a second death.
	/// </summary>
	public virtual void takeDamage(WMPoint pFlight = null, string pEnemy = "")
	{
		_health--;
		
		if(_health > 0)
		{
			setState(STATE_CHARACTER.HIT);
		}
		else
		{
			_die(pFlight);
		}
	}
	
	protected virtual void _die(WMPoint pFlight)
	{
		if(!_isAlive) { return; }
		_isAlive = false;
		
		setState(STATE_CHARACTER.DYING);
	}
	
	protected override void _onAnimationEventAttackHit(AnimationEvent pAnimEvent)
	{
		base._onAnimationEventAttackHit(pAnimEvent);
	}
}
