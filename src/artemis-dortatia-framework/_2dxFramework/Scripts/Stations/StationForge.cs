/*
 * Forge minigame built on Station. While the player holds the left or right half of the screen,
 * the heat indicator accelerates along a meter, and a target range glides between random points on
 * that meter. Each frame, update() moves the indicator (_doMovement), then the range
 * (_doRangeMovement), then syncs the weapon sprites and fire particles (_doBackgroundAnimations).
 * Time spent with the indicator inside the range builds up _heatProgress and is mirrored to
 * INT_PROGRESS in milliseconds. Once progress reaches INT_PROGRESS_MAX/1000 seconds, the station
 * completes and is graded on the seconds left out of 30.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * Forge Station - keep the heat indicator inside the moving heat range
 */
class StationForge : Station {
  // metrics
  protected const int             _HEAT_Y = 200;
  protected const int             _HEAT_HEATING_RATE = 120;
  protected const int             _HEAT_COOLING_RATE = 250;
  protected const int             _HEAT_COOLING_CAP = 500;
  protected const float           _DRAG = 0.95f;
  
  // elements
  private Element                        _bellowLeft;
  private Element                        _bellowRight;
  protected Element                      _heatMeter;
  protected Element                      _heatRange;
  protected HeatIndicator                _heatIndicator;
  protected Element                      _weaponHot;
  protected Element                      _weaponCool;
  /// <summary>
  /// _particles are the furnace fire systems whose start alpha follows the indicator;
  /// _particlesStoke only play when the right side is pressed.
  /// </summary>
  protected UnityEngine.ParticleSystem[] _particles;
  protected UnityEngine.ParticleSystem[] _particlesStoke;
  /// <summary>
  /// Original start alpha of each _particles entry, by index, so the per-frame fade always scales
  /// from the asset's own alpha rather than compounding.
  /// </summary>
  protected float[]                      _initParticleAlphas;

  /// <summary>
  /// Line the weapon sprites slide along; _doBackgroundAnimations samples it at a t derived from
  /// the indicator position.
  /// </summary>
  protected WMLine                       _weaponTweenLine;

  /// <summary>
  /// Looping torch sound started in enable(); kept so disable() and dispose() can stop it.
  /// </summary>
  protected WMSoundClip                  _torchNoise;

  // metrics
  protected float                       _heatProgress; // time in seconds
  protected float                       _heatVelocity; // Pixels per second
  /// <summary>
  /// Only ever counted down in _doMovement; nothing here sets it above zero.
  /// </summary>
  protected float                       _heatTimer;    // Time until heat cools
  /// <summary>
  /// Seconds the station has been active; it drives both the score and the seconds-remaining value.
  /// </summary>
  protected float                       _totalTime;

  protected float                       _rangeDest;       // X Position of heat range. This is where its currently heading.
  protected float                       _rangeStartPos;   // X Position of range at start of current movement
  protected float                       _rangeStartTime;  // Time of move start
  protected float                       _rangeDuration;   // Total time in seconds over which this movement should occur
  /// <summary>
  /// This is the clock that _rangeStartTime is measured on; enable() resets it to 0.
  /// </summary>
  protected float                       _rangeTimePassed; // time passed since start 

  protected bool                        _leftDown;
  protected bool                        _rightDown;
  /// <summary>
  /// DOWN presses are ignored until an UP has been seen. No method here clears the flag again, so
  /// after the first release it stays true for the object's lifetime.
  /// </summary>
  protected bool                        _firstUp;
  
