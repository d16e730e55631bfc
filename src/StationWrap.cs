/*
 * Runs a timed crafting mini-game in which the player drags leather strips along a randomly
 * generated zigzag path of hit points, then swipes down to finish. enable builds the path through
 * _generatePath and resets the score state. onInput converts each pointer position into stage
 * coordinates and passes it to _checkHitPoint, which advances _selectedIndex and works with
 * _createNewStretchLeather, _stretchLeatherToMouse and _rotStretchedLeather to lay strips between
 * consecutive points. After the last point is reached, _flipReady starts a looping arrow prompt,
 * and a downward swipe calls _stationComplete, which plays the closing wrap animation and reports
 * the seconds remaining. disable deletes the generated elements so the next enable can rebuild
 * them, and StationWrapAdv replaces only the path so it runs out to the right edge and back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// Members are protected so StationWrapAdv can reuse the input, scoring and animation logic and
/// replace only _generatePath.
/// </summary>
class StationWrap : Station
{
    
    /// <summary>
    /// Sets the random vertical distance of each path corner from the centre line. Range with int
    /// arguments returns 120 to 229, so consecutive corners on opposite sides are always at least
    /// 240 apart vertically.
    /// </summary>
    protected const int _MIN_VERT_CROSSOVER = 120;
    protected const int _MAX_VERT_CROSSOVER = 230;
    
    /// <summary>
    /// Radius within which the pointer counts as touching a hit point; _generatePath also divides
    /// segment length by it to get tNumberOfPoints.
    /// </summary>
    protected const int _HIT_POINT_SIZE = 50;
    /// <summary>
    /// The path's centre line and the handle both sit this far from the stage centre Y.
    /// </summary>
    protected const int _CENTER_Y_OFFSET = 50;
    
    /// <summary>
    /// Length of the closing animation in seconds. The nine wrap frames are staggered across it,
    /// and base completion is delayed by it.
    /// </summary>
    protected const float _END_ANIM_TIME = 1f;
    protected const float _SOUND_PLAYTIME_GAP = 2.2f;

    /// <summary>
    /// When true, onInput skips its early return for a completed or inactive station.
    /// </summary>
    protected bool _tutActive;

    protected float _boardWidth;
    /// <summary>
    /// Fraction of stage width the path spans. With a stage width of 1000 the board is 800 wide,
    /// leaving 100 on each side.
    /// </summary>
    protected float _boardWidthMult;
    /// <summary>
    /// Horizontal step between successive corners, equal to _boardWidth / _numHorizSegments.
    /// </summary>
    protected float _horizSegmentWidth;

    protected float _lastSoundPlaytime;

    /// <summary>
    /// Set from difficulty in enable. StationWrapAdv overwrites it with its hit point count, which
    /// changes the completion thresholds.
    /// </summary>
    protected int _numHorizSegments;
    /// <summary>
    /// Index of the hit point the player must reach next. While a strip is being dragged, it is one
    /// past the point the strip starts from.
    /// </summary>
    protected int _selectedIndex;

    /// <summary>
    /// Scaled to the stage width; its scale and y position place the closing wrap animations.
    /// </summary>
    protected Element _handle;
    protected Element[] _lines;

    /// <summary>
    /// Hit points in path order. _selectedIndex walks through this list, and reaching its end arms
    /// the flip.
    /// </summary>
    protected List<Element> _hitPointAssets;
    /// <summary>
    /// Every strip created, including the one still following the pointer; all of them fade out at
    /// completion.
    /// </summary>
    protected List<Element> _traces;

    /// <summary>
    /// Latest pointer position in stage coordinates, shared by the strip helpers and
    /// _checkHitPoint.
    /// </summary>
    protected WMPoint _prevMousePos;
    
    /// <summary>
    /// True while a strip follows the pointer.
    /// </summary>
    protected bool _dragging;
    /// <summary>
    /// True between DOWN and UP, so sliding onto the target after a missed press can still start a
    /// drag.
    /// </summary>
    protected bool _mouseDown;
    /// <summary>
    /// Keeps the wrapping loop from restarting for every new strip within one drag.
    /// </summary>
    protected bool _playingStretchSound;
    
    /// <summary>
    /// Nine slots filled by _completeWrapAnim and deleted in disable.
    /// </summary>
    protected AnimatedElement[] _wrapAnims;

    /// <summary>
    /// Set by _stationComplete; stops score decay and blocks input.
    /// </summary>
    protected bool _complete;

    /// <summary>
    /// The strip currently following the pointer, or null when none is in progress.
    /// </summary>
    protected Element _currentLeather;

    protected Element _flipArrow;
    /// <summary>
    /// Set when the last hit point is reached and cleared by the downward swipe that completes the
    /// station.
    /// </summary>
    protected bool _flipReady;
    
    protected TextLocalized _flipText;
    /// <summary>
    /// Set to 2 on each particle burst and counted down once per update.
    /// </summary>
    protected int _emitFrames;


    public StationWrap(WMTweener pTween,
              ElementManager pElementManager,
              float pOffsetX,
              float pOffsetY,
              bool pTutorialBool) : base(pTween,
                                                                  pElementManager,
                                                                  pOffsetX,
                                                                  pOffsetY,
                                                                  pTutorialBool,
                                                                  true)
    {
        // Background scaled by STAGE_WIDTH / 1024; for example, a stage width of 2048 gives a
        // scale of 2.
        _bg = _container.addElement<Element>(new Element(ASSET.NONE, 
                                                         SPRITE.wrap_bg, 
                                                         "Element",
                                                         _posOffset.x + ConstantsApp.STAGE_CENTER_X,
                                                         _posOffset.y + ConstantsApp.STAGE_CENTER_Y,
                                                         1f, 
                                                         0f,
                                                         0f,
                                                         0f,
                                                         ConstantsApp.STAGE_WIDTH / 1024f,
                                                         0f,
                                                         0,
                                                         0, 
                                                         "Default",
                                                         1f));
        
        _handle = _container.addElement<Element>(new Element(ASSET.NONE, 
                                                             SPRITE.wrap_handle_1, 
                                                             "Element",
                                                   _posOffset.x + ConstantsApp.STAGE_CENTER_X,
                                                   _posOffset.y + ConstantsApp.STAGE_CENTER_Y + _CENTER_Y_OFFSET, 
                                                             -1f, 
                                                   0f,
                                                             0f,
                                                   0f,
                                                   1f,
                                                   0f,
                                                   0,
                                                   0, 
                                                             "Particles",
                                                   1f));
        
        // Scale is STAGE_WIDTH / spriteWidth so the handle spans the stage width; for example, a
        // 512-wide sprite on a 2048 stage gets scale 4.
        _handle.scale = ConstantsApp.STAGE_WIDTH / _handle.spriteWidth;

        _boardWidthMult = 0.8f;
        _boardWidth = ConstantsApp.STAGE_WIDTH * _boardWidthMult;
        _prevMousePos = new WMPoint(0,0,0);
        _hitPointAssets = new List<Element>();

        _traces = new List<Element>();

        // Holds nine slots. _completeWrapAnim derives both its delays and its positions from this
        // length.
        _wrapAnims = new AnimatedElement[9];



        // Arrow and text are created invisible; _showFlipArrow fades them in and out.
        _flipArrow = _container.addElement<Element>(new Element(ASSET.NONE,                                                        
                                                                SPRITE.grind_swipe_arrow, 
                                                                "Element",
                                               ConstantsApp.STAGE_WIDTH - 220f + _posOffset.x, 
                                               401f, 
                                               -300f, 
                                               0f,
                                               0f,
                                               0f,
                                               1f,
                                               0f,
                                               0,
                                               0, 
                                               "Particles",
                                               1f));
        
        _flipArrow.rotationZ = 180f;
        _flipArrow.alpha = 0f;

        _flipText = _container.addElement<TextLocalized>(new TextLocalized("tighten", 
                                                            FONT.NONE, 
                                                             TextAnchor.MiddleCenter, 
                                                             0, 
                                               0f,
                                                             0, 
                                               ConstantsApp.STAGE_WIDTH - 220f + _posOffset.x,
                                               450f, 
                                               -300f, 
                                               0f,
                                               0f,
                                               0f,
                                               1f,
                                               0f,
                                               0, 
                                               0,
                                               "Particles"));
        _flipText.alpha = 0f;


        _tutActive = false;
        
        // Emission is zeroed on the three positive feedback systems, so they only produce
        // particles from explicit Emit calls, such as the 10-particle burst in _checkHitPoint.
        foreach(ParticleSystem tPS in _feedbackPosOk.particles)
        {
            tPS.emissionRate = 0f;
        }

        foreach(ParticleSystem tPS in _feedbackPosGood.particles)
        {
            tPS.emissionRate = 0f;
        }

        foreach(ParticleSystem tPS in _feedbackPosPerfect.particles)
        {
            tPS.emissionRate = 0f;
        }

        // Flags the negative feedback for deletion; nothing in this station emits it.
        _feedbackNeg.doDelete = true;

        _playingStretchSound = false;
    }
    /// <summary>
    /// Runs base cleanup first, then drops references. Marking the path elements for deletion
    /// happens in disable, not here.
    /// </summary>
    public override void dispose()
    {    
        base.dispose();
        _handle = null;
        _lines = null;
        _hitPointAssets = null;
        _traces = null;
        _prevMousePos = null;
        _wrapAnims = null;
        _currentLeather = null;
        _flipArrow = null;
        _flipText = null;
    }
    /// <summary>
    /// Builds a left-to-right zigzag. tLine starts with p1 at the board's left edge, at a random
    /// height on one side of the centre line. Each iteration copies p1 into p0 and picks a new p1
    /// one segment further right, on the opposite side. One hit point goes at each segment's p0,
    /// plus a closing one at the final p1, so there are _numHorizSegments + 2 hit points. For
    /// example, 8 segments give 9 lines and 10 hit points.
    /// </summary>
    protected virtual void _generatePath()
    {
        // One more line than segments because iteration 0 keeps x at the left edge. That makes the
        // first line vertical, crossing the centre line.
        _lines = new Element[1 + _numHorizSegments];

        // Initial p1 lies on the plus side of the centre line. tLineUp starts false, so the first
        // new corner goes to the minus side.
        WMLine tLine = new WMLine(0,0, _posOffset.x + ConstantsApp.STAGE_WIDTH * ((1f - _boardWidthMult) / 2f), _posOffset.y + ConstantsApp.STAGE_CENTER_Y + _CENTER_Y_OFFSET + UnityEngine.Random.Range(_MIN_VERT_CROSSOVER, _MAX_VERT_CROSSOVER));
        bool tLineUp = false;
        bool firstPoint = true;

        for (int i = 0; i < _lines.Length; i++)
        {
            tLine.p0.toPoint(tLine.p1);
            // x = left margin + i * segment width. With a board of 800, a margin of 100 and 8
            // segments, i = 3 gives 400 plus the offset.
            tLine.p1.to(_posOffset.x + ConstantsApp.STAGE_WIDTH * ((1f - _boardWidthMult) / 2f) + (Mathf.Ceil(i) * _horizSegmentWidth) , tLine.p1.y, 0);
            if (tLineUp)
            {
                tLine.p1.y = _posOffset.y + ConstantsApp.STAGE_CENTER_Y + _CENTER_Y_OFFSET + UnityEngine.Random.Range(_MIN_VERT_CROSSOVER, _MAX_VERT_CROSSOVER);
            }
            else
            {
                tLine.p1.y = _posOffset.y + ConstantsApp.STAGE_CENTER_Y + _CENTER_Y_OFFSET - UnityEngine.Random.Range(_MIN_VERT_CROSSOVER, _MAX_VERT_CROSSOVER);
            }

            tLine.recalculate();

            _lines[i] = _container.addElement<Element>(new Element(ASSET.NONE, 
                                                              SPRITE.wrap_path_small, 
                                                              "Element",
                                                        0f,
                                                        0f,
                                                        0f,
                                                        0f,
                                                        0f,
                                                        0f,
                                                        1f,
                                                        0f,
                                                        0,
                                                        0, 
                                                              "Particles",
                                                        0));
            // The segment sprite is centred on the line's midpoint at z -2.
            _lines[i].pos.to(tLine.centerX, tLine.centerY,-2); 
            // Sprite height is scaled to the segment length, then enlarged by 12%. Since the
            // sprite is centred, it reaches 6% past each end and overlaps its neighbours at the
            // shared corners.
            _lines[i].scaleY = ((1f / _lines[i].spriteHeight) * tLine.length) * 1.12f;
            // Atan of the slope gives an angle within ±90 degrees; adding 90 aligns the sprite's
            // vertical axis with the segment.
            _lines[i].rotationZ = Mathf.Atan(tLine.slope) * WMMath.RAD_TO_DEG + 90;

            tLineUp = !tLineUp;

            // Corners alternate sides, so every segment is at least 240 long and this value is at
            // least RoundToInt(2.4) = 2. The term multiplied by zero below therefore stays finite,
            // and the hit point lands exactly on p0.
            int tNumberOfPoints = Mathf.RoundToInt(tLine.length / _HIT_POINT_SIZE / 2);

            // The first hit point uses the start sprite; the others use the joint sprite.
            SPRITE tAsset = SPRITE.wrap_path_joint;
            if(firstPoint)
            {
                firstPoint = false;
                tAsset = SPRITE.wrap_path_start;
            }

            
            _hitPointAssets.Add(new Element(ASSET.NONE, 
                                            tAsset, 
                                            "Element",
                                            tLine.p0.x + (tLine.p1.x - tLine.p0.x) / tNumberOfPoints * 0,
                                            tLine.p0.y + (tLine.p1.y - tLine.p0.y) / tNumberOfPoints * 0, 
                                            -5.0f,
                                            0f,
                                            0f,
                                            0.0f,
                                            4,
                                            0f,
                                            0,
                                            0, 
                                            "Particles",
                                            0));
            _container.addElement<Element>(_hitPointAssets[_hitPointAssets.Count - 1]);
            
            // The first hit point is enlarged to 2, the scale BounceFirstPoint pulses down from.
            if(_hitPointAssets.Count == 1)
            {
                _hitPointAssets[_hitPointAssets.Count - 1].scale = 2;
            }
        }

        // Closing hit point at the final p1. It also uses the start sprite, at scale 2 on the
        // "Default" layer.
        _hitPointAssets.Add(new Element(ASSET.NONE,
                                         SPRITE.wrap_path_start, 
                                         "Element",
                                         tLine.p1.x,
                                         tLine.p1.y, 
                                         -5.0f,
                                         0f,
                                         0f,
                                         0.0f,
                                         2,
                                         0f,
                                         0,
                                         0, 
                                         "Default",
                                         0));
        _container.addElement<Element>(_hitPointAssets[_hitPointAssets.Count - 1]);
    }

    /// <summary>
    /// Returns true when the point is within _HIT_POINT_SIZE of the current target. On a hit, it
    /// finishes any strip in progress, hides the previous point, advances _selectedIndex, and then
    /// either arms the flip or reveals the next target.
    /// </summary>
    protected bool _checkHitPoint(WMPoint tWorldPoint)
    {
        // Once every point has been reached, _selectedIndex equals Count and this guard makes
        // every call return false.
        if(_hitPointAssets.Count < _selectedIndex + 1 || _hitPointAssets[_selectedIndex] == null || _hitPointAssets[_selectedIndex].pos == null || tWorldPoint == null)
        {
            return false;
        }

        if(WMMath.distBetweenPoints(_hitPointAssets[_selectedIndex].pos, tWorldPoint) < _HIT_POINT_SIZE)
        {

            // A strip in progress was placed at the previous hit point by
            // _createNewStretchLeather, so setting its length and angle from that point to this
            // one makes it end exactly here. Index - 1 is valid because strips only exist once
            // _selectedIndex is at least 1.
            if(_currentLeather != null)
            {
                _currentLeather.scaleX = (1f / _currentLeather.spriteWidth) * WMMath.distBetweenPoints(_hitPointAssets[_selectedIndex - 1].pos, _hitPointAssets[_selectedIndex].pos);
                _currentLeather.rotationZ = WMMath.angleBetweenPoints(_currentLeather.pos, _hitPointAssets[_selectedIndex].pos);

                // Perfect feedback moves to the reached point and bursts 10 particles per system;
                // emission is otherwise zero.
                _feedbackPosPerfect.pos.toPoint(_hitPointAssets[_selectedIndex].pos);
                _feedbackPosPerfect.render();

                foreach(ParticleSystem tPS in _feedbackPosPerfect.particles)
                {
                    tPS.Emit(10);
                }
                _emitFrames = 2;

                _currentLeather = null;
            }
            // Hides the point the finished strip started from. Point 0 is never hidden here,
            // because this runs only when the index was already above 0.
            if(_selectedIndex > 0)
            {
                _tween.stop(_hitPointAssets[_selectedIndex - 1]);
                _hitPointAssets[_selectedIndex - 1].alpha = 0;

            }

            _selectedIndex++;                
            
            // Equality means the point just reached was the last one.
            if(_hitPointAssets.Count == _selectedIndex)
            {
                _tween.stop(_hitPointAssets[_hitPointAssets.Count - 1]);
                _hitPointAssets[_hitPointAssets.Count - 1].alpha = 0;
                _flipReady = true;
                _showFlipArrow();
            }
            else
            {
                // The new target bounces in to alpha 1 and scale 1.
                _tween.tween(_hitPointAssets[_selectedIndex], 0.5f, new Dictionary<string, float>(){{"alpha", 1f} , {"scale" , 1f} }, true, EASE.EASE_BOUNCE_OUT);
            }
            return true;
        }
        return false;
    }

    public override void enable()
    {
        base.enable();
        // Base enable may leave the station inactive, in which case no path is built.
        if(!_isActive)
        {
            return;
        }
        // For example, difficulty 1 gives 10 segments; with an 800 board each segment is 80 wide.
        _numHorizSegments = 8 + (2 * WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY));
        _horizSegmentWidth = _boardWidth / _numHorizSegments;
        _generatePath();
        _lastSoundPlaytime = 0;
        _selectedIndex = 0;

        // Score starts at 210 and update removes 10 per second, reaching 0 after 21 seconds;
        // _scoreUnit counts the seconds elapsed.
        _score = 210;
        _scoreUnit = 0;

        WMCloud.instance.setInt(CLOUD.INT_PROGRESS_MAX, 175);
        WMCloud.instance.setInt(CLOUD.INT_PROGRESS, 0);

        // Starts the pulse that marks the first point until the player touches it.
        BounceFirstPoint();
    }
    /// <summary>
    /// Repeats indefinitely. Each 1-second bounce to alpha 1 and scale 1 resets the scale to 2 on
    /// completion and starts again. onInput's DOWN branch calls _tween.stop on this point to end
    /// the pulse.
    /// </summary>
    protected void BounceFirstPoint()
    {
        _tween.tween(_hitPointAssets[0], 1, new Dictionary<string, float>() { {"alpha" , 1f}, {"scale" , 1f}  }, true, EASE.EASE_BOUNCE_OUT).onComplete(
        delegate 
        {
            _hitPointAssets[0].scale = 2.0f;
            BounceFirstPoint();
        });
    }

    public override void disable()
    {
        base.disable();
        // Skipped when no path has been generated yet, so calling disable before any enable runs
        // only the base logic.
        if(_lines != null &&_lines.Length > 0)
        {
            for(int i = 0; i < _lines.Length; i++)
            {
                if(_lines[i] != null)
                {
                    _lines[i].doDelete = true;
                    _lines[i] = null;
                }
            }
            for(int i = 0; i < _wrapAnims.Length; i++)
            {
                if(_wrapAnims[i] != null)
                {
                    _wrapAnims[i].doDelete = true;
                    _wrapAnims[i] = null;
                }
            }
            for(int i = 0; i < _traces.Count - 1; i++)
            {
                if(_traces[i] != null)
                {
                    _traces[i].doDelete = true;
                    _traces[i] = null;
                }
            }
            for(int i = 0; i < _hitPointAssets.Count - 1; i++)
            {
                if(_hitPointAssets[i] != null)
                {
                    _hitPointAssets[i].doDelete = true;
                    _hitPointAssets[i] = null;
                }
            }
            // Stops the arrow's tween under the "def" key and hides the arrow and text.
            _tween.stop(_flipArrow, "def");
            _flipArrow.alpha = 0f;
            _flipText.alpha = 0f;
            // Emptying the lists and resetting the flags lets the next enable start from a fresh
            // path.
            _traces.Clear();
            _hitPointAssets.Clear();
            _complete = false;
            _dragging = false;
        }
    }

    /// <summary>
    /// Ignored when inactive. Otherwise it freezes input and scoring, plays the closing animation,
    /// and then defers base completion.
    /// </summary>
    protected override void _stationComplete()
    {
        if(!_isActive)
        {
            return;
        }
        _complete = true;
        _dragging = false;
        _mouseDown = false;
        
        _completeWrapAnim();

        Debug.Log("k done score : " + _score);
        _scoreUnitType = SCORE_UNIT_TYPE.SECONDS_REMAINING;
        // Converts elapsed time into seconds remaining out of 30; for example, 12 seconds elapsed
        // gives 18.
        _scoreUnit = 30 - _scoreUnit;
        
        // Thresholds shrink as the path gets longer. With 8 segments they are 23.2, 24.4 and 25.2
        // seconds.
        WMCloud.instance.setFloat(CLOUD.FLOAT_LOW_UNIT_REQ, 30 - _numHorizSegments * 0.85f);
        WMCloud.instance.setFloat(CLOUD.FLOAT_MED_UNIT_REQ, 30 - _numHorizSegments * 0.7f);
        WMCloud.instance.setFloat(CLOUD.FLOAT_HIGH_UNIT_REQ, 30 - _numHorizSegments * 0.6f);
        
        WMCloud.instance.sound.stopClip(SOUND.maa_sfx_wrapping_loop);
        _playingStretchSound = false;

        // Base completion waits _END_ANIM_TIME so the wrap animation and strip fade can play
        // first.
        _tween.timer(_END_ANIM_TIME, 0).onComplete(delegate {base._stationComplete();});     
    }

    protected override void _createTutorial()
    {
        
    }
    public override void update(float dt)
    {
        
        
        base.update(dt);
        if(!_isActive)
        {
            return;
        }

        if(!_complete)
        {
            // Decay stops once the station is complete. For example, after 12 seconds the score is
            // 90; it is not clamped at zero.
            _score -= (dt * 10);
            _scoreUnit += dt;
        }

        if(_emitFrames > 0)
        {
            _emitFrames--;
        }
    }

    protected override void _addEventListeners()
    {
        base._addEventListeners();
    }
    
    protected override void _removeEventListeners()
    {
        base._removeEventListeners();
    }


    public override void onInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        base.onInput(pInput, pPhase, pPointer);
        // Unless the tutorial flag is set, input is ignored after completion or while inactive.
        // base.onInput still runs in every case.
        if(!_tutActive)
        {
            if(_complete || !_isActive)
            {
                return;
            }
        }

        // Converts the viewport point into the stage space used for hit points. A pointer at
        // viewport (0,0) maps to the stage centre plus _posOffset.
        _prevMousePos.toPoint(pPointer.viewportAtZ());
        _prevMousePos.x += ConstantsApp.STAGE_CENTER_X + _posOffset.x;
        _prevMousePos.y += ConstantsApp.STAGE_CENTER_Y + _posOffset.y;

        switch(pInput)
        {
            case INPUT_TYPE.MOUSE:
                switch(pPhase)
                {
                    case INPUT_PHASE.DOWN:

                        // Recorded even on a miss, so MOVE can start a drag once the pointer
                        // slides onto the target.
                        _mouseDown = true;
                        // On a hit, a strip starts from the point just touched (now _selectedIndex
                        // - 1) and stretches to the pointer. The first point's pulse is stopped
                        // and its scale reset.
                        if(_checkHitPoint(_prevMousePos))
                        {
                            _createNewStretchLeather();
                            _dragging = true;
                            _stretchLeatherToMouse();
                            _tween.stop(_hitPointAssets[0]);
                            _hitPointAssets[0].scale = 1.0f;
                            if(_selectedIndex == 0)
                            {
                                _hitPointAssets[0].alpha = 1;
                            }
                        }

                        break;
                    
                    case INPUT_PHASE.MOVE:
                        // While dragging, reaching the next target ends the current strip there
                        // (inside _checkHitPoint) and starts a new one from that point. In either
                        // case the active strip then follows the pointer.
                        if(_dragging) 
                        {
                            if (_checkHitPoint(_prevMousePos))
                            {
                                _createNewStretchLeather();
                            }
                            _stretchLeatherToMouse();
                            _rotStretchedLeather();
                        }
                        else if(_mouseDown) 
                        {
                            // Button is held but no drag has started yet; a drag begins only on
                            // touching the target.
                            if(_checkHitPoint(_prevMousePos))
                            {
                                _dragging = true;
                                _createNewStretchLeather();
                                _stretchLeatherToMouse();
                                _rotStretchedLeather();
                            }
                        }
                        break;  
                    
                    case INPUT_PHASE.UP:
                        // Releasing mid-drag stops the loop and steps _selectedIndex back by one,
                        // so the target becomes the point the unfinished strip started from, which
                        // is still visible. The unfinished strip is deleted; completed strips
                        // remain.
                        if(_dragging)
                        {
                            _dragging = false;
                            WMCloud.instance.sound.stopClip(SOUND.maa_sfx_wrapping_loop);
                            _playingStretchSound = false;
                            _selectedIndex -= 1;
                        

                            if(_currentLeather != null)
                            {
                                _currentLeather.doDelete = true;
                                _traces.Remove(_currentLeather);
                                _currentLeather = null;
                            }
                        }
                        _mouseDown = false;
                        break;
                }
                break;
        }
        
        // Checked for any input type. A downward swipe during MOVE completes the station only
        // after all points are reached. Clearing _flipReady first makes it fire once and ends the
        // arrow loop.
        switch(pPointer.swipe)
        {
            case POINTER_SWIPE.DOWN:

                switch(pPhase)
                {
                    case INPUT_PHASE.MOVE:

                        if(_flipReady)
                        {
                            _flipReady = false;
                            _stationComplete();
                        }
                        break;  
                }
            break;
        }
    }

    /// <summary>
    /// Loops while _flipReady is set. The arrow is reset to centre - 200 and invisible, fades in,
    /// then tweens to centre + 200 and alpha 0. That tween's onComplete calls this method again,
    /// and the guard stops the cycle once the swipe clears _flipReady. The text fades in and out
    /// alongside it but does not loop by itself.
    /// </summary>
    protected void _showFlipArrow()
    {
        if(!_flipReady)
        {
            return;
        }
        _flipArrow.x = ConstantsApp.STAGE_WIDTH - 220f + _posOffset.x;
        _flipArrow.alpha = 0f;
        _flipText.alpha = 0f;
        _flipArrow.y = ConstantsApp.STAGE_CENTER_Y - 200f;
        _tween.tween(_flipArrow, 
                     0.3f, 
                     new Dictionary<string, float>() { {"y" , ConstantsApp.STAGE_CENTER_Y - 200f},  {"alpha" , 1f}} ,
                     true,
                     EASE.EASE_IN);
        _tween.tween(_flipArrow, 
                     0.3f, 
                     new Dictionary<string, float>() { {"y" ,ConstantsApp.STAGE_CENTER_Y + 200f},  {"alpha" , 0f}} , 
                     false,
                     EASE.EASE_OUT).onComplete(
                        _showFlipArrow
                     );
        _tween.tween(_flipText, 0.3f, new Dictionary<string, float>() { {"alpha" , 1f} }, true, EASE.EASE_IN);
        _tween.tween(_flipText, 0.3f, new Dictionary<string, float>() { {"alpha" , 0f} }, false, EASE.EASE_OUT);
    }

    /// <summary>
    /// Points the strip from its start toward the pointer. Positive rotations are placed at z -1
    /// and the rest at z 0.
    /// </summary>
    protected void _rotStretchedLeather()
    {
        if(_currentLeather == null)
        {
            return;
        }
        _currentLeather.rotationZ = WMMath.angleBetweenPoints(_currentLeather.pos, _prevMousePos);

        if(_currentLeather.rotationZ > 0)
        {
            _currentLeather.z = -1;
        }
        else
        {
            _currentLeather.z = 0;
        }
    }

    /// <summary>
    /// scaleX = distance / spriteWidth, measured from the previous hit point where the strip was
    /// placed, so the rendered width equals that distance. For example, a 200-wide sprite with the
    /// pointer 300 away gets 1.5.
    /// </summary>
    protected void _stretchLeatherToMouse()
    {
        if(_currentLeather == null)
        {
            return;
        }
        _currentLeather.scaleX = (1f / _currentLeather.spriteWidth) * WMMath.distBetweenPoints(_hitPointAssets[_selectedIndex - 1].pos, _prevMousePos);
    }

    /// <summary>
    /// Creates nothing after completion or once every point has been reached. Otherwise the strip
    /// is placed at _hitPointAssets[_selectedIndex - 1], which is valid because callers run it only
    /// after a successful _checkHitPoint has raised the index to at least 1.
    /// </summary>
    protected virtual void _createNewStretchLeather() 
    {
        if(_complete || _selectedIndex == _hitPointAssets.Count)
        {
            return;
        }
        // The new strip becomes _currentLeather and is appended to _traces in one step, so the UP
        // handler can remove it from both.
        _traces.Add(_currentLeather = _container.addElement<Element>(new Element(ASSET.NONE, 
                                                               SPRITE.wrap_leather_420, 
                                                               "Element",
                                                _hitPointAssets[_selectedIndex - 1].x, 
                                                _hitPointAssets[_selectedIndex - 1].y, 
                                                0, 
                                                0f,
                                                0f,
                                                0.0f,
                                                1f,
                                                0f,
                                                0,
                                                0, 
                                                               "Particles",
                                                1f)));

        // The loop starts only if it is not already playing, so chaining strips in one drag does
        // not restart it. UP and _stationComplete stop it.
        if(!_playingStretchSound)
        {
            WMCloud.instance.sound.playClip(SOUND.maa_sfx_wrapping_loop, 0.25f, false, true, false, 1.1f);
            _playingStretchSound = true;
        }
    }

    /// <summary>
    /// Spawns nine animations staggered across _END_ANIM_TIME. Slot i appears after i/9 seconds at
    /// x = offset + (100 + 90 i) * handle scale; at scale 1 that gives 100, 190, up to 820.
    /// </summary>
    protected void _completeWrapAnim()
    {
        for(int i = 0; i < _wrapAnims.Length; i++)
        {
            // Copying i gives each delayed delegate its own slot; a C# for-loop variable is
            // shared, so capturing it would give every delegate the final value.
            int tIndex = i;
            _tween.timer(tIndex * _END_ANIM_TIME / _wrapAnims.Length, 0).onComplete(delegate 
            {
                _wrapAnims[tIndex] = _container.addElement<AnimatedElement>(
                    new AnimatedElement(ASSET.wrap_seq_anim,
                                         "",  
                                         _posOffset.x + 100f * _handle.scale + (tIndex * 90 * _handle.scale),
                                          _handle.y - 4.6f,
                                          -10,
                                          0f,
                                          0f,
                                          0f,
                                          _handle.scale,
                                          0f,
                                          0,
                                          0));
                _wrapAnims[tIndex].setSortingLayer("Particles", true);
            });
        }

        // Each strip fades over 1/9 second, after a delay proportional to its x across the stage.
        // A strip at half the stage width waits about 0.44 seconds.
        for(int i = 0; i < _traces.Count; i++)
        {
            _tween.tween(_traces[i], _END_ANIM_TIME * (1.0f/9.0f), new Dictionary<string, float>() { {"alpha" , 0} }, true, EASE.EASE, (_traces[i].x - _posOffset.x)/ ConstantsApp.STAGE_WIDTH * 0.8791208f * _END_ANIM_TIME);
        }
    }
}


/// <summary>
/// Same station with an out-and-back path; only path generation differs.
/// </summary>
class StationWrapAdv : StationWrap
{
    

    public StationWrapAdv(WMTweener pTween,
              ElementManager pElementManager,
              float pOffsetX,
              float pOffsetY,
              bool pTutorialBool) : base(pTween,
                                                                  pElementManager,
                                                                  pOffsetX,
                                                                  pOffsetY,
                                                                  pTutorialBool)
    {
    }
    public override void dispose()
    {    
        base.dispose();
    }

    /// <summary>
    /// The first loop matches the base zigzag. The second loop keeps alternating sides while
    /// stepping left from the right edge. Its first line is vertical, because the first loop's last
    /// p1 is the left margin plus _numHorizSegments widths, which is the right margin. There is no
    /// closing point, so there are 2 * (_numHorizSegments + 1) hit points; for example, 8 segments
    /// give 18 lines and 18 hit points.
    /// </summary>
    protected override void _generatePath()
    {
        int tHalf = 1 + _numHorizSegments;
        _lines = new Element[2 * tHalf];

        WMLine tLine = new WMLine(0,0, _posOffset.x + ConstantsApp.STAGE_WIDTH * ((1f - _boardWidthMult) / 2f), _posOffset.y + ConstantsApp.STAGE_CENTER_Y + _CENTER_Y_OFFSET + UnityEngine.Random.Range(_MIN_VERT_CROSSOVER, _MAX_VERT_CROSSOVER));
        bool tLineUp = false;
        bool firstPoint = true;

        for (int i = 0; i < tHalf; i++)
        {
            tLine.p0.toPoint(tLine.p1);
            tLine.p1.to(_posOffset.x + ConstantsApp.STAGE_WIDTH * ((1f - _boardWidthMult) / 2f) + (Mathf.Ceil(i) * _horizSegmentWidth) , tLine.p1.y, 0);
            if (tLineUp)
            {
                tLine.p1.y = _posOffset.y + ConstantsApp.STAGE_CENTER_Y + _CENTER_Y_OFFSET + UnityEngine.Random.Range(_MIN_VERT_CROSSOVER, _MAX_VERT_CROSSOVER);
            }
            else
            {
                tLine.p1.y = _posOffset.y + ConstantsApp.STAGE_CENTER_Y + _CENTER_Y_OFFSET - UnityEngine.Random.Range(_MIN_VERT_CROSSOVER, _MAX_VERT_CROSSOVER);
            }

            tLine.recalculate();

            _lines[i] = _container.addElement<Element>(new Element(ASSET.NONE, 
                                                              SPRITE.wrap_path_small, 
                                                              "Element",
                                                        0f,
                                                        0f,
                                                        0f,
                                                        0f,
                                                        0f,
                                                        0f,
                                                        1f,
                                                        0f,
                                                        0,
                                                        0, 
                                                              "Particles",
                                                        0));
            _lines[i].pos.to(tLine.centerX, tLine.centerY,-2); 
            _lines[i].scaleY = ((1f / _lines[i].spriteHeight) * tLine.length) * 1.12f;
            _lines[i].rotationZ = Mathf.Atan(tLine.slope) * WMMath.RAD_TO_DEG + 90;

            tLineUp = !tLineUp;

            int tNumberOfPoints = Mathf.RoundToInt(tLine.length / _HIT_POINT_SIZE / 2);

            SPRITE tAsset = SPRITE.wrap_path_joint;
            if(firstPoint)
            {
                firstPoint = false;
                tAsset = SPRITE.wrap_path_start;
            }

            
            _hitPointAssets.Add(new Element(ASSET.NONE, 
                                            tAsset, 
                                            "Element",
                                            tLine.p0.x + (tLine.p1.x - tLine.p0.x) / tNumberOfPoints * 0,
                                            tLine.p0.y + (tLine.p1.y - tLine.p0.y) / tNumberOfPoints * 0, 
                                            -5.0f,
                                            0f,
                                            0f,
                                            0.0f,
                                            4,
                                            0f,
                                            0,
                                            0, 
                                            "Particles",
                                            0));
            _container.addElement<Element>(_hitPointAssets[_hitPointAssets.Count - 1]);
            
            if(_hitPointAssets.Count == 1)
            {
                _hitPointAssets[_hitPointAssets.Count - 1].scale = 2;
            }
        }


        for (int i = tHalf; i < _lines.Length; i++)
        {
            tLine.p0.toPoint(tLine.p1);
            // x = right margin - (i - tHalf) * segment width. With a margin of 100, a stage of
            // 1000 and segments of 100, i = tHalf + 3 gives 600 plus the offset.
            tLine.p1.to((_posOffset.x + ConstantsApp.STAGE_WIDTH) - (ConstantsApp.STAGE_WIDTH * ((1f - _boardWidthMult) / 2f)) - (Mathf.Ceil(i - tHalf) * _horizSegmentWidth), tLine.p1.y, 0);
            if (tLineUp)
            {
                tLine.p1.y = _posOffset.y + ConstantsApp.STAGE_CENTER_Y + _CENTER_Y_OFFSET + UnityEngine.Random.Range(_MIN_VERT_CROSSOVER, _MAX_VERT_CROSSOVER);
            }
            else
            {
                tLine.p1.y = _posOffset.y + ConstantsApp.STAGE_CENTER_Y + _CENTER_Y_OFFSET - UnityEngine.Random.Range(_MIN_VERT_CROSSOVER, _MAX_VERT_CROSSOVER);
            }

            tLine.recalculate();

            _lines[i] = _container.addElement<Element>(new Element(ASSET.NONE, 
                                                              SPRITE.wrap_path_small, 
                                                              "Element",
                                                        0f,
                                                        0f,
                                                        0f,
                                                        0f,
                                                        0f,
                                                        0f,
                                                        1f,
                                                        0f,
                                                        0,
                                                        0, 
                                                              "Particles",
                                                        0));
            _lines[i].pos.to(tLine.centerX, tLine.centerY,-2); 
            _lines[i].scaleY = ((1f / _lines[i].spriteHeight) * tLine.length) * 1.12f;
            _lines[i].rotationZ = Mathf.Atan(tLine.slope) * WMMath.RAD_TO_DEG + 90;

            tLineUp = !tLineUp;

            int tNumberOfPoints = Mathf.RoundToInt(tLine.length / _HIT_POINT_SIZE / 2);

            SPRITE tAsset = SPRITE.wrap_path_joint;
            if(firstPoint)
            {
                firstPoint = false;
                tAsset = SPRITE.wrap_path_start;
            }

            
            _hitPointAssets.Add(new Element(ASSET.NONE, 
                                            tAsset, 
                                            "Element",
                                            tLine.p0.x + (tLine.p1.x - tLine.p0.x) / tNumberOfPoints * 0,
                                            tLine.p0.y + (tLine.p1.y - tLine.p0.y) / tNumberOfPoints * 0, 
                                            -5.0f,
                                            0f,
                                            0f,
                                            0.0f,
                                            4,
                                            0f,
                                            0,
                                            0, 
                                            "Particles",
                                            0));
            _container.addElement<Element>(_hitPointAssets[_hitPointAssets.Count - 1]);
            
            if(_hitPointAssets.Count == 1)
            {
                _hitPointAssets[_hitPointAssets.Count - 1].scale = 2;
            }
        }
        // Overwritten with the hit point count, which _stationComplete uses for its thresholds.
        // With 18 they are 14.7, 17.4 and 19.2 seconds. enable recomputes it from difficulty
        // before each generation.
        _numHorizSegments = _hitPointAssets.Count;
    }
}
