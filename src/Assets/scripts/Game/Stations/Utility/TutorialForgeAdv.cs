/*
 * Runs the two-range forge station as a guided practice round when the tutorial flag is set, and
 * as the normal station otherwise. In tutorial mode, enable resets the indicator and both heat
 * ranges to the meter's centre, builds a dimmed "practice" overlay and a pointing hand, and starts
 * both ranges moving without calling base.enable. Each frame, update uses _checkInRange to prompt
 * a bellow tap based on the first range only, runs the movement steps itself, and dispatches the
 * end event once progress reaches the goal. endTutorial then recentres everything and, after a
 * countdown, hands control to the base station.
 */
using UnityEngine;
using System.Collections.Generic;

class TutorialForgeAdv : StationForgeAdv {
    const float _PROMPT_SPACING = 200f;
    const float _FAST_HAND_ANIM_TIME = 0.2f;
    const float _SLOW_HAND_ANIM_TIME = 0.6f;
    /// <summary>
    /// Set by enable from the constructor flag and cleared by endTutorial; it gates the tutorial
    /// branches of update and onInput.
    /// </summary>
    bool _tutActive;
    /// <summary>
    /// Countdown in seconds between hand prompts; each prompt resets it to 1.5.
    /// </summary>
    float _animTimer;
    /// <summary>
    /// Side of the last prompt, used by onInput to hide the hand when the player presses that
    /// bellow.
    /// </summary>
    bool _animLeft;

    bool _tutBool;
    Element _blackBG;
    Element _tutHand;

    public TutorialForgeAdv (WMTweener pTween, ElementManager pElementManager, float pOffsetX, float pOffsetY, bool pTutorialBool) : base (pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool) {
        _tutBool = pTutorialBool;
        _animTimer = 0f;
    }

    public override void dispose () {
        base.dispose ();
        _blackBG = null;
        _tutHand = null;
    }

    public override void enable () {
        _tutActive = _tutBool;

        // With the flag off, the normal station starts here. Otherwise base.enable runs only from
        // endTutorial's delayed callback.
        if (!_tutActive) {
            base.enable();
            return;
        }
        
        WMCloud.instance.setString (CLOUD.STRING_CRAFTING_TUTORIAL, "tutorial_forge_adv");
        WMCloud.instance.dispatcher.dispatchEvent( new WMEvent(EVENT.CRAFTING_START_TUTORIAL) );
        // The goal is checked as this value / 1000, so 4000 means a heat progress of 4.
        WMCloud.instance.setInt (CLOUD.INT_PROGRESS_MAX, 4000);
        WMCloud.instance.setInt (CLOUD.INT_PROGRESS, 0);
        _heatRange.pos.x = _heatMeter.pos.x + _heatMeter.spriteWidth/2;
        _heatIndicator.pos.x = _heatMeter.pos.x + _heatMeter.spriteWidth/2;
        _heatIndicator.resetBar();
        _tween.stop (_heatRange, "def");

        // The second range's motion state is zeroed and the range is centred with its "def" tween
        // stopped, so both ranges start together at the meter's centre.
        _rangeTimePassed2 = 0f;
        _rangeDest2 = 0f;
        _rangeStartPos2 = 0f;
        _rangeStartTime2 = 0f;
        _rangeDuration2 = 0f;
        _heatRange2.pos.x = _heatMeter.pos.x + _heatMeter.spriteWidth/2;
        _tween.stop (_heatRange2, "def");
        

        _blackBG = _container.addElement<Element> (new Element (ASSET.NONE, SPRITE.white_block, "Element", 
                                                                _bg.pos.x, _bg.pos.y, -80,
                                                                0,0,0,
                                                                1,
                                                                _bg.scaleX * 102.75f,150f,
                                                                0,"Default",1f).setColor(0,0,0,0.65f));
        TextLocalized practice = _blackBG.addElement<TextLocalized>( new TextLocalized( "practice", FONT.NONE, TextAnchor.MiddleCenter, 0 , 0, 0, 0, 0, -5)); 
        practice.alpha = .4f;
        practice.setSortingLayer("Particles", true);
        // Undoes the overlay's scaling on the child label so the text is not stretched.
        practice.scaleX /= _blackBG.scaleX;
        practice.scaleY /= _blackBG.scaleY;
        
        // The hand starts invisible and only appears when _checkInRange plays a tap prompt.
        _tutHand = _container.addElement<Element> (new Element (ASSET.NONE, SPRITE.tutorial_hand_point, "Element", 
                                                                0, 0, -30,
                                                                0, 0, 0,
                                                                1,
                                                                0,0,
                                                                0,"Midground_8",0f));
        _tutHand.setSortingLayer("Midground_8", true);

        // Starts the second range moving before the first.
        _toNextDestination2 ();
        _toNextDestination ();
        
    }

    protected override void _addEventListeners () {
        WMCloud.instance.dispatcher.addEventListener (EVENT.CRAFTING_END_TUTORIAL, endTutorial);
        base._addEventListeners ();
    }
    
    protected override void _removeEventListeners () {
        WMCloud.instance.dispatcher.removeEventListener (EVENT.CRAFTING_END_TUTORIAL, endTutorial);
        base._removeEventListeners ();
    }

