/*
 * Runs a scripted practice round of the advanced quench station before the real one. When enabled
 * with the tutorial flag, it lays out four moves, freezes them as each one reaches the target, and
 * plays a hand animation showing the expected gesture. update watches for moves that have passed
 * and for completion, onInput turns mouse and swipe input into _doMove calls, and _doMove grades
 * hits and advances the shared _targetIndex. Once every move has been graded, update dispatches
 * CRAFTING_END_TUTORIAL, and endTutorial fades the overlay, calls base.enable to start the real
 * station and clears the saved tutorial flag. With the flag off, each override passes straight to
 * the base station.
 */
using System.Collections.Generic;
using UnityEngine;

class TutorialQuenchAdv : StationQuenchAdv {

	/// <summary>
	/// Horizontal gap between consecutive tutorial moves; four moves span 4 × 1200 = 4800, the same
	/// distance update pushes a passed move back by.
	/// </summary>
	private const float _SPACING = 1200f;
	/// <summary>
	/// Duration of the press and fade steps of the hand animations.
	/// </summary>
	private const float _FAST_HAND_ANIM_TIME = 0.2f;
	/// <summary>
	/// Duration of the hand's sliding step; the tap hints also pass it as the extra tween argument
	/// their fades use.
	/// </summary>
	private const float _SLOW_HAND_ANIM_TIME = 0.6f;

	/// <summary>
	/// Tutorial moves in play order, indexed by _targetIndex; null until enable runs with the
	/// tutorial on.
	/// </summary>
	private List<Move> _tutList;
	/// <summary>
	/// Number of moves graded PERFECT or GOOD; update ends the tutorial once this equals the move
	/// count.
	/// </summary>
	private int _completed;
	private bool _tutActive;
	/// <summary>
	/// Counts down between hand animations so a paused move repeats its hint every 1.5 seconds
	/// instead of every frame; starting at 0 shows the first hint at once.
	/// </summary>
	private float _animTimer;
	/// <summary>
	/// Set when a hold on a TAP_UP move is released too far from the target; moves then stay paused
	/// until the next press, which only resumes them.
	/// </summary>
	private bool _unpuaseOnTap;
	private Element _blackBG;
	private Element _tutHand;

	/// <summary>
	/// Constructor flag that enable copies into _tutActive, so each enable decides again whether
	/// the tutorial runs.
	/// </summary>
	private bool _tutBool;

	public TutorialQuenchAdv(WMTweener pTween, ElementManager pElementManager, float pOffsetX, float pOffsetY, bool pTutorialBool)
		: base(pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool) {
		_tutBool = pTutorialBool;
		_animTimer = 0;
		_unpuaseOnTap = false;
	}

	public override void dispose() {
		base.dispose();
		_tutList = null;
		_blackBG = null;
		_tutHand = null;
	}

	protected override void _addEventListeners() {
		WMCloud.instance.dispatcher.addEventListener(EVENT.CRAFTING_END_TUTORIAL, endTutorial);
		base._addEventListeners();
	}

	protected override void _removeEventListeners() {
		WMCloud.instance.dispatcher.removeEventListener(EVENT.CRAFTING_END_TUTORIAL, endTutorial);
		base._removeEventListeners();
	}

