/*
 * Runs a scripted practice round of the quench station before the normal one. When enabled with
 * the tutorial flag set, it builds a fixed list of moves (swipe up, tap down with its paired tap
 * up, swipe down), dims the background and adds a pointing hand; otherwise every override falls
 * back to the base station. Each frame, update freezes all moves once the current one nears the
 * target and replays a hand hint every 1.5 seconds, while onInput and _doMove grade the player's
 * move, count it, unfreeze the moves and advance _targetIndex. When the count reaches the list
 * length, the end-tutorial event fires; endTutorial hides the moves, shows a countdown and, after
 * a timer, enables the base station and clears the saved tutorial flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class TutorialQuench : StationQuench {

	/// <summary>
	/// Gap between consecutive tutorial moves; _addTutMove adds it before placing each move, so the
	/// four moves sit at -1200, 2400, 3600 and -4800 (negative for left-side moves).
	/// </summary>
	const float _SPACING = 1200.0f;
	const float _FAST_HAND_ANIM_TIME = 0.2f;
	const float _SLOW_HAND_ANIM_TIME = 0.6f;

	/// <summary>
	/// Order matters: _targetIndex indexes this list, and the tap up always directly follows its
	/// tap down.
	/// </summary>
	List<Move> _tutList;
	/// <summary>
	/// Number of moves graded good or perfect; reaching _tutList.Count ends the tutorial.
	/// </summary>
	int _completed;
	bool _tutActive;
	float _animTimer;
	/// <summary>
	/// Set when a tap up is released too far from the target; while set, update keeps the moves
	/// frozen and shows a press hint, and the next press only resumes play instead of counting as a
	/// tap down.
	/// </summary>
	bool _unpuaseOnTap;
	Element _blackBG;
	Element _tutHand;

	/// <summary>
	/// Constructor flag copied into _tutActive on every enable.
	/// </summary>
	bool _tutBool;

	public TutorialQuench(WMTweener pTween, ElementManager pElementManager, float pOffsetX, float pOffsetY, bool pTutorialBool) : base(pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool) {
		_tutBool = pTutorialBool;
		_animTimer = 0.0f;
		_unpuaseOnTap = false;
	}

	public override void dispose() {
		base.dispose();
		_tutList = null;
		_blackBG = null;
		_tutHand = null;
	}

	protected override void _addEventListeners() {
		// Removed again in _removeEventListeners, so endTutorial runs only while listeners are
		// attached.
		WMCloud.instance.dispatcher.addEventListener(EVENT.CRAFTING_END_TUTORIAL, endTutorial);
		base._addEventListeners();
	}

	protected override void _removeEventListeners() {
		WMCloud.instance.dispatcher.removeEventListener(EVENT.CRAFTING_END_TUTORIAL, endTutorial);
		base._removeEventListeners();
	}

	public override void update(float dt)
	{
		base.update(dt);
		// _tutList is null until enable builds it.
		if (_tutActive && !(object.ReferenceEquals(_tutList, null)))
		{
			// A right-side move counts as passed once it is left of the target by more than a
			// quarter of its width; a left-side move counts as passed once it is the same margin
			// to the right.
			if ((!_tutList[_targetIndex].isLeft && _tutList[_targetIndex].pos.x < _target.pos.x - (_tutList[_targetIndex].spriteWidth * 0.25f)) || (_tutList[_targetIndex].isLeft && _tutList[_targetIndex].pos.x > _target.pos.x + (_tutList[_targetIndex].spriteWidth * 0.25f)))
			{
				if (_tutList[_targetIndex].isLeft)
				{
					// 4800 is four spacings, the span of the whole list, so a passed move is sent
					// back behind the others and comes around again while the index moves on.
					_tutList[_targetIndex].pos.x -= 4800.0f;
				}
				else
				{
					_tutList[_targetIndex].pos.x += 4800.0f;
				}
				_increaseIndex();
			}

			// The timer runs down even while moves are not frozen, so the first hint after a
			// freeze can play at once.
			_animTimer -= dt;

			float distance = UnityEngine.Mathf.Abs(_tutList[_targetIndex].pos.x - _target.pos.x);
			// Within 20% of the target's width every move freezes; for example, a 200-wide target
			// freezes at distances under 40.
			if (distance < (_target.spriteWidth * 0.2f) || _unpuaseOnTap)
			{
				foreach (Move current in _tutList)
				{
					current.isPaused = true;
				}
				if (_animTimer <= 0.0f)
				{
					switch (_tutList[_targetIndex].type)
					{
					case MOVE_TYPE.SWIPE_UP:
						_doSwipeUpAnim();
						break;
					case MOVE_TYPE.SWIPE_DOWN:
						_doSwipeDownAnim();
						break;
					case MOVE_TYPE.TAP_UP:
						// While waiting for a resume tap, a tap-up step shows a press hint instead
						// of a release hint.
						if (!_unpuaseOnTap)
						{
							_doTapUpAnim();
						}
						else
						{
							_doTapDownAnim();
						}
						break;
					case MOVE_TYPE.TAP_DOWN:
						_doTapDownAnim();
						break;
					}
					_animTimer = 1.5f;
				}
			}
			// This holds every frame once all moves are done; endTutorial clears _tutActive, which
			// stops further dispatches.
			if (_completed == _tutList.Count)
			{
				WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.CRAFTING_END_TUTORIAL, null));
			}
		}
	}

	public override void enable()
	{
		_tutActive = _tutBool;

		if (!_tutActive)
		{
			base.enable();
		}
		else
		{
			// Records the tutorial id in the cloud strings and announces the tutorial start before
			// any moves are built.
			WMCloud.instance.setString(CLOUD.STRING_CRAFTING_TUTORIAL, "tutorial_quench");
			WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.CRAFTING_START_TUTORIAL, null));
			_targetIndex = 0;
			_tutList = new List<Move>();
			// Reset so spacing starts from zero for the first move.
			_moveX = 0.0f;

			_addTutMove(MOVE_TYPE.SWIPE_UP, true, null);
			// A tap down also appends its paired tap up, so the list holds four moves.
			_addTutMove(MOVE_TYPE.TAP_DOWN, false, null);
			_addTutMove(MOVE_TYPE.SWIPE_DOWN, true, null);

			_target.setSortingLayer("Midground_8", true);
			// Translucent black overlay at 65% opacity behind the practice moves; endTutorial
			// fades it out.
			_blackBG = _container.addElement<Element>(new Element(ASSET.NONE, SPRITE.white_block, "Element", _bg.pos.x, _bg.pos.y, -80.0f, 0.0f, 0.0f, 0.0f, 1.0f, _bg.scaleX * 102.75f, 150.0f, 0.0f, "Default", 1.0f).setColor(0.0f, 0.0f, 0.0f, 0.65f));
			TextLocalized tutText = _blackBG.addElement<TextLocalized>(new TextLocalized("practice", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, 0, -5.0f, 0.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f, 0.0f, string.Empty));
			tutText.alpha = 0.4f;
			tutText.setSortingLayer("Particles", true);
			// Dividing by the parent's scale cancels the overlay's stretch, so the text keeps its
			// own size.
			tutText.scaleX /= _blackBG.scaleX;
			tutText.scaleY /= _blackBG.scaleY;
			tutText.setSortingLayer("Midground_8", true);


			// Hint hand; each hint animation sets its alpha to 1 and tweens it back to 0.
			_tutHand = _container.addElement<Element>(new Element(ASSET.NONE, SPRITE.tutorial_hand_point, "Element", 0.0f, 0.0f, -30.0f, 0.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f, 0.0f, "Midground_8", 0.0f));
			_tutHand.setSortingLayer("Midground_8", true);
		}
	}

	protected override void _doMove(MOVE_TYPE pMove) {
		if (!_tutActive) {
			base._doMove(pMove);
		} else {
			// Should the index ever pass the list, the move is ignored instead of throwing.
			if (_targetIndex >= _tutList.Count) {
				return;
			}
			float distance = Math.Abs(_tutList[_targetIndex].pos.x - _target.pos.x);
			// early out when the move is too far away
			if (distance > 100.0f) {
				return;
			}
			
			// A wrong move type does nothing, and there is no miss grading here. With a 200-wide
			// target, a distance of 30 is perfect, 60 is good, and 90 does nothing.
			if (pMove == _tutList[_targetIndex].type) {
				if (distance < _target.spriteWidth * 0.2f) {
					_showGrade(GRADE.PERFECT);
					// Particles are placed at the current _targetIndex, so this must run before
					// _increaseIndex.
					_doMoveParticles(GRADE.PERFECT);
					_completed++;
					foreach (Move current in _tutList) {
						current.isPaused = false;
					}
					// The graded move stays visible but dimmed to 0.2 alpha.
					_tutList[_targetIndex].alpha = 0.2f;
					_increaseIndex();
				} else if (distance < _target.spriteWidth * 0.4f) {
					_showGrade(GRADE.GOOD);
					_doMoveParticles(GRADE.GOOD);
					_completed++;
					foreach (Move current in _tutList) {
						current.isPaused = false;
					}
					_tutList[_targetIndex].alpha = 0.2f;
					_increaseIndex();
				}
			}
			Debug.Log("Move: " + pMove);
		}
	}

	/// <summary>
	/// Places the next move one spacing further out, on the negative side when pLeft is true;
	/// pPairing links a tap up to its tap down.
	/// </summary>
	void _addTutMove(MOVE_TYPE pMoveType, bool pLeft, Move pPairing = null) {
		_moveX += _SPACING;
		SPRITE sprite = SPRITE.NONE;
		switch (pMoveType) {
		case MOVE_TYPE.SWIPE_UP:
			sprite = SPRITE.quench_button_swipe_up;
			break;
		case MOVE_TYPE.SWIPE_DOWN:
			sprite = SPRITE.quench_button_swipe_down;
			break;
		case MOVE_TYPE.TAP_UP:
			sprite = SPRITE.quench_button_tap;
			break;
		case MOVE_TYPE.TAP_DOWN:
			sprite = SPRITE.quench_button_tap;
			break;
		}

		Move newMove = new Move(pMoveType, string.Empty, pPairing, sprite, _moveX * (!pLeft ? 1.0f : -1.0f), _TARGET_Y, -1.5f);
		_container.addElement<Move>(newMove);
		_tutList.Add(newMove);
		switch (pMoveType) {
		case MOVE_TYPE.TAP_DOWN:
			// The recursive call advances _moveX again and appends the tap up right after its tap
			// down.
			_addTutMove(MOVE_TYPE.TAP_UP, pLeft, newMove);
			break;
		}
		newMove.setSortingLayer("Midground_8", true);
	}

	public override void onInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (!_tutActive) {
			base.onInput(pInput, pPhase, pPointer);
		} else {
			if (object.ReferenceEquals(_tutList, null)) {
				return;
			}

			// Swipes count only in the MOVE phase while _swiping, which a press sets and a release
			// clears.
			POINTER_SWIPE swipe = pPointer.swipe;
			if (swipe != POINTER_SWIPE.UP) {
				if (swipe == POINTER_SWIPE.DOWN) {
					if (pPhase == INPUT_PHASE.MOVE) {
						if (_swiping) {
							_doMove(MOVE_TYPE.SWIPE_DOWN);
						}
					}
				}
			} else {
				if (pPhase == INPUT_PHASE.MOVE) {
					if (_swiping) {
						_doMove(MOVE_TYPE.SWIPE_UP);
					}
				}
			}

			// Presses and releases are handled only for mouse-type input.
			if (pInput == INPUT_TYPE.MOUSE) {
				switch (pPhase) {
				case INPUT_PHASE.UP:
					_swiping = false;
					// Releasing a hold on a tap-up step within 40% of the target width attempts
					// the tap up; any farther away, play stays frozen until the next press.
					if (_targetIndex < _tutList.Count && _holding && _tutList[_targetIndex].type == MOVE_TYPE.TAP_UP) {
						float distance = Math.Abs(_tutList[_targetIndex].pos.x - _target.pos.x);
						if (distance < _target.spriteWidth * 0.4f) {
							_doMove(MOVE_TYPE.TAP_UP);
						} else {
							_unpuaseOnTap = true;
						}
					}
					_holding = false;
					_stopHoldParticles();
					break;
				case INPUT_PHASE.DOWN:
					// A press that resumes play hides the hand and is not graded as a tap down.
					if (_unpuaseOnTap)
					{
						foreach (Move current in _tutList)
						{
							current.isPaused = false;
						}
						_unpuaseOnTap = false;
						_tutHand.alpha = 0f;
					}
					else
					{
						_doMove(MOVE_TYPE.TAP_DOWN);
					}
					_swiping = true;
					_holding = true;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Colour follows the move type (blue for swipe down, red for swipe up, green for taps) and the
	/// grade picks the good or ok set; a tap down starts hold particles, which the tap up or the
	/// release stops.
	/// </summary>
	protected override void _doMoveParticles(GRADE pGrade) {
		if (!_tutActive) {
			base._doMoveParticles(pGrade);
		} else {
			switch (pGrade) {
			case GRADE.PERFECT:
				switch (_tutList[_targetIndex].type) {
				case MOVE_TYPE.SWIPE_DOWN:
					_particle_blue_good.pos.toPoint(_tutList[_targetIndex].pos);
					foreach (ParticleSystem current in _particle_blue_good.particles) {
						current.Play();
					}
					break;
				case MOVE_TYPE.SWIPE_UP:
					_particle_red_good.pos.toPoint(_tutList[_targetIndex].pos);
					foreach (ParticleSystem current4 in _particle_red_good.particles) {
						current4.Play();
					}
					break;
				case MOVE_TYPE.TAP_DOWN:
					_particle_green_hold.pos.toPoint(_tutList[_targetIndex].pos);
					_startHoldParticles();
					_particle_green_good.pos.toPoint(_tutList[_targetIndex].pos);
					foreach (ParticleSystem current7 in _particle_green_good.particles) {
						current7.Play();
					}
					break;
				case MOVE_TYPE.TAP_UP:
					_particle_green_good.pos.toPoint(_tutList[_targetIndex].pos);
					foreach (ParticleSystem current8 in _particle_green_good.particles) {
						current8.Play();
					}
					_stopHoldParticles();
					break;
				default:
					break;
				}
				break;
			case GRADE.GOOD:
				switch (_tutList[_targetIndex].type) {
				case MOVE_TYPE.SWIPE_DOWN:
					_particle_blue_ok.pos.toPoint(_tutList[_targetIndex].pos);
					foreach (ParticleSystem current10 in _particle_blue_ok.particles) {
						current10.Play();
					}
					break;
				case MOVE_TYPE.SWIPE_UP:
					_particle_red_ok.pos.toPoint(_tutList[_targetIndex].pos);
					foreach (ParticleSystem current12 in _particle_red_ok.particles) {
						current12.Play();
					}
					break;
				case MOVE_TYPE.TAP_DOWN:
					_particle_green_hold.pos.toPoint(_tutList[_targetIndex].pos);
					_startHoldParticles();
					_particle_green_ok.pos.toPoint(_tutList[_targetIndex].pos);
					foreach (ParticleSystem current15 in _particle_green_ok.particles) {
						current15.Play();
					}
					break;
				case MOVE_TYPE.TAP_UP:
					_particle_green_ok.pos.toPoint(_tutList[_targetIndex].pos);
					foreach (ParticleSystem current16 in _particle_green_ok.particles) {
						current16.Play();
					}
					_stopHoldParticles();
					break;
				default:
					break;
				}
				break;
			case GRADE.MISS:
				break;
			}
		}
	}

	void _increaseIndex() {
		// Wraps after the last move; with four moves, index 3 goes back to 0.
		if (_targetIndex < _tutList.Count - 1) {
			_targetIndex++;
		} else {
			_targetIndex = 0;
		}
	}

	void _doSwipeUpAnim() {
		// The hand appears to the right of the target, presses to 0.8 scale in 0.2s, slides from
		// 70 above to 50 below the move in 0.6s, then restores its scale and fades in 0.2s, about
		// 1s in all and within the 1.5s hint interval.
		_tutHand.pos.to(_target.pos.x + 0.4f * _tutHand.spriteWidth, _tutList[_targetIndex].pos.y + 70.0f, _tutHand.pos.z);
		_tutHand.alpha = 1.0f;
		_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() {
			{"scale", 0.8f}
		}, true, EASE.EASE, 0.0f, string.Empty).onComplete(delegate
		                                                          {
			_tween.tween(_tutHand, _SLOW_HAND_ANIM_TIME, new Dictionary<string, float>() {
				{"y", _tutList[_targetIndex].pos.y - 50.0f}
			}, true, EASE.EASE, 0.0f, string.Empty).onComplete(delegate
			                                                          {
				_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() {
					{"scale", 1.0f},
					{"alpha", 0.0f}
				}, true, EASE.EASE, 0.0f, string.Empty);
			});
		});
	}
	
	void _doSwipeDownAnim() {
		// The swipe-down hint mirrors the swipe-up hint, sliding the hand from 50 below to 70
		// above the move.
		_tutHand.pos.to(_target.pos.x + 0.4f * _tutHand.spriteWidth, _tutList[_targetIndex].pos.y - 50.0f, _tutHand.pos.z);
		_tutHand.alpha = 1.0f;
		_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() {
			{"scale", 0.8f}
		}, true, EASE.EASE, 0.0f, string.Empty).onComplete(delegate
		                                                          {
			_tween.tween(_tutHand, _SLOW_HAND_ANIM_TIME, new Dictionary<string, float>() {
				{"y", _tutList[_targetIndex].pos.y + 70.0f}
			}, true, EASE.EASE, 0.0f, string.Empty).onComplete(delegate
			                                                          {
				_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() {
					{"scale", 1.0f},
					{"alpha", 0.0f}
				}, true, EASE.EASE, 0.0f, string.Empty);
			});
		});
	}
	
	void _doTapDownAnim() {
		// The press hint shrinks the hand from 1 to 0.8, then fades it after a 0.6s delay.
		_tutHand.pos.to(_target.pos.x + 0.4f * _tutHand.spriteWidth, _tutList[_targetIndex].pos.y + 0.4f * _tutHand.spriteHeight, _tutHand.pos.z);
		_tutHand.alpha = 1.0f;
		_tutHand.scale = 1.0f;
		_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() {
			{"scale", 0.8f}
		}, true, EASE.EASE, 0.0f, string.Empty).onComplete(delegate {
			_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() {
				{"alpha", 0.0f}
			}, true, EASE.EASE, _SLOW_HAND_ANIM_TIME, string.Empty);
		});
	}
	
	void _doTapUpAnim() {
		// The release hint grows the hand from 0.8 back to 1, the reverse of the press hint.
		_tutHand.pos.to(_target.pos.x + 0.4f * _tutHand.spriteWidth, _tutList[_targetIndex].pos.y + 0.4f * _tutHand.spriteHeight, _tutHand.pos.z);
		_tutHand.alpha = 1.0f;
		_tutHand.scale = 0.8f;
		_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() {
			{"scale", 1.0f}
		}, true, EASE.EASE, 0.0f, string.Empty).onComplete(delegate {
			_tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() {
				{"alpha", 0.0f}
			}, true, EASE.EASE, _SLOW_HAND_ANIM_TIME, string.Empty);
		});
	}

	/// <summary>
	/// Completing the station also marks the quench tutorial as done in the save.
	/// </summary>
	protected override void _stationComplete() {
		base._stationComplete();
		SaveData.savedGame.tutorialQuench = false;
		SaveData.Save();
	}

	void endTutorial(WMEvent pEvent)
	{
		// Guards against the event arriving again after the tutorial has ended.
		if (!_tutActive)
		{
			return;
		}
		_tutActive = false;

		// The countdown is centred on the stage, shifted by this station's offset.
		_container.addElement<TutorialCountdown>(new TutorialCountdown(_tween, _posOffset.x + ConstantsApp.STAGE_CENTER_X));

		foreach (Move current in _tutList)
		{
			current.alpha = 0f;
		}

		// After 3.3s the overlay fades out, and base.enable starts the normal station, skipping
		// this class's tutorial branch; the tutorial flag is then saved as done.
		_tween.timer(3.3f, 0f).onComplete(delegate {
			_tween.tween(_blackBG, 0.5f, new Dictionary<string, float>() {
				{"alpha", 0.0f}
			}, true, EASE.EASE, 0f, string.Empty);
			base.enable();
			SaveData.savedGame.tutorialQuench = false;
			SaveData.Save();
		});
	}
}