    public override void update (float dt) {
        
        base.update (dt);
        
        if (!_tutActive) {
            return;
        }
        
        _animTimer -= dt;
        // Only the first range drives the prompts. The second range still moves but never triggers
        // a hint.
        _checkInRange(_heatRange);

        _doMovement(dt);
        _doRangeMovement(dt);
        _doBackgroundAnimations(dt);
        
        // With the maximum set to 4000, this fires when _heatProgress reaches 4 (4000/1000 in
        // integer division).
        if (_heatProgress >= WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX)/1000) {
            foreach (ParticleSystem ps in _feedbackPosOk.particles) { ps.enableEmission = false; }
            foreach (ParticleSystem ps in _feedbackPosGood.particles) { ps.enableEmission = false; }
            foreach (ParticleSystem ps in _feedbackPosPerfect.particles) { ps.enableEmission = false; }
            // The handler clears _tutActive, so update returns early afterward and this event is
            // dispatched only once per tutorial.
            WMCloud.instance.dispatcher.dispatchEvent( new WMEvent(EVENT.CRAFTING_END_TUTORIAL));
        }

    }

    protected void _checkInRange(Element pRange) {
        // The range must be more than 200 units away from the indicator. For example, with the
        // indicator at 500, a range at 250 (< 300) gets the left prompt, while a range at 400 gets
        // none.
        if (pRange.x < _heatIndicator.x - _PROMPT_SPACING) {
            if (!leftDown && _animTimer <= 0) { 
                _doTapLeftAnim();
                _animTimer = 1.5f;
            }
			// This return leaves only _checkInRange. update still runs the movement steps
			// afterward, but with velocity already set to 0.
			if (_heatVelocity >= 0f && !leftDown) { _heatVelocity = 0; return; }
        } else if (pRange.x > _heatIndicator.x + _PROMPT_SPACING) {
            if (!rightDown && _animTimer <= 0) { 
                _doTapRightAnim();
                _animTimer = 1.5f;
            }
			if (_heatVelocity <= 0f && !rightDown) { _heatVelocity = 0; return; }
        }
    }

    public override void onInput (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        
        if (!_tutActive) {
            base.onInput(pInput, pPhase, pPointer);
            return;
        }

        // While the tutorial runs, input is handled by processInput, not base.onInput.
        processInput(pInput, pPhase, pPointer);

        // Hides the hand as soon as the bellow it points to is held.
        if (leftDown && _animLeft || !_animLeft && rightDown ) {
            if (_tutHand != null) {
                _tutHand.alpha = 0;
                _tween.stop (_tutHand);
            }
        }
    }
    
    void _doTapLeftAnim () {
        // Moves the hand onto the bellow, offset by 40% of its sprite size, shrinks it to 0.8 over
        // 0.2 s, and then fades it out.
        _tutHand.pos.to(bellowLeft.pos.x + _tutHand.spriteWidth*0.4f,
                        bellowLeft.pos.y + _tutHand.spriteHeight*0.4f,
                        _tutHand.pos.z);
        _tutHand.alpha = 1;
        _tutHand.scale = 1f;
        _tween.tween (_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> {{"scale", 0.8f}}).onComplete( delegate(){
            _tween.tween( _tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> {{"alpha", 0f}}, true, EASE.EASE, _SLOW_HAND_ANIM_TIME);
        });
        _animLeft = true;
    }
    
    void _doTapRightAnim () {
        _tutHand.pos.to(bellowRight.pos.x + _tutHand.spriteWidth*0.4f,
                        bellowRight.pos.y + _tutHand.spriteHeight*0.4f,
                        _tutHand.pos.z);
        _tutHand.alpha = 1;
        _tutHand.scale = 1f;
        _tween.tween (_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> {{"scale", 0.8f}}).onComplete( delegate(){
            _tween.tween( _tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float> {{"alpha", 0f}}, true, EASE.EASE, _SLOW_HAND_ANIM_TIME);
        });
        _animLeft = false;
    }

    protected override void _stationComplete () {
        base._stationComplete ();
        // Saves the tutorial as done, so later visits start the normal station.
        SaveData.savedGame.tutorialForgeAdv = false;
        SaveData.Save();
    }

    void endTutorial (WMEvent pEvent) {
        // Ignores end events that arrive when no tutorial is running.
        if (!_tutActive) { return; }
        _tutActive = false;

        // Shows a countdown. After 3.3 s the overlay fades out, base.enable starts the real
        // station, and the flag is saved.
        _container.addElement (new TutorialCountdown (_tween, _posOffset.x + ConstantsApp.STAGE_CENTER_X));
        _tween.timer (3.3f).onComplete( delegate(){
            _tween.tween(_blackBG, 0.5f, new Dictionary<string, float> {{"alpha", 0}});
            base.enable();
            SaveData.savedGame.tutorialForgeAdv = false;
            SaveData.Save();
        });
        
        // Over 1.5 s, both ranges and the indicator slide back to the meter's centre and the
        // indicator's bar drops.
        _tween.tween(_heatRange, 1.5f, new Dictionary<string, float> {{"x", (_heatMeter.pos.x + _heatMeter.spriteWidth/2)}});
        _tween.tween(_heatRange2, 1.5f, new Dictionary<string, float> {{"x", (_heatMeter.pos.x + _heatMeter.spriteWidth/2)}});
        _tween.tween(_heatIndicator, 1.5f, new Dictionary<string, float> {{"x", (_heatMeter.pos.x + _heatMeter.spriteWidth/2)}});
        _heatIndicator.tweenBarDown(_tween, 1.5f);
    }
}
