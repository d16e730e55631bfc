/*
 * Runs a four-target practice round for the hammer station when the tutorial flag is set;
 * otherwise each call goes to StationHammer. enable builds four tap circles, activates the first
 * and dims the next to 0.4 alpha. onInput turns mouse-down hits on the current circle into score,
 * and _onHammerTap either advances that circle's rings or explodes it and moves to the next one.
 * update counts down the timers that pause the current ring and replay a pointing-hand hint every
 * 1.5 s. After the fourth circle, CRAFTING_END_TUTORIAL reaches endTutorial, which deletes the
 * circles and, after a 3.3 s countdown, enables the real station and clears the saved flag.
 */
using System.Collections.Generic;
using UnityEngine;

class TutorialHammer : StationHammer {
    const float _FAST_HAND_ANIM_TIME = .2f;
    const float _SLOW_HAND_ANIM_TIME = 0.6f;

    /// <summary>
    /// Practice circles in left-to-right order; _targetIndex selects the one that accepts taps,
    /// from 0 to 3, and reaching 4 ends the tutorial.
    /// </summary>
    List<TapCircle> _tutList;
    bool _tutActive;
    int _targetIndex;
    /// <summary>
    /// Counts down to the moment the current circle is held paused and the hint starts; it is reset
    /// from the circle's shrinkTime whenever a ring or circle begins.
    /// </summary>
    float _beforeAnimTimer;
    /// <summary>
    /// Spacing between hint replays; it is reset to 1.5 s after each one.
    /// </summary>
    float _animTimer;
	bool _inputEnabled;

    Element _blackBG;
    Element _tutHand;

    /// <summary>
    /// Flag from the constructor; enable copies it into _tutActive, so a fresh enable takes the
    /// practice path while this stays true.
    /// </summary>
    bool _tutBool;

    public TutorialHammer(WMTweener pTween, ElementManager pElementManager, float pOffsetX, float pOffsetY, bool pTutorialBool) : base(pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool) {
        _tutBool = pTutorialBool;
        _animTimer = 0f;
        _beforeAnimTimer = 2f;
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

        if (!_tutActive || _tutList == null) {
            return;
        }

        // The timers only tick while practice is active, so the tap cooldown that onInput sets is
        // measured only here.
        _tapTimer -= dt;
        _beforeAnimTimer -= dt;

        _animTimer -= dt;
        // Once the pre-hint time runs out, the current ring is held paused every frame and the
        // hand replays every 1.5 s until _onHammerTap unpauses the ring and restarts the
        // countdown.
        if (_beforeAnimTimer <= 0f) {
            _tutList[_targetIndex].isPaused = true;
            if (_animTimer <= 0f) {
                _doTapDownAnim();
                _animTimer = 1.5f;
            }
        }

    }

