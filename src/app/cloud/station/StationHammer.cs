/*
 * Runs the hammering station: on enable it scatters tap circles over the weapon's colliders, with
 * count and size set by the crafting difficulty, and activates them one at a time. A mouse press
 * inside the active circle's hitbox, rate-limited by a short timer, calls the circle's tapped.
 * HAMMER_TAP events, handled while listeners are registered, advance rings or circles, award hit
 * units by ring scale and trigger feedback particles and a piece explosion. The explosion starts a
 * shake timer that update uses to jitter the weapon vertically. When no circles remain or progress
 * reaches its maximum, _stationComplete turns the hit units into the score and sets unit
 * thresholds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class StationHammer : Station {
	/// <summary>
	/// Minimum seconds between accepted presses: onInput sets _tapTimer to this and update counts
	/// it down, so a press is accepted only once the timer is below zero.
	/// </summary>
	protected const float _TAP_TIMER = 0.15f;

	protected List<TapCircle> _tapCircles;
	protected TapCircle _currCircle;
	protected List<Element> _explosionPieces;
	protected ParticleElement _explosionParticles;
	protected Element _weapon;
	protected BoxCollider[] _weaponCols;
	protected float _timerShake;
	/// <summary>
	/// Weapon's resting position: update refreshes it while no shake runs and snaps the weapon back
	/// to it when a shake ends.
	/// </summary>
	protected WMPoint _stableWeaponPos;
	/// <summary>
	/// Number of circles actually placed, which can be fewer than _NUM_CIRCLES if placement gives
	/// up; it is published as the progress maximum and drives the score thresholds.
	/// </summary>
	protected int _maxProgress;

	protected int _NUM_CIRCLES;
	protected float _circleTime;
	protected float _tapTimer;

	protected bool _adv;

	public StationHammer(WMTweener pTween, ElementManager pElementManager, float pOffsetX, float pOffsetY, bool pTutorialBool) : base(pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool, true) {
		ASSET weaponAsset = ASSET.hammer_sword_cols;
		// Sword and any unlisted type keep the sword asset.
		switch (SaveData.savedGame.currWeapon.type) {
			case TYPE_WEAPON.SWORD: break;
			case TYPE_WEAPON.AXE: { weaponAsset = ASSET.hammer_axe_cols; } break;
			case TYPE_WEAPON.SPEAR: { weaponAsset = ASSET.hammer_spear_cols; } break;
		}

		_bg = _container.addElement(new Element(ASSET.NONE, SPRITE.bg_hammer, "Element", _posOffset.x + ConstantsApp.STAGE_CENTER_X, _posOffset.y + ConstantsApp.STAGE_CENTER_Y, 0, 0, 0, 0, (ConstantsApp.STAGE_WIDTH / 1024f * 1.05f), 0, 0, 0, "Default", 1));

		_weapon = _container.addElement(new Element(weaponAsset, SPRITE.NONE, "Element", _posOffset.x + ConstantsApp.STAGE_CENTER_X, 348, -0.2f, 0, 0, 0, ConstantsApp.STAGE_WIDTH / 1024f, 0, 0, 0, "Default", 1));
		// _initRings raycasts against these colliders so circles land on the weapon.
		_weaponCols = _weapon.root.GetComponentsInChildren<BoxCollider>();
		_stableWeaponPos = _weapon.pos.copy();

		_explosionParticles = _container.addElement(new ParticleElement(ASSET.Crafting_Hammer, SPRITE.NONE, string.Empty, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
		_explosionPieces = new List<Element>();
		// The pieces rest at these offsets around the origin; _explodePiece resets them to the
		// same values before each burst, so their directions from the origin set where they fly.
		_explosionPieces.Add(_container.addElement(new Element(ASSET.NONE, SPRITE.hammer_hit_piece_1, "Element", 27.79521f, 16.09788f, 0, 0, 0, 20, 1, 0, 0, 0, "Default", 0)));
		_explosionPieces.Add(_container.addElement(new Element(ASSET.NONE, SPRITE.hammer_hit_piece_2, "Element", 2.995213f, 29.29788f, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 0)));
		_explosionPieces.Add(_container.addElement(new Element(ASSET.NONE, SPRITE.hammer_hit_piece_3, "Element", 0.995212f, 2.097876f, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 0)));
		_explosionPieces.Add(_container.addElement(new Element(ASSET.NONE, SPRITE.hammer_hit_piece_4, "Element", -27.2047f, -4.802124f, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 0)));
		_explosionPieces.Add(_container.addElement(new Element(ASSET.NONE, SPRITE.hammer_hit_piece_5, "Element", -8.904789f, -30.40212f, 0, 0, 0, -38.67755f, 1, 0, 0, 0, "Default", 0)));
		_explosionPieces.Add(_container.addElement(new Element(ASSET.NONE, SPRITE.hammer_hit_piece_6, "Element", 20.39521f, -16.00212f, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 0)));

		// esconder todas as partículas
		foreach(ParticleSystem particle in _feedbackPosOk.particles) {
			particle.emissionRate = 0;
		}
		foreach(ParticleSystem particle in _feedbackPosGood.particles) {
			particle.emissionRate = 0;
		}
		foreach(ParticleSystem particle in _feedbackPosPerfect.particles) {
			particle.emissionRate = 0;
		}
		// Only the first negative system is silenced, matching the single system _onHammerTap
		// emits from.
		_feedbackNeg.particles[0].emissionRate = 0;

		_adv = false;
	}

	public override void dispose() {
		base.dispose();
		_tapCircles = null;
		_currCircle = null;
		_explosionPieces = null;
		_explosionParticles = null;
		_weapon = null;
		_weaponCols = null;
		_stableWeaponPos = null;
	}

	public override void enable() {
		base.enable();

		if (!_isActive) { return; }

		// Difficulty 2, for example, gives 8 + 6 = 14 circles.
		_NUM_CIRCLES = 8 + ( 3 * WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY));

		UnityEngine.Debug.Log("Initializing hammer station with "+_NUM_CIRCLES+" rings.");
		_initRings();

		_scoreUnit = 0;
		WMCloud.instance.setInt(CLOUD.INT_PROGRESS, 0);
		WMCloud.instance.setInt(CLOUD.INT_PROGRESS_MAX, _maxProgress);

		foreach(ParticleSystem already in _explosionParticles.particles) {
			already.Stop();
		}

		// The first circle is active and the second is dimmed to 0.4 alpha as a preview, which
		// needs at least two placed circles.
		_currCircle = _tapCircles[0];
		_tapCircles[1].alpha = .4f;

		_circleTime = 0;
		_tapTimer = 0;

		_currCircle.enable();
	}

	public override void disable() {
		base.disable();

		foreach(ParticleSystem already in _explosionParticles.particles) {
			already.Stop();
		}
	}

	protected virtual void _initRings() {
		int ringsAmount = _NUM_CIRCLES;
		int tries = 0;
		_tapCircles = new List<TapCircle>();
		WMRect r = new WMRect(0, 0, 0, 0);
		TapCircle tempCircle;
		float xx, yy;
		bool clear;
		RaycastHit rh = new RaycastHit();
		// Circle scale shrinks with difficulty as 1 - d/8: difficulty 2 gives 0.75.
		float minScale = 1 - WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY) / 8f;
		// Each pass places one circle; tries restarts per circle, and 5000 failed samples for one
		// circle stops placement with fewer circles.
		while(--ringsAmount >= 0 && tries < 5000) {
			tries = 0;
			do {
				tries++;
				xx = WMCloud.instance.random.getRandomFloat(_posOffset.x + 80, _posOffset.x + ConstantsApp.STAGE_WIDTH - 130);
				yy = WMCloud.instance.random.getRandomFloat(_posOffset.y + 200, _posOffset.y + ConstantsApp.STAGE_HEIGHT - 80);

				r.x = xx - 60*minScale;
				r.y = yy - 60*minScale;
				r.width = 120f*minScale;
				r.height = 120f*minScale;

				clear = true;
				// The ray runs along +z from z = -100 with y negated; a hit on any collider ends
				// sampling, so the loop repeats until the point lies over the weapon.
				foreach(BoxCollider col in _weaponCols) {
					col.Raycast(new Ray(new Vector3(xx, -yy, -100), new Vector3(0, 0, 200)), out rh, 200);
					if (rh.collider != null) {
						clear = false;
						break;
					}
				}
			} while(clear && tries < 5000);
			if (tries >= 5000) {
				break;
			}

			tempCircle = new TapCircle(1, _tween, SPRITE.button_round_small_hit, xx, yy, -1, _adv, false);
			tempCircle.scale = minScale;
			_tapCircles.Add(tempCircle);
			_container.addElement(tempCircle);
		}
		_maxProgress = _tapCircles.Count;
		tempCircle = null;
		r = null;
	}

	protected override void _stationComplete() {
		if (!_isActive) { return; }

		foreach(TapCircle circle in _tapCircles) {
			circle.doDelete = true;
		}

		_score = _scoreUnit;
		_scoreUnitType = SCORE_UNIT_TYPE.HITS;

		// Thresholds are in hit units: with 10 circles they are 10, 13 and 17.
		WMCloud.instance.setFloat(CLOUD.FLOAT_LOW_UNIT_REQ, Mathf.Floor(_maxProgress * 1f));
		WMCloud.instance.setFloat(CLOUD.FLOAT_MED_UNIT_REQ, Mathf.Floor(_maxProgress * 1.3f));
		WMCloud.instance.setFloat(CLOUD.FLOAT_HIGH_UNIT_REQ, Mathf.Floor(_maxProgress * 1.7f));

		UnityEngine.Debug.Log("Hammer score: "+_score);

		base._stationComplete();
	}

	protected override void _createTutorial() {
	}

	public override void update(float dt) {
		base.update(dt);
		if (!_isActive) { return; }

		_circleTime += dt;

		// While shaking, weapon y is offset by a random -25 to 25 from the stable position each
		// frame and x stays put; when the timer runs out the weapon snaps back.
		if (_timerShake > 0) {
			_timerShake -= dt;
			int xAdd = 0;
			float yAdd = -25 + (WMCloud.instance.random.getRandomFloat(0f, 1f) * 50);
			_weapon.pos.x = _stableWeaponPos.x + xAdd;
			_weapon.pos.y = _stableWeaponPos.y + yAdd;
			if (_timerShake <= 0) {
				_timerShake = 0;
				_weapon.pos.x = _stableWeaponPos.x;
				_weapon.pos.y = _stableWeaponPos.y;
			}
		} else {
			// While idle the stable position follows the weapon, so any outside move becomes the
			// new rest point.
			_stableWeaponPos.x = _weapon.pos.x;
			_stableWeaponPos.y = _weapon.pos.y;
		}

		_tapTimer -= dt;
	}

	protected override void _addEventListeners() {
		base._addEventListeners();
		WMCloud.instance.dispatcher.addEventListener(EVENT.HAMMER_TAP, _onHammerTap);
	}

	protected override void _removeEventListeners() {
		base._removeEventListeners();
		WMCloud.instance.dispatcher.removeEventListener(EVENT.HAMMER_TAP, _onHammerTap);
	}

	protected virtual void _onHammerTap(WMEvent pEvent) {
		_tapCircles.Remove(_currCircle);
		// A circle with rings left only moves to its next ring; otherwise the next circle is
		// activated while circles remain and progress is below its maximum, else the station
		// completes.
		if (_currCircle.ringCount > 0 || (_tapCircles.Count > 0 && WMCloud.instance.getInt(CLOUD.INT_PROGRESS) < WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX))) {
			if (_currCircle.ringCount > 0) {
				_currCircle.nextRing();
			} else {
				if ((bool)pEvent.data["hit"]) { _explodePiece(_currCircle.pos); }
				_tapCircles.Remove(_currCircle);

				// With the current circle removed, index 0 is the next circle and index 1 becomes
				// the dimmed preview.
				_currCircle = _tapCircles[0];
				if (_tapCircles.Count > 1) {
					_tapCircles[1].alpha = .4f;
				}
				_currCircle.enable();
			}
		} else {
			if ((bool)pEvent.data["hit"]) { _explodePiece(_currCircle.pos); }
			_tapCircles.Remove(_currCircle);
			_stationComplete();
		}

		// A hit on a dontTap circle gives negative feedback; other hits give 2 units at ring scale
		// 0.65 or less, 1 unit up to 0.9, nothing above. A miss on a dontTap circle earns 2 units;
		// any other miss gives negative feedback.
		if ((bool)pEvent.data["hit"]) {
			if ((bool)pEvent.data["dontTap"]) {
				_feedbackNeg.particles[0].Emit(10);
			} else if ((float)pEvent.data["ringScale"] <= 0.65f) {
				_scoreUnit += 2;
				foreach(ParticleSystem particle in _feedbackPosPerfect.particles) {
					particle.Emit(10);
				}
				UnityEngine.Debug.Log("PERFECT");
			} else if ((float)pEvent.data["ringScale"] <= 0.9f) {
				_scoreUnit += 1;
				foreach(ParticleSystem particle in _feedbackPosOk.particles) {
					particle.Emit(10);
				}
				UnityEngine.Debug.Log("OK");
			}
		} else if ((bool)pEvent.data["dontTap"]) {
			foreach(ParticleSystem particle in _feedbackPosPerfect.particles) {
				particle.Emit(10);
			}
			_scoreUnit += 2;
		} else {
			_feedbackNeg.particles[0].Emit(10);
		}
		
		// Reset after _explodePiece has read it, so the next shake measures time since this tap.
		_circleTime = 0;
	}

	public override void onInput (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		base.onInput(pInput, pPhase, pPointer);
		if (!_isActive) { return; }

		// The pointer is converted to stage coordinates at z 0 so it can be tested against the
		// circle hitbox.
		WMPoint p = pPointer.viewportAtZ(0);
		p.x += ConstantsApp.STAGE_CENTER_X + _posOffset.x;
		p.y += ConstantsApp.STAGE_CENTER_Y + _posOffset.y;

		// Feedback emitters follow the current circle so any emission from this input appears
		// there.
		_feedbackPosOk.pos.toPoint(_currCircle.pos);
		_feedbackPosGood.pos.toPoint(_currCircle.pos);
		_feedbackPosPerfect.pos.toPoint(_currCircle.pos);
		_feedbackNeg.pos.toPoint(_currCircle.pos);

		switch(pPhase) {
			case INPUT_PHASE.DOWN: {
				switch(pInput) {
					case INPUT_TYPE.MOUSE: {
						if (_currCircle != null && _currCircle.isActive && _tapTimer < 0 && _currCircle.hitbox.contains(p.x, p.y)) {
							_tapTimer = _TAP_TIMER;
							// Whatever tapped returns is added to _score, which _stationComplete
							// later replaces with _scoreUnit.
							_score += _currCircle.tapped();
						}
					} break;
				}
			} break;
		}
	}

	protected void _explodePiece(WMPoint pPoint) {
		_explosionParticles.pos.toPoint(pPoint);
		foreach(ParticleSystem particle in _explosionParticles.particles) {
			particle.Play();
		}

		_explosionPieces[0].pos.to(27.79521f, 16.09788f, 0);
		_explosionPieces[1].pos.to(2.995213f, 29.29788f, 0);
		_explosionPieces[2].pos.to(0.995212f, 2.097876f, 0);
		_explosionPieces[3].pos.to(-27.2047f, -4.802124f, 0);
		_explosionPieces[4].pos.to(-8.904789f, -30.40212f, 0);
		_explosionPieces[5].pos.to(20.39521f, -16.00212f, 0);

		WMPoint n;
		foreach(Element pp in _explosionPieces) {
			pp.alpha = 1;
			// Each piece flies from the hit point about 500 units along its direction plus a
			// random 0 to 100, over 0.2 to 0.4 s, and fades out during 0.2 s after a 0.2 s delay.
			n = pp.pos.normalizeCopy();
			pp.pos.addPoint(pPoint);
			_tween.tween(pp, .2f + UnityEngine.Random.Range(0, 0.2f), new Dictionary<string, float>() { {"x", n.x * 500f + UnityEngine.Random.Range(0, 100f) + pPoint.x}, {"y", n.y * 500f + UnityEngine.Random.Range(0, 100f) + pPoint.y} }, true, EASE.EASE_OUT);
			_tween.tween(pp, .2f, new Dictionary<string, float>() { {"alpha", 0}}, true, EASE.LINEAR, .2f, "expAlpha");
		}

		// Shake length grows with time spent on the circle: 2.4 s gives 0.3333 × 2.4 / 1.2 ≈ 0.67
		// s.
		_timerShake = (0.3333f * _circleTime) / 1.2f;
	}
}
