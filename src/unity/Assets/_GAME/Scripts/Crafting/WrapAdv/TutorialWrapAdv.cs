/*
 * Runs a practice round of the wrap-adv crafting station before the real one. When the tutorial
 * flag is set, enable builds the path with a fixed score, dims the board under a translucent panel
 * labelled "practice", and loops a pointing hand from one hit point to the next; otherwise the
 * overrides defer to the base station. Finishing the path raises the end-tutorial event instead of
 * completing the station. The listener registered in _addEventListeners then starts a countdown,
 * clears the practice path after 3.3 seconds, and only then calls base.enable to start the real
 * round.
 */
using System.Collections.Generic;
using UnityEngine;

internal class TutorialWrapAdv : StationWrapAdv
{
    private const float _FAST_HAND_ANIM_TIME = 0.2f;
    private const float _SLOW_HAND_ANIM_TIME = 0.6f;
    private int _pIndex;
    private Element _blackBG;
    private Element _tutHand;
    private bool _tutBool;

    public TutorialWrapAdv(WMTweener pTween, ElementManager pElementManager, float pOffsetX, float pOffsetY, bool pTutorialBool) : base(pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool)
    {
        // Segment width is the board width over 4, so a 400-wide board gives 100 per segment.
        _numHorizSegments = 4;             
        _horizSegmentWidth = _boardWidth / _numHorizSegments;             
        _tutBool = pTutorialBool;
    }

    public override void dispose()
    {
        base.dispose();
        _blackBG = null;
        _tutHand = null;
    }

    protected override void _addEventListeners()
    {
        WMCloud.instance.dispatcher.addEventListener(EVENT.CRAFTING_END_TUTORIAL, endTutorial);
        base._addEventListeners();
    }

    protected override void _removeEventListeners()
    {
        WMCloud.instance.dispatcher.removeEventListener(EVENT.CRAFTING_END_TUTORIAL, endTutorial);
        base._removeEventListeners();
    }