	public override void update(float dt) {
		base.update(dt);

		// Nothing to do outside the tutorial or before enable has built the list.
		if(!_tutActive || _tutList == null) return;

		// A move counts as passed once it is more than a quarter of its sprite width beyond the
		// target on the side away from where it was placed: right-side moves to its left,
		// left-side moves to its right.
		if((!_tutList[_targetIndex].isLeft && _tutList[_targetIndex].pos.x < _target.pos.x - _tutList[_targetIndex].spriteWidth * 0.25) ||
				(_tutList[_targetIndex].isLeft && _tutList[_targetIndex].pos.x > _target.pos.x + _tutList[_targetIndex].spriteWidth * 0.25)) {
		// A passed move is sent 4800 further out on its own side so it comes round again after the
		// others; it is not counted in _completed, and the index moves on.
		if(_tutList[_targetIndex].isLeft) {
			_tutList[_targetIndex].pos.x -= 4800;
		}
		else {
			_tutList[_targetIndex].pos.x += 4800;
		}
			_increaseIndex();
		}

		_animTimer -= dt;

		float diff = Mathf.Abs(_tutList[_targetIndex].pos.x - _target.pos.x);
		// Freeze all moves while the target move is within a fifth of the target's width, or while
		// waiting for a re-press after an early release; for a target 100 wide that is within 20
		// units.
		if(diff < _target.spriteWidth * 0.2 || _unpuaseOnTap) {
			for(int i = 0; i < _tutList.Count; i++) {
				_tutList[i].isPaused = true;
			}

			// do Hand anim
			if(_animTimer <= 0) {
				switch(_tutList[_targetIndex].type) {
					case MOVE_TYPE.SWIPE_LEFT:
						_doSwipeLeftAnim();
						break;
					case MOVE_TYPE.SWIPE_RIGHT:
						_doSwipeRightAnim();
						break;
					case MOVE_TYPE.TAP_UP:
						// After an early release the hint shows a press, since the next press is
						// what resumes play.
						if(_unpuaseOnTap) _doTapDownAnim();
						else _doTapUpAnim();
						break;
					case MOVE_TYPE.TAP_DOWN:
						_doTapDownAnim();
						break;
				}
				_animTimer = 1.5f;
			}
		}

		// Once endTutorial has cleared _tutActive, the early return above keeps this from firing
		// again on later frames.
		if(_completed == _tutList.Count) {
			WMEvent pEvent = new WMEvent(EVENT.CRAFTING_END_TUTORIAL, null);
			WMCloud.instance.dispatcher.dispatchEvent(pEvent);
		}
	}

