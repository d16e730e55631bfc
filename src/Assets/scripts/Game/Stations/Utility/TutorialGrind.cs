/*
 * Runs the grinding station as a guided practice round when the tutorial flag is set, and as the
 * normal station otherwise. In tutorial mode, enable sets a one-flip win, resets the blade, dims
 * the station under a "practice" overlay, and starts a hand animation. The hand loop alternates
 * between a press cue and a left-right drag cue, choosing each time by whether the player is
 * grinding. It stops by hiding the hand once the tutorial ends or a flip is ready. An upward swipe
 * while a flip is ready dispatches the end event, and endTutorial plays the outro flip and a
 * countdown before starting the base station.
 */
using UnityEngine;
using System.Collections.Generic;

class TutorialGrind : StationGrind {
    /// <summary>
    /// Seconds for each leg of the hand's drag sweep; a full back-and-forth takes twice this.
    /// </summary>
    const float _BACK_FORTH_TIME = 4f;
    Element _blackBG;
    Element _tutHand;
    bool _tutBool;

    public TutorialGrind (WMTweener pTween, ElementManager pElementManager, float pOffsetX, float pOffsetY, bool pTutorialBool) : base (pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool) {
        _tutBool = pTutorialBool;
    }

    public override void dispose () {
        base.dispose ();
        _blackBG = null;
        _tutHand = null;
    }

    public override void enable () {
        // _tutActive is not declared here; this class sets it from the constructor flag on each
        // enable.
        _tutActive = _tutBool;
        
        // Without the tutorial, the station starts normally. With it, base.enable waits for
        // endTutorial's 3.3 s timer.
        if (!_tutActive) {
            base.enable();
            return;
        }

        WMCloud.instance.setString (CLOUD.STRING_CRAFTING_TUTORIAL, "tutorial_grind");
        WMCloud.instance.dispatcher.dispatchEvent( new WMEvent(EVENT.CRAFTING_START_TUTORIAL) );
        // Progress is capped at 50 for the practice round, and a single flip is enough to win.
        WMCloud.instance.setInt (CLOUD.INT_PROGRESS_MAX, 50);
        WMCloud.instance.setInt (CLOUD.INT_PROGRESS, 0);
        _flipsToWin = 1;

        _blade.alpha = 1f;
        _blade.resetGrindSpots();
        // Resets the blade's grind spots and plays its intro tween, then clears any leftover drag
        // velocity so the blade starts still.
        _blade.introTween();

        _weaponDragVel = 0f;

        _blackBG = _container.addElement<Element> (new Element (ASSET.NONE, SPRITE.white_block, "Element", 
                                                                _bg.pos.x, _bg.pos.y, -10,
                                                                0,0,0,
                                                                1,
                                                                _bg.scaleX*102.75f,150f,
                                                                0,"Default",1f).setColor(0,0,0,0.65f));
        TextLocalized practice = _blackBG.addElement<TextLocalized>( new TextLocalized( "practice", FONT.NONE, TextAnchor.MiddleCenter, 0 , 0, 0, 0, 0, -5)); 
        practice.alpha = .4f;
        practice.setSortingLayer("Particles", true);
        // Cancels the overlay's scale on the child label so the text keeps its proportions.
        practice.scaleX /= _blackBG.scaleX;
        practice.scaleY /= _blackBG.scaleY;

        _tutHand = _container.addElement<Element> (new Element (ASSET.NONE, SPRITE.tutorial_hand_point, "Element", 
                                                                _posOffset.x, 0, -30,
                                                                0, 0, 0,
                                                                1,
                                                                0,0,
                                                                0,"Particles",1f));
        // Unlike the forge tutorials, the hand is created visible on the "Particles" layer, and
        // the press cue starts immediately.
        _tutHand.setSortingLayer("Particles", true);

        doPressAnimation();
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

    }

    public override void onInput (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (!_tutActive) {
            base.onInput(pInput, pPhase, pPointer);
            return;
        }
        
        // An upward swipe in the MOVE phase, made while grinding with a flip ready, ends the
        // tutorial and returns without forwarding the input. All other input falls through to
        // base.onInput.
        if (pPointer.swipe != POINTER_SWIPE.NONE) {
            switch(pPointer.swipe) {
                case POINTER_SWIPE.UP:
                    switch (pPhase) {
                        case INPUT_PHASE.MOVE:
                            if (_grinding && _flipReady) {
                                WMCloud.instance.dispatcher.dispatchEvent( new WMEvent(EVENT.CRAFTING_END_TUTORIAL));
                                return;
                            }
                        break;
                        
                    }
                break;
            }
        }
        
        base.onInput(pInput, pPhase, pPointer);
    }
    
