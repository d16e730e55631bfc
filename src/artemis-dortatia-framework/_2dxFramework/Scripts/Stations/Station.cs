/*
 * Abstract base for a timed crafting station. The constructor builds a container element and four
 * feedback particle elements, switches their emission off and subscribes to TIME_UP. enable()
 * zeroes the shared station clock and sets _isActive; while active, update() adds each frame's dt
 * to that clock. Completion can come from the TIME_UP event, from timeUp() or from a subclass.
 * _stationComplete then grades _scoreUnit against thresholds in the cloud store, writes the weapon
 * quality and dispatches STATION_COMPLETE. GetXpReward later turns that quality into XP.
 */
using UnityEngine;

/**
 * Parent Station - Responsible for common Station values / functionality
 */
public abstract class Station {
	protected WMTweener                  _tween;
	protected ElementManager             _elementManager;
	protected bool                       _isActive;
	protected Vector3                    _posOffset;
	protected Element                    _bg;
	protected TextLocalized              _helper;
  protected ChainsPanel                _tutorial;
	/// <summary>
	/// _scoreUnit, not _score, is what gets graded and sent with STATION_COMPLETE; _scoreUnitType
	/// travels with it so listeners know how to read the number.
	/// </summary>
	protected float                      _score; // final score
	protected float                      _scoreUnit;
	protected SCORE_UNIT_TYPE            _scoreUnitType;
	protected Element                    _container;

  // feedback particles
  protected ParticleElement _feedbackPosOk;
  protected ParticleElement _feedbackPosGood;
  protected ParticleElement _feedbackPosPerfect;
  protected ParticleElement _feedbackNeg;

  protected abstract void _createTutorial();

  public Station(
                 WMTweener pTween, 
                 ElementManager pElementManager, 
                 float pOffsetX, 
                 float pOffsetY, 
                 bool pTutorialBool, 
                 bool pExplodeParticles = false) {

		_tween                   = pTween;
		_elementManager          = pElementManager;
    // The container is created before the particles because they are added as its children, so
    // Show and Hide toggle them along with everything else a subclass puts in it.
    _container               = _elementManager.addElement<Element>(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0f, 0f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f));
		_isActive                = false;
		_posOffset               = new Vector3(pOffsetX, pOffsetY);

    // Create particles
    if (pExplodeParticles) {
      _feedbackPosOk = _container.addElement<ParticleElement>(new ParticleElement(ASSET.crafting_particles_pos_2_fine, 
        SPRITE.NONE, string.Empty, -10000, 398, -3, 0, 0, 180, 1.5f, 0, 0, 0, "Particles", 1f));
      _feedbackPosGood = _container.addElement<ParticleElement>(new ParticleElement(ASSET.crafting_particles_pos_2_good, 
        SPRITE.NONE, string.Empty, -10000, 398, -3, 0, 0, 180, 1.5f, 0, 0, 0, "Particles", 1f));
      _feedbackPosPerfect = _container.addElement<ParticleElement>(new ParticleElement(ASSET.crafting_particles_pos_2_perfect, 
        SPRITE.NONE, string.Empty, -10000, 398, -3, 0, 0, 180, 1.5f, 0, 0, 0, "Particles", 1f));
      _feedbackNeg = _container.addElement<ParticleElement>(new ParticleElement(ASSET.crafting_particles_neg_2, 
        SPRITE.NONE, string.Empty, -10000, 398, -3, 0, 0, 180, 1.5f, 0, 0, 0, "Particles", 1f));
    } else {
      _feedbackPosOk = _container.addElement<ParticleElement>(new ParticleElement(ASSET.crafting_particles_pos_1_fine, 
        SPRITE.NONE, string.Empty, -10000, 398, -3, 0, 0, 180, 1.5f, 0, 0, 0, "Particles", 1f));
      _feedbackPosGood = _container.addElement<ParticleElement>(new ParticleElement(ASSET.crafting_particles_pos_1_good, 
        SPRITE.NONE, string.Empty, -10000, 398, -3, 0, 0, 180, 1.5f, 0, 0, 0, "Particles", 1f));
      _feedbackPosPerfect = _container.addElement<ParticleElement>(new ParticleElement(ASSET.crafting_particles_pos_1_perfect, 
        SPRITE.NONE, string.Empty, -10000, 398, -3, 0, 0, 180, 1.5f, 0, 0, 0, "Particles", 1f));
      _feedbackNeg = _container.addElement<ParticleElement>(new ParticleElement(ASSET.crafting_particles_neg_1, 
        SPRITE.NONE, string.Empty, -10000, 398, -3, 0, 0, 180, 1.5f, 0, 0, 0, "Particles", 1f));
    }

