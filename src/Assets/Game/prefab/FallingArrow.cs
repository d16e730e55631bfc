/*
 * An animated element that warns the player of an incoming falling hazard and plays rising and
 * falling arrow particle effects. The constructor builds two warning sprites, a flashing sign and
 * a bouncing down marker, plus up and down arrow models picked by the current world value. Setting
 * warning starts or stops the flash and the marker loop, and update swaps the sign's sprite about
 * every quarter second while the warning is on. Dying uses two flags: die waits three seconds
 * before clearing isAlive, while a positive nuke-hits count in update ends a warning or falling
 * arrow at once. Once dyingTimerActive is set, warning changes are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

class FallingArrow: AnimatedElement
{
	public static float DIST_START_ARROW_RISE = 2.5f;	//distance from the player at which the up_arrow starts playing
	public static float DIST_START_ARROW_FALL = 0.7f;	//distance from the player at which the down_arrow starts playing
	public static float DIST_START_WARNING_FLASH = 1.75f;//distance from the player at which the warning sign starts flashing
	public static float DIST_STOP_WARNING_FLASH = 0.2f;	//distance from the player at which the warning sign stops flashing

	protected WMTweener _tween;
	protected bool _isAlive;
	protected bool _dyingTimerActive;
	protected bool _rising;
	protected bool _falling;
	protected bool _warning;
	protected bool _signOne;

	TUTORIAL _tutorial;

	protected BoxCollider _hitbox;

	protected Element _arrowsUp;
	protected Element _arrowsDown;
	protected Element _warnSign;	//this object is used to warn the player - it starts flashing
	protected Element _downSprite;

	protected float _flashTimer;	//used for the flashing of the warning sign
	protected static float _WARNING_FLASH_TIME = 0.25f;//how long the flash is shown

	public FallingArrow(WMTweener tween, ASSET asset = ASSET.NONE, TUTORIAL tutorial = TUTORIAL.NONE, float x = 0, float y = 0, float z= 0, float rotY = 0f)
		: base(asset, string.Empty, x, y, z, 0, rotY)
	{
		_tween = tween;
		_isAlive = true;
		_rising = false;
		_falling = false;

		_dyingTimerActive = false;
		_warning = false;
		_signOne = true;
		
		_flashTimer = 0f;
		
		// The loop keeps the last BoxCollider found among the root's children, so with several
		// colliders only the final one becomes the hitbox, and with none _hitbox stays null.
		foreach(BoxCollider collider in _root.GetComponentsInChildren<BoxCollider>())
		{
			_hitbox = collider;
		}

		//signs that will be displayed to warn the player from falling arrows
		_warnSign = (Element)this.addElement<Element>(new Element(ASSET.NONE, SPRITE.incoming_warning_1, "Element", 0f, -100f, 0f, 0f, 0f, 0f, 0.5f, 0f, 0f, 0f, "Player", 0f));

		_downSprite =(Element)this.addElement<Element>(new Element(ASSET.NONE, SPRITE.incoming_warning_3, "Element", 0f, -40f, 0f, 0f, 0f, 0f, 0.5f, 0f, 0f, 0f, "Player", 0f));
		// The marker is tinted red with a fourth channel of 0, so it stays hidden until the
		// warning setter gives it alpha.
		_downSprite.setColor(1f,0.2f,0.2f,0f);

		// Both arrow models are chosen from the world value at construction, so a later world
		// change does not swap them.
		_arrowsUp =(Element)this.addElement<Element>(new Element(Database.instance.getUpArrowAsset(WMCloud.instance.getInt(CLOUD.INT_WORLD)), SPRITE.NONE, "Element", 3000, -100, 2900, 0, -90, 0, 1f, 0,0,0, "Player", 1f));
		_arrowsDown =(Element)this.addElement<Element>(new Element(Database.instance.getDownArrowAsset(WMCloud.instance.getInt(CLOUD.INT_WORLD)), SPRITE.NONE, "Element", -100, 0, -175, 0, -90, 0, 1f, 0,0,0, "Player", 1f));

		_tutorial = tutorial;
	}

	override public void dispose()
	{
		_tween = null;
		_hitbox = null;
		_arrowsUp = null;
		_arrowsDown = null;

		_warnSign = null;
		_downSprite = null;

		base.dispose();
	}

	public bool isAlive
	{
		get {return _isAlive;}
	}
	public bool dyingTimerActive
	{
		get {return _dyingTimerActive;}
	}
	public bool warning
	{
		get {return _warning;}
		set 
		{
			// Skipping unchanged values keeps repeated sets from restarting tweens or replaying
			// sounds; once the dying timer runs, the warning state is frozen.
			if(_warning == value || _dyingTimerActive)
				return;

			_warning = value;

			if(_warning)
			{
				_downSprite.alpha = 0.5f;
				_tween.tween(_warnSign, _WARNING_FLASH_TIME, new Dictionary<string, float>{{"alpha", 1f}}, true, EASE.EASE, 0f, string.Empty);

				// Starts the marker's self-repeating bounce, which keeps going until a tween.stop
				// on _downSprite.
				downSpriteTween();

			}
			else
			{
				_tween.stop(_downSprite, string.Empty);
				_downSprite.alpha = 0;
				_warnSign.alpha = 0;
				Debug.Log("[FallingArrow] Stopping warning, stopping sound");
				// For world values of 2 or lower, four swish clips play at 0, 0.1, 0.2 and 0.3
				// seconds, each with its last argument randomized between 0.9 and 1.1.
				if(WMCloud.instance.getInt(CLOUD.INT_WORLD) <= 2)
				{
					WMCloud.instance.sound.playClip(SOUND.Swish09, 0.65f, false, false, false, 0.9f + 0.2f * UnityEngine.Random.value);
					_tween.timer(0.1f, 0f).onComplete(()=>{
						WMCloud.instance.sound.playClip(SOUND.Swish09, 0.65f, false, false, false, 0.9f + 0.2f * UnityEngine.Random.value);
					});
					_tween.timer(0.2f, 0f).onComplete(()=>{
						WMCloud.instance.sound.playClip(SOUND.Swish09, 0.65f, false, false, false, 0.9f + 0.2f * UnityEngine.Random.value);
					});
					_tween.timer(0.3f, 0f).onComplete(()=>{
						WMCloud.instance.sound.playClip(SOUND.Swish09, 0.65f, false, false, false, 0.9f + 0.2f * UnityEngine.Random.value);
					});
				}
			}
		}	
	}

	public BoxCollider hitbox
	{
		get {return _hitbox;}
	}

	public TUTORIAL tutorial
	{
		get { return _tutorial; }
		set{ _tutorial = value; }
	}

	override public void update(float dt)
	{
		base.update(dt);

		// Remaining nuke hits end a warning or falling arrow at once, skipping die's three-second
		// delay; arrows that are neither are left alone.
		if(WMCloud.instance.getInt(CLOUD.INT_NUKE_HITS_LEFT) > 0)
		{
			if(_warning || _falling)
			{
				_tween.stop(_downSprite, string.Empty);
				_tween.stop(_warnSign, string.Empty);
				_dyingTimerActive = true;
				_isAlive = false;
			}
		}

		if(_warning && !_dyingTimerActive)
		{
			// The flash timer advances only while warning. At 60 fps it passes 0.25 s on the 16th
			// frame (about 0.267 s), then the sign toggles and the timer restarts from 0, dropping
			// the leftover.
			_flashTimer +=dt;

			//draw
			if(_flashTimer > _WARNING_FLASH_TIME)
			{
				if(!_signOne)
				{
					_warnSign.setSprite(SPRITE.incoming_warning_1);
					_signOne = true;
				}
				else
				{
					_warnSign.setSprite(SPRITE.incoming_warning_2);
					_signOne = false;
				}
				_warnSign.alpha = 1f;
				_flashTimer = 0;
			}
		}
	}

	public virtual void rise()
	{
		// The flag is never cleared, so the up particles play at most once per arrow; fall works
		// the same way.
		if(_rising) 
			return;

		_arrowsUp.root.GetComponentInChildren<ParticleSystem>().Play();
		
		_rising = true;
	}
	
	public virtual void fall()
	{
		if(_falling) 
			return;
		
		_arrowsDown.root.GetComponentInChildren<ParticleSystem>().Play();
		_falling = true;
	}
	
	public virtual void die()
	{
		// Calls after death or after the timer has started do nothing, so the three-second timer
		// is scheduled only once.
		if(!_isAlive || _dyingTimerActive)
			return;
		
		_dyingTimerActive = true;
		
		_tween.timer(3f, 0f).onComplete(()=>{_isAlive = false;});
	}

	public virtual void downSpriteTween()
	{
		// Over the flash time the marker moves toward y -20 while fading to 0. On completion it
		// snaps back to y -40 at full alpha and calls itself again, which gives an endless bounce.
		_tween.tween(_downSprite, _WARNING_FLASH_TIME, new Dictionary<string, float>{{"y", -20f}, {"alpha", 0f}}, true, EASE.EASE_OUT, 0.05f, string.Empty).onComplete(()=>{
			_tween.stop(_downSprite, string.Empty);
			_downSprite.y = -40;
			_downSprite.alpha = 1f;
			downSpriteTween();
		});
	}
}