    public override void enable()
    {
        // Taken from the constructor flag on each enable, so the practice replays whenever this
        // instance is enabled while that flag is set.
        _tutActive = _tutBool;
               
        if (!_tutActive)
        {
            base.enable();
            return;
        }

        WMCloud.instance.setString(CLOUD.STRING_CRAFTING_TUTORIAL, "tutorial_wrap_adv");
        WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.CRAFTING_START_TUTORIAL, null));
                 
        // base.enable is skipped in tutorial mode; path, index and score are set here, and
        // base.enable runs later from endTutorial.
        _generatePath();             
        _lastSoundPlaytime = 0f;             
        _selectedIndex = 0;             
        _score = 210;

        _blackBG = _container.addElement<Element>(new Element(ASSET.NONE, SPRITE.white_block, "Element", _bg.pos.x, _bg.pos.y, 0.5f, 0f, 0f, 0f, 1f, _bg.scaleX * 102.75f, 150f, 0f, "Default", 1f).setColor(0f, 0f, 0f, 0.65f));
        TextLocalized practice = _blackBG.addElement<TextLocalized>(new TextLocalized("practice", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0f, 0f, -5f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, string.Empty));
        practice.alpha = 0.4f;
        practice.setSortingLayer("Particles", true);
        // Divides out the panel's scale so the label keeps its own proportions inside the
        // stretched panel.
        practice.scaleX /= _blackBG.scaleX;
        practice.scaleY /= _blackBG.scaleY;

        _tutHand = _container.addElement<Element>(new Element(ASSET.NONE, SPRITE.tutorial_hand_point, "Element", 0f, 0f, -30f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "UITop", 0f));
        _tutHand.setSortingLayer("UITop", true);
                 
        BounceFirstPoint();
    }

    protected override void _stationComplete()
    {
        if (!_tutActive)
        {
            base._stationComplete();
            return;
        }

        // Instead of completing, raises the event that endTutorial listens for.
        WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.CRAFTING_END_TUTORIAL, null));
    }

    public override void onInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Base input runs first; the hand then uses whatever _selectedIndex the base left.
        base.onInput(pInput, pPhase, pPointer);

        if (!_tutActive)
            return;

        switch (pInput)
        {
            case INPUT_TYPE.MOUSE :
                switch (pPhase)
                {
                    case INPUT_PHASE.DOWN :
                        // On press the hand starts one point before the selected one; on release,
                        // once past the first point, it starts at the selected point.
                        doDragAnimation(-1);
                        break;
                    case INPUT_PHASE.UP :
                        if (_selectedIndex >= 1)
                            doDragAnimation(0);
                        break;
                }
                break;
        }
    }

    private void doDragAnimation(int index)
    {
        if (!_tutActive || _flipReady)
            return;

        _pIndex = index;

        // Point 0 has no earlier point, so the offset is forced to 0 and the hand moves from point
        // 0 to point 1.
        if (_selectedIndex == 0)
            _pIndex = 0;

        // The hand is placed 40% of its sprite width and height away from the starting point.
        _tutHand.pos.to(_hitPointAssets[_selectedIndex + _pIndex].pos.x + _tutHand.spriteWidth * 0.4f, _hitPointAssets[_selectedIndex + _pIndex].pos.y + _tutHand.spriteHeight * 0.4f, _tutHand.pos.z);
        _tutHand.alpha = 1;
        _tutHand.scale = 1;

        _tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() { { "scale", 0.8f } }).onComplete(()=>
        {
            // Stops when no next point exists: with 5 points, selected 3 and offset 0 need a count
            // of at least 5, so it continues, while selected 4 stops.
            if (_hitPointAssets.Count < _selectedIndex + _pIndex + 2) 
                return;

            _tween.tween(_tutHand, _SLOW_HAND_ANIM_TIME, new Dictionary<string, float>() { { "x", _hitPointAssets[_selectedIndex + _pIndex + 1].pos.x + _tutHand.spriteWidth * 0.4f }, { "y", _hitPointAssets[_selectedIndex + _pIndex + 1].pos.y + _tutHand.spriteHeight * 0.4f } }).onComplete(() =>
            {
                _tween.tween(_tutHand, _FAST_HAND_ANIM_TIME, new Dictionary<string, float>() { { "scale", 1f }, { "alpha", 0f } }).onComplete(() =>
                {
                    // Tweening alpha to the 0 it already has acts as a 1.25 second pause before
                    // the loop repeats.
                    _tween.tween(_tutHand, 1.25f, new Dictionary<string, float>() { { "alpha", 0f } }, true, EASE.LINEAR).onComplete(() =>
                    {
                        // Reads the shared _pIndex when it runs, so a later call changes pending
                        // steps; the loop repeats until the tutorial ends or _flipReady is set.
                        doDragAnimation(_pIndex);
                    });                             
                });
            });
        });
    }
       

    protected override void _createNewStretchLeather()
    {
        if (!_tutActive)
        {
            base._createNewStretchLeather();
            return;
        }

        base._createNewStretchLeather();
    }

    private void endTutorial(WMEvent pEvent)
    {
        if (!_tutActive)
            return;

        SaveData.savedGame.tutorialWrapAdv = false;
        // Clearing this makes the guard above reject a second end event and stops the hand loop.
        _tutActive = false;

        // Countdown is centred on the stage, shifted by the station's horizontal offset.
        _container.addElement(new TutorialCountdown(_tween, ConstantsApp.STAGE_CENTER_X + _posOffset.x));

        for (int i = 0; i < _traces.Count; i++)
        {
            // Traces fade over 0.5 seconds after a 0.5 second delay, well before the 3.3 second
            // cleanup.
            _tween.tween(_traces[i], 0.5f, new Dictionary<string, float>() { { "alpha", 0f } }, true, EASE.EASE, 0.5f);
        }

        _tween.timer(3.3f).onComplete(() =>
        {
            _tween.tween(_blackBG, 0.5f, new Dictionary<string, float>() { { "alpha", 0 } }, true, EASE.EASE);

            // With no lines, traces and hit points are left in place, yet base.enable still runs.
            if (_lines != null && _lines.Length != 0) 
            {
                for (int i = 0; i < _lines.Length; i++)
                { 
                    if (_lines[i] != null) 
                    { 
                        // Each element is flagged doDelete and its slot nulled; the lists are
                        // cleared afterwards so the real round starts empty.
                        _lines[i].doDelete = true; 
                        _lines[i] = null; 
                    } 
                }

                for (int i = 0; i < _traces.Count; i++)
                {
                    if (_traces[i] != null)
                    {
                        _traces[i].doDelete = true;
                        _traces[i] = null;
                    }
                }

                for (int i = 0; i < _hitPointAssets.Count; i++)
                {
                    if (_hitPointAssets[i] != null)
                    {
                        _hitPointAssets[i].doDelete = true;
                        _hitPointAssets[i] = null;
                    }
                }                  

                _traces.Clear();
                _hitPointAssets.Clear();

                // Resets drag state so a press held from the practice does not carry into the real
                // round.
                _dragging = false;
                _mouseDown = false;
                _currentLeather = null;
            }

            base.enable();

            SaveData.savedGame.tutorialWrapAdv = false;
            // Writes the cleared tutorial flag to storage.
            SaveData.Save();
        });
                             
    }
}