    public override void enable() {

        _tutActive = _tutBool;

        if (!_tutActive) {
            base.enable();
            return;
        }

        WMCloud.instance.setString(CLOUD.STRING_CRAFTING_TUTORIAL, "tutorial_hammer");
        WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.CRAFTING_START_TUTORIAL));

        _targetIndex = 0;
        // A _tapTimer of 0 turns negative after the first update, so no tap can count before then.
        _tapTimer = 0f;

        _initRings();
        _tutList[_targetIndex].enable();
        // Dims the second circle as a preview of the next target.
        _tutList[1].alpha = 0.4f;

        // Example: with a shrinkTime of 1.0 s, the ring pauses and the hint first appears 0.875 s
        // after enable.
        _beforeAnimTimer = _tutList[_targetIndex].shrinkTime - 0.125f;

        _blackBG = _container.addElement(new Element(ASSET.NONE, SPRITE.white_block, "Element", _bg.pos.x, _bg.pos.y, -50f, 0f, 0f, 0f, 1f, _bg.scaleX * 102.75f, 150, 0f, "Default", 1f).setColor(0f, 0f, 0f, 0.65f));
        TextLocalized text = _blackBG.addElement(new TextLocalized("practice", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0f, 0f, -5f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, string.Empty));
        text.alpha = 0.4f;
        text.setSortingLayer("Particles", true);
        text.scaleX /= _blackBG.scaleX;
        text.scaleY /= _blackBG.scaleY;

        // The hand starts at the origin; _doTapDownAnim moves it onto the current circle before
        // each replay.
        _tutHand = _container.addElement(new Element(ASSET.NONE, SPRITE.tutorial_hand_point, "Element", 0f, 0f, -30f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Midground_8", 0f));
        _tutHand.setSortingLayer("UITop", true);


    }

    protected override void _initRings() {

        if (!_tutActive) {
            base._initRings();
            return;
        }

        _tutList = new List<TapCircle>();

        // Circles sit at x offsets of -300, -125, +70 and +270 from the stage centre, shifted by
        // _posOffset, which is the same space onInput maps the pointer into.
        TapCircle t = new TapCircle(1, _tween, SPRITE.button_round_small_hit, ConstantsApp.STAGE_CENTER_X + _posOffset.x - 300, ConstantsApp.STAGE_CENTER_Y + _posOffset.y + 20, -60, false, false);
        t.scale = 0.875f;
        _tutList.Add(t);
        _container.addElement(t);

        t = new TapCircle(1, _tween, SPRITE.button_round_small_hit, ConstantsApp.STAGE_CENTER_X + _posOffset.x - 125, ConstantsApp.STAGE_CENTER_Y + _posOffset.y - 60, -60, false, false);
        t.scale = 0.875f;
        _tutList.Add(t);
        _container.addElement(t);

		t = new TapCircle(1, _tween, SPRITE.button_round_small_hit, ConstantsApp.STAGE_CENTER_X + _posOffset.x + 70, ConstantsApp.STAGE_CENTER_Y + _posOffset.y - 40, -60, false, false);
		t.scale = 0.875f;
        _tutList.Add(t);
		_container.addElement(t);

        t = new TapCircle(1, _tween, SPRITE.button_round_small_hit, ConstantsApp.STAGE_CENTER_X + _posOffset.x + 270, ConstantsApp.STAGE_CENTER_Y + _posOffset.y - 100, -60, false, false);
        t.scale = 0.875f;
        _tutList.Add(t);
        _container.addElement(t);
    }

    protected override void _onHammerTap(WMEvent pEvent) {
        if (!_tutActive) {
            base._onHammerTap(pEvent);
            return;
        }

        _tutHand.alpha = 0f;
        _tween.stop(_tutHand);

        

        // A circle with rings left moves to its next ring, unpauses and restarts the pre-hint
        // countdown; a circle with none left explodes, and the next circle is activated.
        if (_tutList[_targetIndex].ringCount > 0) {
            _tutList[_targetIndex].nextRing();
            _tutList[_targetIndex].isPaused = false;
            _beforeAnimTimer = _tutList[_targetIndex].shrinkTime - 0.125f;
        } else {
            
            _explodePiece(_tutList[_targetIndex].pos);

			_targetIndex++;
            // An index of 4 means all four circles are done; below that, index + 1 exists only up
            // to index 2, which the <= 2 check guards.
            if (_targetIndex >= 4) {
                WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.CRAFTING_END_TUTORIAL));
            } else {
                _tutList[_targetIndex].enable();
                if (_targetIndex <= 2) {
                    _tutList[_targetIndex + 1].alpha = 0.4f;
                }
                // Later circles use a 0.145 s lead instead of 0.125 s, so their pause and hint
                // come slightly earlier.
                _beforeAnimTimer = _tutList[_targetIndex].shrinkTime - 0.145f;
                _tutList[_targetIndex].isPaused = false;
            }
        }

    }
    
    public override void onInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {

        if (!_tutActive) {
            base.onInput(pInput, pPhase, pPointer);
            return;
        }

        if (object.ReferenceEquals(_tutList, null)) return;

        // The pointer is taken at z 0 and shifted by the stage centre and station offset so it can
        // be compared with the circle hitboxes.
        WMPoint pt = pPointer.viewportAtZ(0f);
        pt.x += ConstantsApp.STAGE_CENTER_X + _posOffset.x;
        pt.y += ConstantsApp.STAGE_CENTER_Y + _posOffset.y;

        switch (pPhase) {
            case INPUT_PHASE.DOWN:
                switch (pInput) {
                    case INPUT_TYPE.MOUSE:
                        // A mouse-down counts only on the active circle, inside its hitbox, with
                        // the cooldown expired; from the second circle on, each hit starts a 0.9 s
                        // cooldown, while the first circle has none.
                        if (_tutList[_targetIndex] != null && _tutList[_targetIndex].isActive && _tapTimer < 0f && _tutList[_targetIndex].hitbox.contains(pt.x, pt.y)) {
                            if (_targetIndex > 0) _tapTimer = 0.9f;
                            _score += _tutList[_targetIndex].tapped();
                        }
                        break;
                }
                break;
        }
        
    }

    void _doTapDownAnim() {

        // The hand is placed 40% of its sprite width and height away from the circle's centre,
        // shrinks from 1 to 0.8 over 0.2 s and then fades out.
        _tutHand.pos.to(_tutList[_targetIndex].pos.x + (0.4f * _tutHand.spriteWidth), _tutList[_targetIndex].pos.y + (0.4f * _tutHand.spriteHeight), _tutHand.pos.z);
        _tutHand.alpha = 1f;
        _tutHand.scale = 1f;
        _tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() {
            {"scale", 0.8f}
        }, true, EASE.EASE).onComplete(() => {
            _tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() {
                {"alpha", 0f}
            }, true, EASE.EASE, _SLOW_HAND_ANIM_TIME);
        });

    }

    protected override void _stationComplete() {

        base._stationComplete();
        // Clears and persists the same tutorialHammer flag that endTutorial clears.
        SaveData.savedGame.tutorialHammer = false;
        SaveData.Save();
    }

    void endTutorial(WMEvent pEvent) {
        if (!_tutActive) {
            return;
        }

        // Clearing _tutActive first makes a repeated end event do nothing and makes update and
        // onInput stop driving the practice round.
        _tutActive = false;

        _container.addElement(new TutorialCountdown(_tween, _posOffset.x + ConstantsApp.STAGE_CENTER_X));

		// The circles are only flagged for deletion; _tutList still holds them, but nothing in
		// this class reads it once _tutActive is false.
		foreach(TapCircle t in _tutList) {
			t.doDelete = true;
		}

		// After the 3.3 s countdown the overlay fades over 0.5 s, and base.enable starts the real
		// station directly.
		_tween.timer (3.3f).onComplete (() => {

			_tween.tween (_blackBG, 0.5f, new Dictionary<string, float> () {
				{ "alpha", 0f }
			}, true, EASE.EASE);
            base.enable();
            SaveData.savedGame.tutorialHammer = false;
            SaveData.Save();

        });
	}
}