	public override void enable() {
		// The tutorial runs only when the constructor flag is set; otherwise the normal station
		// starts.
		_tutActive = _tutBool;

		if(!_tutActive) {
			base.enable();
			return;
		}

		WMCloud.instance.setString(CLOUD.STRING_CRAFTING_TUTORIAL, "tutorial_quench_adv");

		WMEvent startEvent = new WMEvent(EVENT.CRAFTING_START_TUTORIAL, null);
		WMCloud.instance.dispatcher.dispatchEvent(startEvent);

		// Start at the first move and reset the layout cursor, since _addTutMove places each move
		// _SPACING further out than the last.
		_targetIndex = 0;

		_tutList = new List<Move>();

		_moveX = 0;

		// Resulting layout: SWIPE_LEFT at -1200, TAP_DOWN at 2400, its paired TAP_UP at 3600
		// (added by the recursion in _addTutMove), then SWIPE_RIGHT at -4800, giving four moves in
		// all.
		_addTutMove(MOVE_TYPE.SWIPE_LEFT, true);
		_addTutMove(MOVE_TYPE.TAP_DOWN, false);
		_addTutMove(MOVE_TYPE.SWIPE_RIGHT, true);

		// The target, the moves, the hand and the practice text all go on Midground_8, while the
		// dimming block uses Default.
		_target.setSortingLayer("Midground_8");

		// create black BG
		_blackBG = _container.addElement(new Element(ASSET.NONE, SPRITE.white_block, "Element", _bg.pos.x, _bg.pos.y, -80f, 0f, 0f, 0f, 1.0F, 
									_bg.scaleX * 102.75f, 150f, 0f, "Default", 1.0F).setColor(0f, 0f, 0f, 0.65f));

		// Practice Text
		TextLocalized pPractice = _blackBG.addElement(new TextLocalized("practice", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0f, 0f, -5f, 0f, 0f, 0f,
						1.0F,
						0.0f,
						0f, 0f, string.Empty));	

		pPractice.alpha = 0.4f;
		pPractice.setSortingLayer("Particles");
		// Divide out the dimming block's scale so the child text is not stretched by its parent.
		pPractice.scaleX *= (1 / _blackBG.scaleX);
		pPractice.scaleY *= (1 / _blackBG.scaleY);
		pPractice.setSortingLayer("Midground_8");

		// add tutorial hand
		_tutHand = _container.addElement(new Element(ASSET.NONE, SPRITE.tutorial_hand_point, "Element", 0f, 0f, -30f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Midground_8", 0f));
		_tutHand.setSortingLayer("Midground_8");
	}

	protected override void _doMove(MOVE_TYPE pMove) {

		if(!_tutActive) {
			base._doMove(pMove);
			return;
		}

		// No move left to grade.
		if(_targetIndex >= _tutList.Count) return;

		float diff = Mathf.Abs(_tutList[_targetIndex].pos.x - _target.pos.x);
		// Input more than 100 units from the target is ignored entirely; the tutorial never grades
		// a miss.
		if(diff > 100) return;

		if(pMove == _tutList[_targetIndex].type) {
			// Perfect inside a fifth of the target width, good inside two fifths; a width of 100
			// gives perfect under 20 and good under 40. A matching gesture outside both ranges is
			// ignored.
			if(diff < _target.spriteWidth*0.2) {
				_showGrade(GRADE.PERFECT);
				// Particles play before _increaseIndex because _doMoveParticles reads the move at
				// _targetIndex.
				_doMoveParticles(GRADE.PERFECT);
				_completed++;

				// Release the pause set in update so the remaining moves travel on.
				for(int i = 0; i < _tutList.Count; i++) {
					_tutList[i].isPaused = false;
				}

				_tutList[_targetIndex].alpha = _FAST_HAND_ANIM_TIME;

				_increaseIndex();
			}
			else if(diff < _target.spriteWidth*0.4) {
				_showGrade(GRADE.GOOD);
				_doMoveParticles(GRADE.GOOD);
				_completed++;

				for(int j = 0; j < _tutList.Count; j++) {
					_tutList[j].isPaused = false;
				}

				_tutList[_targetIndex].alpha = _FAST_HAND_ANIM_TIME;

				_increaseIndex();
			}
		}

		Debug.Log("Move: " + pMove);
	}

	/// <summary>
	/// Places one move _SPACING beyond the previous one, on the left (negative x) or right side,
	/// and adds it to both the container and the list. A TAP_DOWN immediately adds its TAP_UP
	/// partner on the same side with pPairing set to it, so the pair sit next to each other in the
	/// list.
	/// </summary>
	private void _addTutMove(MOVE_TYPE pMoveType, bool pLeft, Move pPairing = null) {
		_moveX += _SPACING;
		SPRITE pKey = SPRITE.NONE;
		switch(pMoveType) {
			case MOVE_TYPE.SWIPE_LEFT:
				pKey = SPRITE.quench_button_swipe_left;
				break;
			case MOVE_TYPE.SWIPE_RIGHT:
				pKey = SPRITE.quench_button_swipe_right;
				break;
			case MOVE_TYPE.TAP_UP:
				pKey = SPRITE.quench_button_tap;
				break;
			case MOVE_TYPE.TAP_DOWN:
				pKey = SPRITE.quench_button_tap;
				break;
		}
		Move pMove = new Move(pMoveType, "", pPairing, pKey, _moveX * (pLeft ? -1f : 1f), _TARGET_Y, -1.5f);
		_container.addElement(pMove);
		_tutList.Add(pMove);

		switch(pMoveType) {
			case MOVE_TYPE.TAP_DOWN:
				_addTutMove(MOVE_TYPE.TAP_UP, pLeft, pMove);
				break;
		}

		pMove.setSortingLayer("Midground_8");
	}

	public override void onInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {

		if(!_tutActive) {
			base.onInput(pInput, pPhase, pPointer);
			return;
		}

		if(_tutList == null) return;

		// Swipes count only during the MOVE phase of a press, while _swiping is set by the DOWN
		// that started it.
		if(pPointer.swipe != POINTER_SWIPE.NONE) {
			switch(pPointer.swipe) {
				case POINTER_SWIPE.LEFT:
					switch(pPhase) {
						case INPUT_PHASE.MOVE:
							if(_swiping) {
								_doMove(MOVE_TYPE.SWIPE_LEFT);
							}
							break;
					}
					break;
				case POINTER_SWIPE.RIGHT:
					switch(pPhase) {
						case INPUT_PHASE.MOVE:
							if(_swiping) {
								_doMove(MOVE_TYPE.SWIPE_RIGHT);
							}
							break;
					}
					break;
			}
		}

		switch(pInput) {
			case INPUT_TYPE.MOUSE:
				switch(pPhase) {
					case INPUT_PHASE.UP:
						_swiping = false;
						// Releasing a hold grades the TAP_UP if it is within two fifths of the
						// target width; releasing earlier leaves the pair unfinished and waits for
						// a re-press instead.
						if(_targetIndex < _tutList.Count && _holding && _tutList[_targetIndex].type == MOVE_TYPE.TAP_UP) {
							float diff = Mathf.Abs(_tutList[_targetIndex].pos.x - _target.pos.x);
							if(diff < _target.spriteWidth*0.4) {
								_doMove(MOVE_TYPE.TAP_UP);
							}
							else {
								_unpuaseOnTap = true;
							}
						}
						_holding = false;
						_stopHoldParticles();
						break;
					case INPUT_PHASE.DOWN:
						// A press after an early release only unpauses the moves and hides the
						// hand; it is not graded as a TAP_DOWN.
						if(_unpuaseOnTap) {
							for(int i = 0; i < _tutList.Count; i++) {
								_tutList[i].isPaused = false;
							}
							_unpuaseOnTap = false;
							_tutHand.alpha = 0;
						}
						else {
							_doMove(MOVE_TYPE.TAP_DOWN);
						}
						_swiping = true;
						// Both flags are set on every press so the following swipe or release is
						// handled.
						_holding = true;
						break;
				}
				break;
		}
	}

	/// <summary>
	/// Places and plays the particle set for the graded move at _targetIndex; a TAP_DOWN also
	/// starts the hold particles, which the matching TAP_UP or the mouse release stops.
	/// </summary>
	protected override void _doMoveParticles(GRADE pGrade) {

		if(!_tutActive) {
			base._doMoveParticles(pGrade);
			return;
		}

		switch(pGrade) {
			case GRADE.PERFECT:
				switch(_tutList[_targetIndex].type) {
					case MOVE_TYPE.SWIPE_DOWN:
						_particle_blue_good.pos.toPoint(_tutList[_targetIndex].pos);
						foreach(ParticleSystem blue_good in _particle_blue_good.particles) {
							blue_good.Play();
						}
						break;
					case MOVE_TYPE.SWIPE_UP:
						_particle_red_good.pos.toPoint(_tutList[_targetIndex].pos);
						foreach(ParticleSystem red_good in _particle_red_good.particles) {
							red_good.Play();
						}
						break;
					case MOVE_TYPE.TAP_DOWN:
						_particle_green_hold.pos.toPoint(_tutList[_targetIndex].pos);
						_startHoldParticles();
						_particle_green_good.pos.toPoint(_tutList[_targetIndex].pos);
						foreach(ParticleSystem green_good in _particle_green_good.particles) {
							green_good.Play();
						}
						break;
					case MOVE_TYPE.TAP_UP:
						_particle_green_good.pos.toPoint(_tutList[_targetIndex].pos);
						foreach(ParticleSystem green_good2 in _particle_green_good.particles) {
							green_good2.Play();
						}
						_stopHoldParticles();
						break;
				}

				break;
			case GRADE.GOOD:
				switch(_tutList[_targetIndex].type) {
					case MOVE_TYPE.SWIPE_DOWN:
						_particle_blue_ok.pos.toPoint(_tutList[_targetIndex].pos);
						foreach(ParticleSystem blue_ok in _particle_blue_ok.particles) {
							blue_ok.Play();
						}
						break;
					case MOVE_TYPE.SWIPE_UP:
						_particle_red_ok.pos.toPoint(_tutList[_targetIndex].pos);
						foreach(ParticleSystem red_ok in _particle_red_ok.particles) {
							red_ok.Play();
						}
						break;
					case MOVE_TYPE.TAP_DOWN:
						_particle_green_hold.pos.toPoint(_tutList[_targetIndex].pos);
						_startHoldParticles();
						_particle_green_ok.pos.toPoint(_tutList[_targetIndex].pos);
						foreach(ParticleSystem green_ok in _particle_green_ok.particles) {
							green_ok.Play();
						}
						break;
					case MOVE_TYPE.TAP_UP:
						_particle_green_ok.pos.toPoint(_tutList[_targetIndex].pos);
						foreach(ParticleSystem green_ok2 in _particle_green_ok.particles) {
							green_ok2.Play();
						}
						_stopHoldParticles();
						break;
				}

				break;
			case GRADE.MISS:
				break;
		}
	}

	/// <summary>
	/// Wraps to 0 after the last move, so the list cycles until every move has been graded; with
	/// four moves, index 3 goes back to 0.
	/// </summary>
	private void _increaseIndex() {
		if(_targetIndex < _tutList.Count - 1) {
			_targetIndex++;
		}
		else {
			_targetIndex = 0;
		}
	}

	/// <summary>
	/// Left-swipe hint: the hand appears 50 right of its offset point over the target, presses
	/// (scale to 0.8), slides 100 to the left, then releases and fades out.
	/// </summary>
	private void _doSwipeLeftAnim() {
		_tutHand.pos.to(_target.pos.x + 0.4f * _tutHand.spriteWidth + 50f, _tutList[_targetIndex].pos.y + 50f, _tutHand.pos.z);
		_tutHand.alpha = 1;
		_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> { { "scale", 0.8f } })
			.onComplete( () => {
				_tween.tween(_tutHand, _SLOW_HAND_ANIM_TIME, new Dictionary<string, float> { { "x", _target.pos.x + 0.4f * _tutHand.spriteWidth - 50f } }, true, EASE.EASE, 0, "")
					.onComplete( () => {
						_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> { { "scale", 1f }, { "alpha", 0f } }, true, EASE.EASE, 0, "");
					});
				}	
			);
	}