    void doDragAnimation () {
        // Once the tutorial ends or a flip is ready, the hand is hidden and the animation chain
        // stops here.
        if (!_tutActive || _flipReady) {
            _tutHand.alpha = 0;
            return;
        }

        _tutHand.scale = 1f;
        _tutHand.alpha = 1;
        // Sweeps the hand from 0.25 to 1.75 times the stage's centre x, plus the station offset,
        // taking 4 s each way. It then repeats as a drag if the player is still grinding, or
        // switches to the press cue if not.
        _tutHand.pos.to(_posOffset.x + ConstantsApp.STAGE_CENTER_X*0.25f + _tutHand.spriteWidth*0.4f,
                        ConstantsApp.STAGE_CENTER_Y + _tutHand.spriteHeight*0.4f,
                        _tutHand.pos.z);
        _tween.tween (_tutHand, _BACK_FORTH_TIME, new Dictionary<string, float> {{"x", (_posOffset.x + ConstantsApp.STAGE_CENTER_X*1.75f + _tutHand.spriteWidth*0.4f)}}).onComplete( delegate () {
            _tween.tween (_tutHand, _BACK_FORTH_TIME, new Dictionary<string, float> {{"x", (_posOffset.x + ConstantsApp.STAGE_CENTER_X*0.25f + _tutHand.spriteWidth*0.4f)}}).onComplete(delegate () {
                if (_grinding) { doDragAnimation(); }
                else { doPressAnimation(); }
            });
        });
    }

    void doPressAnimation () {
        if (!_tutActive || _flipReady) {
            _tutHand.alpha = 0;
            return;
        }
        
        // Sets the hand at half the stage's centre x, pops it from scale 1.2 down to 1 with a
        // bounce, and fades it out. It then continues with the drag or press cue depending on
        // _grinding.
        _tutHand.pos.to(_posOffset.x + ConstantsApp.STAGE_CENTER_X/2,
                        ConstantsApp.STAGE_CENTER_Y + _tutHand.spriteHeight*0.4f,
                        _tutHand.pos.z);
        _tutHand.scale = 1.2f;
        _tutHand.alpha = 1;
        _tween.tween (_tutHand, 0.2f, new Dictionary<string, float> {{"scale", 1f}}, true, EASE.EASE_BOUNCE_OUT, 0.15f).onComplete( delegate () {
               _tween.tween( _tutHand, 0.3f, new Dictionary<string, float> {{"alpha", 0f}}, true, EASE.EASE, 0.3f).onComplete(delegate () {
                   if (_grinding) { doDragAnimation(); }
                    else { doPressAnimation(); }
                });
        });
    }

    protected override void _stationComplete () {
        base._stationComplete ();
        // Saves the grind tutorial as done, so later visits start the normal station.
        SaveData.savedGame.tutorialGrind = false;
        SaveData.Save();
    }

    void endTutorial (WMEvent pEvent) {
        UnityEngine.Debug.Log("end tutorial. active? "+_tutActive);
        // Returns immediately if no tutorial is running, so repeated end events do nothing.
        if (!_tutActive) { return; }

        // The outro flip plays first. Then the hand is hidden and its tweens stopped, which also
        // halts the animation loop.
        _doOutroFlip();
        _tutActive = false;
        _tutHand.alpha = 0;
        _tween.stop (_tutHand);

        _container.addElement (new TutorialCountdown (_tween, _posOffset.x + ConstantsApp.STAGE_CENTER_X));
        // Clearing _grinding and _flipReady and stopping the sparks leaves the station idle during
        // the countdown.
        _grinding = false;
        _flipReady = false;
        foreach (ParticleSystem ps in _sparksGood.particles) { ps.enableEmission = false; }
        foreach (ParticleSystem ps in _sparksBad.particles) { ps.enableEmission = false; }
        // After 3.3 s the overlay fades out, the real station starts through base.enable, and the
        // tutorial flag is saved as done.
        _tween.timer (3.3f).onComplete( delegate(){
            _tween.tween(_blackBG, 0.5f, new Dictionary<string, float> {{"alpha", 0}});
            base.enable();
            SaveData.savedGame.tutorialGrind = false;
            SaveData.Save();
        });
    }
}