  /// <summary>
  /// The base constructor has already built _container and the feedback particles, which is why
  /// they can be used and silenced here.
  /// </summary>
  public StationForge(WMTweener  pTween, 
    ElementManager  pElementManager, 
    float           pOffsetX, 
    float           pOffsetY, 
    bool            pTutorialBool) : 
    base(pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool) {
    
    // container
    _bg                      = _container.addElement<Element>(new Element(ASSET.NONE, SPRITE.bg_forge, "Element", _posOffset.x + ConstantsApp.STAGE_CENTER_X, _posOffset.y + ConstantsApp.STAGE_CENTER_Y, 0, 0, 0, 0, ConstantsApp.STAGE_WIDTH / 1024f, 0, 0, 0, "Default", 1));
    _bellowLeft              = _container.addElement<Element>(new Element(ASSET.NONE, SPRITE.forge_button_bellow_left,  "Element", _posOffset.x + 200,                        500, -11, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
    _bellowRight             = _container.addElement<Element>(new Element(ASSET.NONE, SPRITE.forge_button_bellow_right, "Element", _posOffset.x + ConstantsApp.STAGE_WIDTH-200, 500, -11, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
    _heatMeter               = _container.addElement<Element>(new Element(ASSET.NONE, SPRITE.forge_zone_bar,    "Element", _posOffset.x + ConstantsApp.STAGE_CENTER_X - 443, _HEAT_Y, -11, 0, 0, 0, 1, 0, 0, 0, "Midground_8", 1));
    // The range starts at the meter's x plus half its sprite width, and the indicator starts at
    // the range's x.
    _heatRange               = _container.addElement<Element>(new Element(ASSET.NONE, SPRITE.forge_zone_green,  "Element", _heatMeter.pos.x + _heatMeter.spriteWidth/2, _HEAT_Y, -12, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
    _heatIndicator           = _container.addElement<HeatIndicator>(new HeatIndicator(SPRITE.forge_indicator_2, _heatRange.pos.x, 243, -13));
    _heatIndicator.resetBar();
    _heatIndicator.setSortingLayer( "Particles", true );
    _heatRange.setSortingLayer    ( "Particles", true );
    _heatMeter.setSortingLayer    ( "Midground_8", true );
    _bellowLeft.setSortingLayer   ( "Midground_8", true );
    _bellowRight.setSortingLayer  ( "Midground_8", true );

    // Guarded because _tutorial may be null.
    if (_tutorial != null) {
      _tutorial.setSortingLayer   ( "ForeMid_0", true );
    }

    // bg

    _container.addElement<Element>(new Element(ASSET.NONE, SPRITE.forge_bg_furnace_1,                     "Element",  640, 460, -1,   0, 0, 0, 2,  0, 0, 0, "Default", 1));
    _container.addElement<Element>(new Element(ASSET.NONE, SPRITE.forge_bg_weapon_cover_2,                 "Element",  907, 322,                      -5,   0, 0, 0, 2, 0, 0, 0, "Default", 1));

    
    SPRITE weaponSpriteHot = SPRITE.forge_sword_2;
    SPRITE weaponSpriteCool = SPRITE.forge_sword_1;
    // Weapon type 1 selects the axe sprites, 2 the spear, and any other value keeps the sword.
    switch(WMCloud.instance.getInt(CLOUD.INT_CRAFTING_WEAPON_TYPE)){
      case 1:
        weaponSpriteHot = SPRITE.forge_axe_2;
        weaponSpriteCool = SPRITE.forge_axe_1;
        break;
      case 2:
        weaponSpriteHot = SPRITE.forge_spear_2;
        weaponSpriteCool = SPRITE.forge_spear_1;
        break;
      default:
        //stays base sword
        break;
    }

    _weaponHot               = _container.addElement<Element>(new Element(ASSET.NONE, weaponSpriteCool, "Element", 655, 398, -3,  0, 0,   0, 1.5f, 0, 0, 0, "Default", 1));
    _weaponCool              = _container.addElement<Element>(new Element(ASSET.NONE, weaponSpriteHot, "Element", 655, 398, -3,  0, 0,   0, 1.5f, 0, 0, 0, "Default", 1));
    // Collects every ParticleSystem under the instantiated forge asset.
    _particles               = _container.addElement<Element>(new Element(ASSET.Crafting_Forge,        SPRITE.NONE, "Element", 698, 341, -150,  0, 0,   -20, 1,   224,   97, 0, "Default", 1)).root.GetComponentsInChildren<UnityEngine.ParticleSystem>();
    _particlesStoke          = _container.addElement<Element>(new Element(ASSET.Crafting_Forge_stoke,  SPRITE.NONE, "Element", 698, 367, -150,  0, 0,   -20, 1,   224,   97, 0, "Default", 1)).root.GetComponentsInChildren<UnityEngine.ParticleSystem>();
    // Start alphas are recorded before emission is switched off; the fade in
    // _doBackgroundAnimations depends on these values.
    _initParticleAlphas = new float[_particles.Length];
    int i = 0;
    foreach (UnityEngine.ParticleSystem ps in _particles) {
        _initParticleAlphas[i] = ps.startColor.a;
        i++;
        ps.enableEmission = false;
    }
    foreach (UnityEngine.ParticleSystem ps in _feedbackPosOk.particles) {
        ps.enableEmission = false;
    }
    foreach (UnityEngine.ParticleSystem ps in _feedbackPosGood.particles) {
        ps.enableEmission = false;
    }
    foreach (UnityEngine.ParticleSystem ps in _feedbackPosPerfect.particles) {
      ps.enableEmission = false;
    }
    _feedbackNeg.particles[0].enableEmission = false;


    _weaponTweenLine             = new WMLine(569f, 432f, 742f, 365f);

    _heatVelocity               = 0f;
    _heatTimer                  = 0f;
    _heatProgress               = 0f;

    _rangeTimePassed            = 0f;

    _leftDown                   = false;
    _rightDown                  = false;
    _firstUp                    = false;
  }

  public Element bellowLeft {
    get { return _bellowLeft; }
  }

  public Element bellowRight {
    get { return _bellowRight; }
  }

  public bool leftDown {
    get { return _leftDown; }
  }

  public bool rightDown {
    get { return _rightDown; }
  }

  public override void dispose() {
    base.dispose();
    _bellowLeft                   = null;
    _bellowRight                  = null;
    _heatMeter                    = null;
    _heatRange                    = null;
    _heatIndicator                = null;
    _weaponHot                    = null;
    _weaponCool                   = null;
    _particles                    = null;
    _particlesStoke               = null;

    if (_weaponTweenLine != null) {
      _weaponTweenLine.dispose();
      _weaponTweenLine              = null;
    }

    if(_torchNoise != null) {
      _torchNoise.stop();
      _torchNoise = null;
    }
  }

  /// <summary>
  /// The base call sets _isActive and resets the station clock before the forge state is reset.
  /// </summary>
  public override void enable() {
    base.enable();
    if ( ! _isActive) {
      return;
    }
    
    // A maximum of 7000 ms means completion after 7 seconds in range, since update() divides by
    // 1000 with integer division.
    WMCloud.instance.setInt(CLOUD.INT_PROGRESS_MAX, 7000);
    WMCloud.instance.setInt(CLOUD.INT_PROGRESS, 0);
    
    _heatRange.pos.x              = _heatMeter.pos.x + _heatMeter.spriteWidth/2;
    _heatIndicator.pos.x          = _heatMeter.pos.x + _heatMeter.spriteWidth/2;
    _heatIndicator.resetBar();
    // Stops any tween still moving the range, such as the short recentring tween started by
    // disable(), so it cannot fight the per-frame positioning.
    _tween.stop(_heatRange, "def");
    _heatVelocity                 = 0f;
    _totalTime                    = 0f;
    _heatTimer                    = 0f;
    _heatProgress                 = 0f;

    _rangeTimePassed              = 0f;

    foreach (UnityEngine.ParticleSystem ps in _feedbackPosOk.particles) {
      ps.enableEmission = false;
    }
    foreach (UnityEngine.ParticleSystem ps in _feedbackPosGood.particles) {
      ps.enableEmission = false;
    }
    foreach (UnityEngine.ParticleSystem ps in _feedbackPosPerfect.particles) {
      ps.enableEmission = false;
    }
    _feedbackNeg.particles[0].enableEmission = false;

    foreach (UnityEngine.ParticleSystem ps in _particles) {
        ps.enableEmission = true;
    }

    // Each enable() starts a new looping clip and replaces the stored reference.
    _torchNoise = WMCloud.instance.sound.playClip(SOUND.torch_dungeon02, 0.5f, true);

    // Must run after _rangeTimePassed is reset, because the new move's start time is taken from
    // it.
    _toNextDestination();

    _leftDown                     = false;
    _rightDown                    = false;
    _bellowLeft.scale             = 1f;
    _bellowRight.scale            = 1f;
  }

  // Create a new destination for the heat target
  protected void _toNextDestination() {
    // Picks a random target across the meter, clamped so the range stays inside it by half its
    // rendered width. It retries until the target is at least 20% of the meter width away from the
    // current position; the loop only ends once such a point is found.
    _rangeStartPos    = _heatRange.x;
    _rangeStartTime   = _rangeTimePassed;
    float _distance = 0f;
    do {
      _rangeDest     = _heatMeter.x + _heatMeter.spriteWidth * WMCloud.instance.random.getRandomFloat(0, 1);
      if (_rangeDest < _heatMeter.pos.x + _heatRange.renderWidth/2) {
        _rangeDest  = _heatMeter.pos.x + _heatRange.renderWidth/2;
      }
      else if(_rangeDest > _heatMeter.pos.x + _heatMeter.spriteWidth - _heatRange.renderWidth/2) {
        _rangeDest  = _heatMeter.pos.x + _heatMeter.spriteWidth - _heatRange.renderWidth/2;
      }
      _distance = Mathf.Abs(_rangeDest - _heatRange.pos.x);
    } while(_distance / _heatMeter.spriteWidth < 0.2f);
    // The duration scales with the distance fraction and shrinks as difficulty rises. Example:
    // half the meter at difficulty 3 takes 0.5 × (8.5 − 3) = 2.75 s.
    _rangeDuration    = (_distance / _heatMeter.spriteWidth) * (8.5f - WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY)  );  
  }

  public override void disable() {
    base.disable();
    if(_torchNoise != null) {
      // The clip is stopped but kept, so a later enable() replaces it.
      _torchNoise.stop();
    }
    WMCloud.instance.setInt(CLOUD.INT_PROGRESS, 0);
    _heatIndicator.pos.x          = _heatMeter.pos.x + _heatMeter.spriteWidth/2;
    _heatIndicator.resetBar();
    // A 0.001 s tween snaps the range back to the meter centre.
    _tween.tween(_heatRange, 0.001f, new Dictionary<string, float> {{"x", _heatMeter.pos.x + _heatMeter.spriteWidth/2}}, true, EASE.EASE);
    _heatVelocity                 = 0f;
    _heatTimer                    = 0f;
    _heatProgress                 = 0f;

    _leftDown                     = false;
    _rightDown                    = false;

    foreach (UnityEngine.ParticleSystem ps in _feedbackPosOk.particles) {
      ps.enableEmission = false;
    }
    foreach (UnityEngine.ParticleSystem ps in _feedbackPosGood.particles) {
      ps.enableEmission = false;
    }
    foreach (UnityEngine.ParticleSystem ps in _feedbackPosPerfect.particles) {
      ps.enableEmission = false;
    }
    _feedbackNeg.particles[0].enableEmission = false;
  }

  protected override void _createTutorial() {
  }

  // called when we're done with the station
  protected override void _stationComplete() {
    if ( ! _isActive) {
      return;
    }

    // This logged score penalises time spent out of range. Example: 12 s total with 7 s in range
    // gives 100 − 5 × 10 = 50.
    float _score = 100f - (_totalTime - _heatProgress) * 10;

    Debug.Log("Forge score: " + _score);

    this._score = _score;

    // disable particles
    foreach (UnityEngine.ParticleSystem ps in _particles) {
      ps.enableEmission = false;
    }

    _scoreUnitType = SCORE_UNIT_TYPE.SECONDS_REMAINING;
    // Seconds left out of 30, clamped at 0. Example: finishing after 8 s gives 22.
    _scoreUnit = 30 - _totalTime;

    if (_scoreUnit < 0) {
      _scoreUnit = 0;
    }

    // The base call below recomputes the low and medium thresholds from the high one (≈ 7.63 and ≈
    // 15.27). So with high 22.9, 22 seconds remaining grades SILVER and 23 grades GOLD.
    WMCloud.instance.setFloat(CLOUD.FLOAT_LOW_UNIT_REQ, 19f);
    WMCloud.instance.setFloat(CLOUD.FLOAT_MED_UNIT_REQ, 21f);
    WMCloud.instance.setFloat(CLOUD.FLOAT_HIGH_UNIT_REQ, 22.9f);

    // Clears the shared progress value one second after completion.
    _tween.timer(1f, 0).onComplete(delegate() {
        WMCloud.instance.setInt(CLOUD.INT_PROGRESS, 0);
      });

    // Called last; this override never clears _isActive, so the base guard still passes.
    base._stationComplete();
  }

  /**
   * UPDATE
   **/
  public override void update(float dt) {
    base.update(dt);

    // The feedback particles follow the indicator even while inactive, because this runs before
    // the active check.
    _feedbackPosOk.pos.toPoint(_heatIndicator.pos);
    _feedbackPosGood.pos.toPoint(_heatIndicator.pos);
    _feedbackPosPerfect.pos.toPoint(_heatIndicator.pos);
    _feedbackNeg.pos.toPoint(_heatIndicator.pos);

    if ( ! _isActive) {
      return;
    }

    // Order matters: the indicator is judged against the range position from the previous frame,
    // and range movement comes after.
    _doMovement(dt);
    _doRangeMovement(dt);

    _doBackgroundAnimations(dt);

    _totalTime += dt;

    // INT_PROGRESS_MAX/1000 is integer division, so 7000 becomes a 7-second target.
    if (_heatProgress >= WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX)/1000) {
      _stationComplete();
    }
  }

  protected virtual void _doMovement(float dt) {
    // Only ever counted down; nothing here sets it above zero.
    if (_heatTimer > 0) {
      _heatTimer -= dt;
    }

    // Accelerate in direction if pressed
    if (_leftDown) {
      _heatVelocity += 750 * -dt;
    }
    else if (_rightDown) {
      _heatVelocity -= -750 * dt;
    }

    // Keep range in zone
    if(_heatRange.pos.x < _heatMeter.pos.x + _heatRange.renderWidth/2) {
      _heatRange.pos.x  = _heatMeter.pos.x + _heatRange.renderWidth/2;
    }
    else if(_heatRange.pos.x > _heatMeter.pos.x + _heatMeter.spriteWidth - _heatRange.renderWidth/2) {
      _heatRange.pos.x  = _heatMeter.pos.x + _heatMeter.spriteWidth - _heatRange.renderWidth/2;
    }

    // If off the target, make it red instead of green
    if (Mathf.Abs(_heatIndicator.pos.x - _heatRange.pos.x) > _heatRange.spriteWidth * 0.5 * _heatRange.scaleX) {
      _heatRange.setSprite(SPRITE.forge_zone_red, false);

      //allow NEG feedback
      foreach (UnityEngine.ParticleSystem ps in _feedbackPosOk.particles) {
        ps.enableEmission = false;
      }
      foreach (UnityEngine.ParticleSystem ps in _feedbackPosGood.particles) {
        ps.enableEmission = false;
      }
      foreach (UnityEngine.ParticleSystem ps in _feedbackPosPerfect.particles) {
      ps.enableEmission = false;
      }
      _feedbackNeg.particles[0].enableEmission = true;
    } 
    else {
      _heatRange.setSprite(SPRITE.forge_zone_green, false);

      foreach (UnityEngine.ParticleSystem ps in _feedbackPosPerfect.particles) {
        ps.enableEmission = true;
      }
      _feedbackNeg.particles[0].enableEmission = false;

      // Progress only grows while on target; the shared value is stored in milliseconds, rounded.
      _heatProgress += dt;
      WMCloud.instance.setInt(CLOUD.INT_PROGRESS, Mathf.RoundToInt(_heatProgress*1000));
    }

    // Limit to maximum velocity
    if (_heatVelocity < -500) {
      _heatVelocity = -500;
    }
    else if (_heatVelocity > 500) {
      _heatVelocity = 500;
    }

    // Move
    _heatIndicator.pos.x      += _heatVelocity * dt;

    // Stop at zones edges
    if (_heatIndicator.pos.x < _heatMeter.pos.x) {
      _heatIndicator.pos.x = _heatMeter.pos.x;
      if (_heatVelocity < 0) {
        _heatVelocity     = 0;
      }
    }
    else if (_heatIndicator.pos.x > _heatMeter.pos.x + _heatMeter.spriteWidth) {
        _heatIndicator.pos.x = _heatMeter.pos.x + _heatMeter.spriteWidth;
        if (_heatVelocity > 0) {
        _heatVelocity     = 0;
      }
    }
  }

  /// <summary>
  /// Moves the range with cosine easing from its start to its destination, then picks a new
  /// destination.
  /// </summary>
  protected virtual void _doRangeMovement(float dt) {
    _rangeTimePassed += dt;

    // interpolation = (1 − cos(π·s/d)) / 2, where s is the time into the move and d is
    // _rangeDuration. It is 0 at the start, 0.5 halfway and 1 at the end, so motion eases in and
    // out.
    float interpolation = -0.5f * (Mathf.Cos(3.1415925f * (_rangeTimePassed - _rangeStartTime) / _rangeDuration) - 1f);
    _heatRange.pos.x = _rangeStartPos * (1 - interpolation) + _rangeDest * (interpolation);

    // Once the move time has passed, a new move begins from the range's current position.
    if ( _rangeTimePassed > _rangeDuration + _rangeStartTime) {
      _toNextDestination();
    }
  }

  protected void _doBackgroundAnimations(float dt) {
    float _matStart = _heatMeter.x - _heatMeter.renderWidth/2;
    // Maps the indicator to t = (indicator − (meter.x − renderWidth/2)) / renderWidth − 0.5.
    // Example: an indicator at meter.x gives 0, and one at meter.x + renderWidth/2 gives 0.5.
    float _weaponTween = ((_heatIndicator.pos.x - _matStart)/(_heatMeter.renderWidth)) - 1/2f;

    _weaponCool.pos.toPoint(_weaponTweenLine.getPointAtT(_weaponTween));
    _weaponCool.pos.z = -3;
    _weaponHot.pos.toPoint(_weaponTweenLine.getPointAtT(_weaponTween));
    _weaponHot.pos.z = -4;
    // The hot weapon's alpha uses t before the 0.2 floor below, so only the fire particles are
    // kept from fading below 20%.
    _weaponHot.alpha = _weaponTween;

    if(_weaponTween < 0.2f) {
      _weaponTween = 0.2f;
    }

    int i = 0;
    foreach (UnityEngine.ParticleSystem ps in _particles) {
        // Each system's alpha becomes its original alpha times t, so the fire brightens as the
        // indicator moves right.
        ps.startColor = new UnityEngine.Color(ps.startColor.r, ps.startColor.g, ps.startColor.b, _initParticleAlphas[i] * _weaponTween);
        i++;
    }
  }

  /**
   * EVENT LISTENERS
   **/
  protected override void _addEventListeners() {
    base._addEventListeners();
  }

  protected override void _removeEventListeners() {
    base._removeEventListeners();
  }

  /**
   * INPUT
   **/
  public override void onInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
    base.onInput(pInput, pPhase, pPointer);
    if ( ! _isActive) {
      return;
    }
    processInput(pInput, pPhase, pPointer);
  }

  /// <summary>
  /// Only mouse input is handled. The viewport point is shifted by the stage centre so it can be
  /// compared with STAGE_CENTER_X; a press exactly on the centre selects neither side.
  /// </summary>
  protected void processInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
    
    switch (pInput) {
      case INPUT_TYPE.MOUSE:
        WMPoint pt = pPointer.viewportAtZ(0f);
        pt.x += ConstantsApp.STAGE_CENTER_X;
        pt.y += ConstantsApp.STAGE_CENTER_Y;
        switch (pPhase) {
          case INPUT_PHASE.DOWN:
            if (_firstUp) {
              if ( pt.x < ConstantsApp.STAGE_CENTER_X) {   //Left panel
                //  Left Bellows
                _leftDown = true;
                _bellowLeft.scale = 0.85f;
                // The last argument varies between 0.8 and 1.2, because Random.value lies in [0,
                // 1].
                WMCloud.instance.sound.playClip(SOUND.breath_in_sfx, 0.4f, true, false, false, 0.8f + 0.4f*UnityEngine.Random.value);
              }

              if ( pt.x > ConstantsApp.STAGE_CENTER_X) {   //right Panel
                //right bellows
                _rightDown = true;
                foreach (UnityEngine.ParticleSystem ps in _particlesStoke) {
                  ps.Play();
                }
                _bellowRight.scale = 0.85f;
                WMCloud.instance.sound.playClip(SOUND.breath_blow_sfx, 0.4f, true, false, false, 0.8f + 0.4f*UnityEngine.Random.value);
              }
            }
            break;
          // Any release clears both sides, which also unlocks input for later presses.
          case INPUT_PHASE.UP:
            _leftDown = false;
            _rightDown = false;
            _firstUp = true;
            _bellowLeft.scale = 1f;
            _bellowRight.scale = 1f;
            break;
        }
        break;
    }
  }

}