	/// <summary>
	/// Mirror of _doSwipeLeftAnim, starting 50 left and sliding 100 to the right.
	/// </summary>
	private void _doSwipeRightAnim() {
		_tutHand.pos.to(_target.pos.x + 0.4f * _tutHand.spriteWidth - 50f, _tutList[_targetIndex].pos.y + 50f, _tutHand.pos.z);
		_tutHand.alpha = 1;
		_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> { { "scale", 0.8f } })
			.onComplete( () => {
				_tween.tween(_tutHand, _SLOW_HAND_ANIM_TIME, new Dictionary<string, float> { { "x", _target.pos.x + 0.4f * _tutHand.spriteWidth + 50f } }, true, EASE.EASE, 0, "")
					.onComplete( () => {
						_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> { { "scale", 1f }, { "alpha", 0f } }, true, EASE.EASE, 0, "");
					});
				}	
			);
	}

	/// <summary>
	/// Press hint: the hand starts at full size over the target, shrinks to 0.8, then fades.
	/// </summary>
	private void _doTapDownAnim() {
		_tutHand.pos.to(_target.pos.x + 0.4f * _tutHand.spriteWidth, _tutList[_targetIndex].pos.y + 0.4f * _tutHand.spriteHeight, _tutHand.pos.z);
		_tutHand.alpha = 1;
		_tutHand.scale = 1;
		_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> { { "scale", 0.8f } })
			.onComplete( () => {
				_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> { { "alpha", 0f } }, true, EASE.EASE, _SLOW_HAND_ANIM_TIME, "");
				}	
			);
	}

	/// <summary>
	/// Release hint: the reverse of the press, growing from 0.8 back to full size before fading.
	/// </summary>
	private void _doTapUpAnim() {
		_tutHand.pos.to(_target.pos.x + 0.4f * _tutHand.spriteWidth, _tutList[_targetIndex].pos.y + 0.4f * _tutHand.spriteHeight, _tutHand.pos.z);
		_tutHand.alpha = 1;
		_tutHand.scale = 0.8f;
		_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> { { "scale", 1f } })
			.onComplete( () => {
				_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> { { "alpha", 0f } }, true, EASE.EASE, _SLOW_HAND_ANIM_TIME, "");
				}	
			);
	}

	/// <summary>
	/// Clearing the flag and saving keeps the tutorial from running on later visits.
	/// </summary>
	protected override void _stationComplete() {
		base._stationComplete();
		SaveData.savedGame.tutorialQuenchAdv = false;
		SaveData.Save();
	}

	/// <summary>
	/// Ends the practice round. The guard makes repeated events harmless, and clearing _tutActive
	/// hands update, input and particles back to the base class. After 3.3 seconds the overlay
	/// fades and base.enable starts the real station.
	/// </summary>
	private void endTutorial(WMEvent e) {
		if(!_tutActive) return;

		_tutActive = false;

		_container.addElement(new TutorialCountdown(_tween, _posOffset.x + ConstantsApp.STAGE_CENTER_X));

		for(int j = 0; j < _tutList.Count; j++) {
			_tutList[j].alpha = 0;
		}

		// fade out
		_tween.timer(3.3f).onComplete( () => {_tween.tween(_blackBG, 0.5f, new Dictionary<string, float> { { "alpha", 0f } }, true, EASE.EASE, 0, "");
											base.enable();
											SaveData.savedGame.tutorialQuenchAdv = false;
											SaveData.Save();
										});
	}
}