    // Only the first particle system of each element is silenced, which assumes every feedback
    // asset has at least one. Feedback stays off until a subclass turns it on.
    _feedbackPosOk.particles[0].enableEmission = false;
    _feedbackPosGood.particles[0].enableEmission = false;
    _feedbackPosPerfect.particles[0].enableEmission = false;
    _feedbackNeg.particles[0].enableEmission = false;

    // The TIME_UP subscription made here is only removed by dispose(), so each constructed station
    // should be disposed.
    _addEventListeners();
	}

	/// <summary>
	/// Only the listener is removed and these references cleared; _container and the feedback
	/// particles are left as they are.
	/// </summary>
	public virtual void dispose() {
		_removeEventListeners();
		_tween                   = null;
		_elementManager          = null;
		_bg                      = null;
		_helper                  = null;
    _tutorial                = null;
	}

	public Vector3 posOffset {
		get { return _posOffset; }
	}

	/// <summary>
	/// Time is counted only while active, and enable() resets the counter to 0, so
	/// FLOAT_STATION_TIME holds the seconds since the current activation.
	/// </summary>
	public virtual void update(float dt) {
    if (!_isActive) {
      return;
    }

    WMCloud.instance.modifyFloat(CLOUD.FLOAT_STATION_TIME, dt);
	}

	protected virtual void _addEventListeners() {
    WMCloud.instance.dispatcher.addEventListener(EVENT.TIME_UP, _onTimeUp);
	}

	protected virtual void _removeEventListeners() {
    WMCloud.instance.dispatcher.removeEventListener(EVENT.TIME_UP, _onTimeUp);
	}

	protected virtual void _onTimeUp(WMEvent pEvent) {
		_stationComplete();
	}

	/// <summary>
	/// Overrides call this first and rely on _isActive being true afterwards.
	/// </summary>
	public virtual void enable() {
		Debug.Log("enable station called");
    WMCloud.instance.setFloat(CLOUD.FLOAT_STATION_TIME, 0f);
		Debug.Log("setting station active");
		_isActive = true;
    _feedbackPosOk.particles[0].enableEmission = false;
    _feedbackPosGood.particles[0].enableEmission = false;
    _feedbackPosPerfect.particles[0].enableEmission = false;
    _feedbackNeg.particles[0].enableEmission = false;
	}

	/// <summary>
	/// Besides deactivating and silencing feedback, this hides the container, so a disabled station
	/// is invisible until Show() is called.
	/// </summary>
	public virtual void disable() {
		_isActive = false;
    _feedbackPosOk.particles[0].enableEmission = false;
    _feedbackPosGood.particles[0].enableEmission = false;
    _feedbackPosPerfect.particles[0].enableEmission = false;
    _feedbackNeg.particles[0].enableEmission = false;
    Hide();
	}

	// called when we're done with the station
	protected virtual void _stationComplete() {
		// This guard makes completion run once per activation, even if TIME_UP, timeUp() and a
		// subclass all trigger it.
		if ( ! _isActive) {
			return;
		}
    _isActive = false;
    
    if (_scoreUnit < 0) {
      _scoreUnit = 0;
    }

    // The low and medium thresholds are always recomputed here as one third and two thirds of the
    // high one, replacing any values stored before this call. For example, high 22.9 gives low ≈
    // 7.63 and medium ≈ 15.27.
    WMCloud.instance.setFloat(CLOUD.FLOAT_LOW_UNIT_REQ, WMCloud.instance.getFloat(CLOUD.FLOAT_HIGH_UNIT_REQ) /3 );
    WMCloud.instance.setFloat(CLOUD.FLOAT_MED_UNIT_REQ, (WMCloud.instance.getFloat(CLOUD.FLOAT_HIGH_UNIT_REQ) /3)*2 );
	  // Each comparison uses >=, so a score exactly on a threshold gets the higher grade. With
	  // high 22.9, a _scoreUnit of 20 fails GOLD but passes 15.27 and yields SILVER; below the low
	  // threshold it is NEGATIVE.
	  if (_scoreUnit >= WMCloud.instance.getFloat(CLOUD.FLOAT_HIGH_UNIT_REQ)) {
      WMCloud.instance.setInt(CLOUD.INT_WEAPON_QUALITY, (int)SCORE.GOLD);
    } else if (_scoreUnit >= WMCloud.instance.getFloat(CLOUD.FLOAT_MED_UNIT_REQ)) {
      WMCloud.instance.setInt(CLOUD.INT_WEAPON_QUALITY, (int)SCORE.SILVER);
    } else if (_scoreUnit >= WMCloud.instance.getFloat(CLOUD.FLOAT_LOW_UNIT_REQ)) {
      WMCloud.instance.setInt(CLOUD.INT_WEAPON_QUALITY, (int)SCORE.BRONZE);
    } else {
      WMCloud.instance.setInt(CLOUD.INT_WEAPON_QUALITY, (int)SCORE.NEGATIVE);
    }

    WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.STATION_COMPLETE,  new WMDictionary<string, object>().Add("unitScore", _scoreUnit).Add("scoreUnitType", _scoreUnitType)));
	}

	/**
   * INPUT
   **/
	public virtual void onInput(INPUT_TYPE input, INPUT_PHASE phase, WMPointer pointer) {
		// The base input handler does nothing beyond this guard; overrides call it and then repeat
		// the check themselves.
		if ( ! _isActive) {
			return;
		}
	}

	/**
   * HELPERS
   **/
	public bool isActive() {
		return _isActive;
	}

	public void Show() {
		_container.visible = true;
	}

	public void Hide() {
		_container.visible = false;
	}

  /// <summary>
  /// Public route to the same completion that the TIME_UP event triggers.
  /// </summary>
  public virtual void timeUp() {
    _stationComplete();
  }

	/// <summary>
	/// Either default is resolved before lookup. Performance -1 reads the stored
	/// INT_WEAPON_QUALITY, and class NONE uses the class of the saved current weapon. COMMON and
	/// UNCOMMON pay 90/72/58 for GOLD/SILVER/BRONZE; every other class pays 120/84/58. Any other
	/// performance value, such as NEGATIVE, returns 0. Example: SILVER with COMMON gives 72.
	/// </summary>
	public static int GetXpReward(int pPerformance = -1, WEAPON_CLASS pClass = WEAPON_CLASS.NONE) {
    int l_xpReward = 0;
    // Give performance-based xp reward
    // if class was not specified, it means we have to compare to current class; otherwise it's a story weapon and we use com/uncom curve
    if (pClass == WEAPON_CLASS.NONE) {
      pClass = SaveData.savedGame.currWeapon.weaponClass;
    }
    if (pPerformance == -1) {
      pPerformance = WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY);
    }
    
    // check if sidequest weapon
    if (pClass == WEAPON_CLASS.UNCOMMON || pClass == WEAPON_CLASS.COMMON) {
      if (pPerformance == (int)SCORE.GOLD) {
        l_xpReward = 90;
      } else if (pPerformance == (int)SCORE.SILVER) {
        l_xpReward = 72;
      } else if (pPerformance == (int)SCORE.BRONZE) {
        l_xpReward = 58;
      }
    } else {
      if (pPerformance == (int)SCORE.GOLD) {
        l_xpReward = 120;
      } else if (pPerformance == (int)SCORE.SILVER) {
        l_xpReward = 84;
      } else if (pPerformance == (int)SCORE.BRONZE) {
        l_xpReward = 58;
      }
    }
    Debug.Log("XP Reward: " + l_xpReward + " perf: " + pPerformance + " class: " + pClass);
    return l_xpReward;
  }
}
