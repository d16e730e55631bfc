/*
 * Runs a timing minigame for quenching the current weapon. enable lays out a random row of move
 * prompts on a line through the central target bar, alternating left and right and spaced further
 * from the centre each time. update counts a prompt as missed once it has crossed past the bar.
 * onInput turns mouse presses, releases and vertical swipes into _doMove calls, which grade the
 * current prompt by its distance from the bar. Every judgment advances the shared _targetIndex
 * into _moveList, and judging the last prompt calls _stationComplete, which turns the WMCloud
 * progress counter into a 0–100 score. StationQuenchAdv adds left and right swipes with their own
 * particle effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ==============================================================================
// Quench
// ==============================================================================
class StationQuench : Station
{
	// ============================================================
	// PROPERTIES
	// ============================================================
	protected Element _bgCover;
	/// <summary>
	/// The bar prompts are judged against; its x and sprite width set the grading windows in
	/// _doMove and the late-miss test in update. It is created with alpha 0, so it is seen only
	/// while _flashBar fades it out.
	/// </summary>
	protected Element _target;
	protected Element _steam;
	protected Element _weapon;
	/// <summary>
	/// Prompts in layout order, and _targetIndex marks the next one to judge; _stationComplete
	/// swaps in an empty list so later input finds nothing to grade.
	/// </summary>
	protected List<Move> _moveList;
	/// <summary>
	/// Found among the steam element's children and, with the bubbles, started and stopped only by
	/// the completion callbacks in _tweenWeapon.
	/// </summary>
	protected ParticleSystem _steamParticles;
	protected ParticleElement _bubbleParticles;
	
	/// <summary>
	/// Result bursts that _doMoveParticles picks by grade and move type; green_hold is the one
	/// effect left looping, kept running while a tap is held.
	/// </summary>
	protected ParticleElement _particle_blue_good;
	protected ParticleElement _particle_blue_ok;
	protected ParticleElement _particle_green_good;
	protected ParticleElement _particle_green_ok;
	protected ParticleElement _particle_green_hold;
	protected ParticleElement _particle_red_good;
	protected ParticleElement _particle_red_ok;
	protected ParticleElement _particle_great;
	
	/// <summary>
	/// Number of random draws per run, not the final prompt count: each TAP_DOWN draw also adds a
	/// paired TAP_UP, so 3 taps among 8 draws give 11 prompts.
	/// </summary>
	protected int _NUM_MOVES = 8;
	/// <summary>
	/// Height of the line every prompt is placed on.
	/// </summary>
	protected float _TARGET_Y = ConstantsApp.STAGE_CENTER_Y + 50;
	
	/// <summary>
	/// Running distance from the centre for the next prompt; enable resets it and _addMove grows
	/// it, so each prompt sits further out than the last.
	/// </summary>
	protected float _moveX = 0;
	
	/// <summary>
	/// Index into _moveList of the prompt awaiting judgment; equal to the list count once every
	/// prompt is judged.
	/// </summary>
	protected int _targetIndex = 0;
	
	/// <summary>
	/// Set by _stationComplete so update stops judging after the run ends.
	/// </summary>
	protected bool _ending = false;
	/// <summary>
	/// True from mouse down to mouse up; swipes count only while it is set.
	/// </summary>
	protected bool _swiping = false;
	/// <summary>
	/// Also set on mouse down; a release that still leaves a TAP_UP pending while it is set counts
	/// as a miss.
	/// </summary>
	protected bool _holding = false;
	/// <summary>
	/// Which way _tweenWeapon moves the weapon next; it flips on every non-miss grade.
	/// </summary>
	protected bool _weaponDown = false;
	
	/// <summary>
	/// Feedback waiting to be emitted: _showGrade sets a flag and _emitFrames = 2, and update emits
	/// when the countdown reaches zero, the negative burst taking precedence.
	/// </summary>
	protected bool _emitPos = false;
	protected bool _emitNeg = false;
	protected int _emitFrames = 0;
	
	/// <summary>
	/// Set by StationQuenchAdv so this class's enable skips building the move list and leaves it to
	/// the subclass.
	/// </summary>
	protected bool _adv;
	
	// ============================================================
	// CONSTRUCTOR
	// ============================================================
	public StationQuench(
		WMTweener			pTween, 
		ElementManager		pElementManager, 
		float				pOffsetX,
		float				pOffsetY,
		bool				pTutorialBool
	)
		: base(
			pTween,
			pElementManager,
			pOffsetX,
			pOffsetY,
			pTutorialBool,
			false
		)
	{
		// Sword art is the default; any weapon type not listed below keeps it.
		ASSET weaponAsset = ASSET.forge_sword_base;
		switch(SaveData.savedGame.currWeapon.type)
		{
			case TYPE_WEAPON.SWORD:
				break;
			case TYPE_WEAPON.AXE:
				weaponAsset = ASSET.forge_axe_base;
				break;
			case TYPE_WEAPON.SPEAR:
				weaponAsset = ASSET.forge_spear_base;
				break;
		}
		
		_bg = _container.addElement<Element>(new Element (ASSET.NONE, SPRITE.bg_cool, "Element", _posOffset.x + ConstantsApp.STAGE_CENTER_X, _posOffset.y + ConstantsApp.STAGE_CENTER_Y, 0, 0, 0, 0, ConstantsApp.STAGE_WIDTH/1024f, 0, 0, 0, "Default", 1f));
		
		_bgCover = _container.addElement<Element>(new Element (ASSET.NONE, SPRITE.quench_bg_weapon_trough_bg_new, "Element", _posOffset.x + 3085.4f - 2457.95f, 548.8f, -0.5f, 0, 0, 0, ConstantsApp.STAGE_WIDTH/1024f, 0, 0, 0, "Default", 1f));
		_bgCover.addElement<Element>(new Element (ASSET.NONE, SPRITE.quench_bg_weapon_cover_new, "Element", 0, -0, -0.25f, 0, 0, 0, 1, 0, 0, 0, "Default", 1f));
		
		_steam = _container.addElement<Element>(new Element (ASSET.Crafting_Steam, SPRITE.NONE, "Element", _posOffset.x + 3075f - 2457.95f, 336, -10, 0, 0f, -16, 1f, 0, 0, 0, "Default", 1f));
		
		// Starts at rotation 359, the raised angle _tweenWeapon returns to.
		_weapon = _container.addElement<Element>(new Element (weaponAsset, SPRITE.NONE, "Element", _posOffset.x + 500, 250, -.7f, 0, 0f, 359, ConstantsApp.STAGE_WIDTH/1024f * 1.5f, 0, 0, 0, "Default", 1f));
		
		// Created with alpha 0, so the bar stays invisible until a grade flashes it.
		_target = _container.addElement<Element>(new Element (ASSET.NONE, SPRITE.quench_zone_bar, "Element", _posOffset.x + ConstantsApp.STAGE_CENTER_X, _TARGET_Y - 84, -1, 0, 0, 0, 1, 0, 0, 0, "Midground_8", 0f));
		
		_container.addElement<Element>(new Element (ASSET.NONE, SPRITE.quench_zone_bar_2, "Element", _posOffset.x + ConstantsApp.STAGE_CENTER_X, _TARGET_Y, -0.75f, 0, 0, 90, 1, 0, 0, 0, "Midground_8", 1f));
		
		ParticleElement ps;
		
		ps = _particle_blue_good = _container.addElement<ParticleElement>(new ParticleElement(ASSET.Quench_Blue_Good, SPRITE.NONE, string.Empty, 0, 0, 0, 0f, 0f, 0, 1, 0, 0, 0, "Default", 1f));
		// Each burst is stopped, set not to loop and simulated in world space, so one Play gives a
		// single burst whose particles stay where they were emitted.
		foreach(ParticleSystem p in ps.particles)
		{
			p.Stop();
			p.loop = false;
			p.simulationSpace = ParticleSystemSimulationSpace.World;
		}
		ps = _particle_blue_ok = _container.addElement<ParticleElement>(new ParticleElement(ASSET.Quench_Blue_OK, SPRITE.NONE, string.Empty, 0, 0, 0, 0f, 0f, 0, 1, 0, 0, 0, "Default", 1f));
		foreach(ParticleSystem p in ps.particles)
		{
			p.Stop();
			p.loop = false;
			p.simulationSpace = ParticleSystemSimulationSpace.World;
		}
		ps = _particle_green_good = _container.addElement<ParticleElement>(new ParticleElement(ASSET.Quench_Green_Good, SPRITE.NONE, string.Empty, 0, 0, 0, 0f, 0f, 0, 1, 0, 0, 0, "Default", 1f));
		foreach(ParticleSystem p in ps.particles)
		{
			p.Stop();
			p.loop = false;
			p.simulationSpace = ParticleSystemSimulationSpace.World;
		}
		ps = _particle_green_ok = _container.addElement<ParticleElement>(new ParticleElement(ASSET.Quench_Green_OK, SPRITE.NONE, string.Empty, 0, 0, 0, 0f, 0f, 0, 1, 0, 0, 0, "Default", 1f));
		foreach(ParticleSystem p in ps.particles)
		{
			p.Stop();
			p.loop = false;
			p.simulationSpace = ParticleSystemSimulationSpace.World;
		}
		// The hold effect keeps its loop setting and simulates in local space, so it runs
		// continuously and its particles follow the element.
		ps = _particle_green_hold = _container.addElement<ParticleElement>(new ParticleElement(ASSET.Quench_Green_Hold, SPRITE.NONE, string.Empty, 0, 0, 0, 0f, 0f, 0, 1, 0, 0, 0, "Default", 1f));
		foreach(ParticleSystem p in ps.particles)
		{
			p.Stop();
			p.simulationSpace = ParticleSystemSimulationSpace.Local;
		}
		ps = _particle_red_good = _container.addElement<ParticleElement>(new ParticleElement(ASSET.Quench_Red_Good, SPRITE.NONE, string.Empty, 0, 0, 0, 0f, 0f, 0, 1, 0, 0, 0, "Default", 1f));
		foreach(ParticleSystem p in ps.particles)
		{
			p.Stop();
			p.loop = false;
			p.simulationSpace = ParticleSystemSimulationSpace.World;
		}
		ps = _particle_red_ok = _container.addElement<ParticleElement>(new ParticleElement(ASSET.Quench_Red_OK, SPRITE.NONE, string.Empty, 0, 0, 0, 0f, 0f, 0, 1, 0, 0, 0, "Default", 1f));
		foreach(ParticleSystem p in ps.particles)
		{
			p.Stop();
			p.loop = false;
			p.simulationSpace = ParticleSystemSimulationSpace.World;
		}
		ps = _particle_great = _container.addElement<ParticleElement>(new ParticleElement(ASSET.Quench_Great, SPRITE.NONE, string.Empty, 0, 0, 0, 0f, 0f, 0, 1, 0, 0, 0, "Default", 1f));
		foreach(ParticleSystem p in ps.particles)
		{
			p.Stop();
			p.loop = false;
			p.simulationSpace = ParticleSystemSimulationSpace.World;
		}
		
		// The steam element wraps a single particle system, found here and stopped until the
		// weapon first goes down.
		_steamParticles = _steam.root.GetComponentInChildren<ParticleSystem>();
		_steamParticles.Stop();
		
		_bubbleParticles = _container.addElement<ParticleElement>(new ParticleElement(ASSET.Quench_water_bubble, SPRITE.NONE, string.Empty,  _posOffset.x + 3075f - 2457.95f + 96, 300, -150, 0, 0f, -16, 1f, 0, 0, 0, "Default", 1f));
		_bubbleParticles.Stop();
		
		// Zero emission rate leaves these feedback systems producing particles only through the
		// explicit Emit calls in update.
		foreach(ParticleSystem p in _feedbackPosOk.particles)
			p.emissionRate = 0;
		foreach(ParticleSystem p in _feedbackPosGood.particles)
			p.emissionRate = 0;
		foreach(ParticleSystem p in _feedbackPosPerfect.particles)
			p.emissionRate = 0;
		_feedbackNeg.particles[0].emissionRate = 0;
		
		UnityEngine.Debug.Log("quench offset " + _posOffset.x);
		// BG_OFFSET is static, so every Move sees the offset of the most recently constructed
		// quench station.
		Move.BG_OFFSET = _posOffset.x;
	}
	
	// ============================================================
	// DISPOSE
	// ============================================================
	public override void dispose()
	{
		// The base class disposes first, then the references held here are dropped.
		base.dispose();
		
		_bgCover = null;
		_target = null;
		_steam = null;
		_weapon = null;
		_moveList = null;
		_steamParticles = null;
		_bubbleParticles = null;

		_particle_blue_good = null;
		_particle_blue_ok = null;
		_particle_green_good = null;
		_particle_green_hold = null;
		_particle_green_ok = null;
		_particle_red_good = null;
		_particle_red_ok = null;
		_particle_great = null;
	}
	
	// ============================================================
	// ENABLE
	// ============================================================
	public override void enable()
	{	
		base.enable();
		// Returns when the station is inactive, or when the subclass builds its own list; its
		// fields are reset by its own enable.
		if(!_isActive || _adv)
			return;

		_targetIndex = 0;
		_ending = false;
		_holding = false;
		_swiping = false;
		
		// Each _addMove adds 400 to 600 to this, so the first prompt lands 700 to 900 from the
		// centre.
		_moveX = 300;
		
		// create move list
		_moveList = new List<Move>();
		// i counts down from 7 to 0 and each draw goes left when i is even, so the first prompt is
		// on the right and sides alternate from there.
		int i = _NUM_MOVES;
		
		while(i > 0)
		{
			i--;
			// p falls between 0 and 3: above 2 gives a tap-and-hold, above 1 a swipe up, otherwise
			// a swipe down.
			float p = WMCloud.instance.random.getRandomFloat(0, 1, string.Empty) * 3;
			UnityEngine.Debug.Log(p);
			if(p > 2)
				_addMove(MOVE_TYPE.TAP_DOWN, i%2 == 0);
			else if(p > 1)
				_addMove(MOVE_TYPE.SWIPE_UP, i%2 == 0);
			else
				_addMove(MOVE_TYPE.SWIPE_DOWN, i%2 == 0);
		}
		
		// Puts the bar back in the container and on its Midground_8 layer at the start of every
		// run.
		_container.addElement<Element>(_target);
		_target.setSortingLayer("Midground_8");
		
		_scoreUnit = 0;
		
		// Each prompt can earn at most 2 points (perfect), so the maximum is twice the prompt
		// count, e.g. 11 prompts give 22.
		WMCloud.instance.setInt(CLOUD.INT_PROGRESS_MAX, _moveList.Count * 2);
		WMCloud.instance.setInt(CLOUD.INT_PROGRESS, 0);
	}
	
	// ============================================================
	// DISABLE
	// ============================================================
	public override void disable()
	{
		base.disable();
	}
	
	// ============================================================
	// COMPLETE
	// ============================================================
	protected override void _stationComplete()
	{
		// Nothing happens for an inactive station, so completion cannot run twice after the
		// station is switched off.
		if(!_isActive)
			return;
		
		// Setting _ending before anything else stops update from judging further prompts.
		_ending = true;
		
		// Prompts still showing are hidden, then the list is replaced by an empty one so _doMove
		// returns at once for any later input.
		foreach(Move m in _moveList)
			m.alpha = 0;
		
		_moveList = new List<Move>();
		
		UnityEngine.Debug.Log((float)WMCloud.instance.getInt(CLOUD.INT_PROGRESS) / (float)WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX) + " " + WMCloud.instance.getInt(CLOUD.INT_PROGRESS) + " " + WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX));
		// Score is the share of possible points won: with a maximum of 16 and progress 12 it is
		// 75.
		float s = ((float)WMCloud.instance.getInt(CLOUD.INT_PROGRESS) / (float)WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX)) * 100;
		UnityEngine.Debug.Log("Quench score: " + s);
		_score = s;
		_scoreUnit = WMCloud.instance.getInt(CLOUD.INT_PROGRESS);
		_scoreUnitType = SCORE_UNIT_TYPE.HITS;
		
		// Thresholds are 30%, 60% and 90% of the maximum, rounded up: a maximum of 16 gives 5, 10
		// and 15.
		WMCloud.instance.setFloat(CLOUD.FLOAT_LOW_UNIT_REQ, Mathf.Ceil(WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX) * 0.3f));
		WMCloud.instance.setFloat(CLOUD.FLOAT_MED_UNIT_REQ, Mathf.Ceil(WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX) * 0.6f));
		WMCloud.instance.setFloat(CLOUD.FLOAT_HIGH_UNIT_REQ, Mathf.Ceil(WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX) * 0.9f));

		// The base completion runs only after score and thresholds are stored.
		base._stationComplete();
	}
	
	// ============================================================
	// CREATE TUTORIAL
	// ============================================================
	protected override void _createTutorial()
	{
	}
	
	// ============================================================
	// UPDATE
	// ============================================================
	public override void update(float dt)
	{
		base.update(dt);
		
		if(!_isActive)
			return;
		
		// Stops once every prompt is judged or the run is ending, which also keeps the index
		// checks below inside the list.
		if(_targetIndex == _moveList.Count || _ending)
			return;
		
		//Check lag
		if(!_moveList[_targetIndex].isLeft && _moveList[_targetIndex].pos.x < _target.pos.x - _moveList[_targetIndex].spriteWidth * 0.25 || 
			_moveList[_targetIndex].isLeft && _moveList[_targetIndex].pos.x > _target.pos.x + _moveList[_targetIndex].spriteWidth * 0.25)
		{
			// A prompt that started on the right is late once it has moved left of the bar by over
			// a quarter of its own width, and one from the left once it is that far right; it
			// counts as a miss and the index advances.
			_showGrade(GRADE.MISS);
			_targetIndex++;
		}
		
		// A late miss on the last prompt ends the run here, since no input will arrive to do it.
		if(_targetIndex == _moveList.Count)
			_stationComplete();
		
		// Counts down the frames set by _showGrade; the burst fires on the update where the count
		// reaches zero.
		if(_emitFrames > 0)
		{
			_emitFrames--;
			if(_emitFrames == 0)
			{
				if(_emitNeg)
				{
					_emitNeg = false;
					_feedbackNeg.particles[0].Emit(10);
				}
				else if(_emitPos)
				{
					_emitPos = false;
					foreach(ParticleSystem p in _feedbackPosPerfect.particles)
						p.Emit(10);
				}
			}
		}
	}
	
	// ============================================================
	// SHOW GRADE
	// ============================================================
	protected void _showGrade(GRADE pGrade)
	{
		// Miss flashes red and sets up the negative burst, good and perfect flash green shades and
		// set up the positive burst; the GOOD case also queues the perfect burst.
		switch(pGrade)
		{
			case GRADE.MISS:
				_flashBar(false, false);
				_doMiss();
				_emitNeg = true;
				break;
			case GRADE.GOOD:
				_flashBar(true, false);
				_emitPos = true;
				break;
			case GRADE.PERFECT:
				_flashBar(true, true);
				_emitPos = true;
				break;
		}
		
		// Feedback is placed at the current prompt, so this must run before the caller advances
		// _targetIndex.
		if(_moveList != null && _moveList.Count > _targetIndex)
		{
			_feedbackPosOk.pos.toPoint(_moveList[_targetIndex].pos);
			_feedbackPosGood.pos.toPoint(_moveList[_targetIndex].pos);
			_feedbackPosPerfect.pos.toPoint(_moveList[_targetIndex].pos);
			// x is snapped to the stage centre, where the bar sits, leaving the prompt's y.
			_feedbackPosOk.x = _posOffset.x + ConstantsApp.STAGE_CENTER_X;
			_feedbackPosGood.x = _posOffset.x + ConstantsApp.STAGE_CENTER_X;
			_feedbackPosPerfect.x = _posOffset.x + ConstantsApp.STAGE_CENTER_X;
			_feedbackNeg.pos.toPoint(_moveList[_targetIndex].pos);
			_feedbackNeg.x = _posOffset.x + ConstantsApp.STAGE_CENTER_X;
			// Two update calls pass before the queued burst is emitted.
			_emitFrames = 2;
		}
		
		// Only a hit moves the weapon, so it alternates down and up with successive hits.
		if(pGrade != GRADE.MISS)
			_tweenWeapon();
	}
	
	// ============================================================
	// FLASH BAR
	// ============================================================
	protected void _flashBar(bool good, bool perfect)
	{
		// Stopping any running fade first lets a new grade restart the flash from full alpha.
		_tween.stop(_target);
		if(good)
		{
			if(perfect)
				_target.setColor(0.65f, 1, 0.65f, 1);
			else
				_target.setColor(0.25f, 0.75f, 0.25f, 1);
		}
		else
		{
			_target.setColor(0.75f, 0.25f, 0.25f, 1);
		}
		// The colour is set at full alpha and fades to 0 over half a second, so the bar is seen
		// only briefly after each grade.
		_tween.tween(_target, 0.5f, new Dictionary<string,float>{
			{"alpha", 0}
		}, true, EASE.EASE_IN);
	}
	
	// ============================================================
	// DO MISS
	// ============================================================
	protected void _doMiss()
	{
		// A missed TAP_DOWN also dims its TAP_UP, which _addMove always places straight after it,
		// and advances once here; the caller advances again, so both halves of the pair are used
		// up.
		switch(_moveList[_targetIndex].type)
		{
			case MOVE_TYPE.TAP_DOWN:
				_moveList[_targetIndex + 1].alpha = 0.2f;
				_moveList[_targetIndex].alpha = 0.2f;
				_targetIndex++;
				break;
			case MOVE_TYPE.TAP_UP:
				break;
		}
		// Any hold effect still running is stopped after a miss.
		foreach(ParticleSystem p in _particle_green_hold.particles)
		{
			p.enableEmission = false;
			p.Stop();
		}
	}
	
	// ============================================================
	// ADD EVENT LISTENERS
	// ============================================================
	protected override void _addEventListeners()
	{
		base._addEventListeners();
	}
	
	// ============================================================
	// REMOVE EVENT LISTENERS
	// ============================================================
	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
	}
	
	// ============================================================
	// ADD MOVE
	// ============================================================
	protected Move _addMove(MOVE_TYPE pMoveType, bool pLeft, Move pPairing = null)
	{
		// Each step adds 400 plus up to 200 more, giving random spacing between neighbouring
		// prompts.
		_moveX += 400 + WMCloud.instance.random.getRandomFloat(0, 1, string.Empty) * 200;
		
		SPRITE sprite = SPRITE.NONE;
		switch(pMoveType)
		{
			case MOVE_TYPE.SWIPE_UP:
				sprite = SPRITE.quench_button_swipe_up;
				break;
			case MOVE_TYPE.SWIPE_DOWN:
				sprite = SPRITE.quench_button_swipe_down;
				break;
			case MOVE_TYPE.SWIPE_RIGHT:
				sprite = SPRITE.quench_button_swipe_right;
				break;
			case MOVE_TYPE.SWIPE_LEFT:
				sprite = SPRITE.quench_button_swipe_left;
				break;
			case MOVE_TYPE.TAP_UP:
				sprite = SPRITE.quench_button_tap;
				break;
			case MOVE_TYPE.TAP_DOWN:
				sprite = SPRITE.quench_button_tap;
				break;
		}
		// The sign of x puts the prompt left or right of centre; a TAP_UP gets its TAP_DOWN as its
		// pairing.
		Move m = new Move(pMoveType, "", pPairing, sprite, _moveX * (pLeft ? -1 : 1), _TARGET_Y, -1.5f);
		_container.addElement<Move>(m);
		_moveList.Add(m);
		
		if(pMoveType == MOVE_TYPE.TAP_DOWN)
		{
			// The recursive call adds the matching TAP_UP right after this prompt, one step
			// further out, and links it back to this TAP_DOWN.
			m.SetPairing(_addMove(MOVE_TYPE.TAP_UP, pLeft, m));
		}
		
		m.setSortingLayer("Particles");
		return m;
	}
	
	// ============================================================
	// ON INPUT
	// ============================================================
	public override void onInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		base.onInput(pInput, pPhase, pPointer);
		if(!_isActive)
			return;
		
		if(object.ReferenceEquals(_moveList, null))
		{
			return;
		}
		
		// Vertical swipes are graded only during the MOVE phase of a press that is still down.
		switch(pPointer.swipe)
		{
			case POINTER_SWIPE.UP:
				switch(pPhase)
				{
					case INPUT_PHASE.MOVE:
						if(_swiping)
							_doMove(MOVE_TYPE.SWIPE_UP);
						break;
				}
				break;
			case POINTER_SWIPE.DOWN:
				switch(pPhase)
				{
					case INPUT_PHASE.MOVE:
						if(_swiping)
							_doMove(MOVE_TYPE.SWIPE_DOWN);
						break;
				}
				break;
		}
		
		switch(pInput)
		{
			case INPUT_TYPE.MOUSE:
				switch(pPhase)
				{
					case INPUT_PHASE.UP:
						_swiping = false;
						// A release is first offered to _doMove as a TAP_UP.
						_doMove(MOVE_TYPE.TAP_UP);
						// If a TAP_UP is still pending after that, the release came outside its
						// window, so it is marked missed and skipped; this can end the run.
						if(_targetIndex < _moveList.Count && _holding && _moveList[_targetIndex].type == MOVE_TYPE.TAP_UP)
						{
							_showGrade(GRADE.MISS);
							_moveList[_targetIndex].alpha = 0.2f;
							_targetIndex++;
							if(_targetIndex == _moveList.Count)
								_stationComplete();
						}
						_holding = false;
						// Every release stops the hold effect, whatever was graded.
						_stopHoldParticles();
						break;
					case INPUT_PHASE.DOWN:
						// A press starts both swipe tracking and holding, and is offered as a
						// TAP_DOWN.
						_swiping = true;
						_holding = true;
						_doMove(MOVE_TYPE.TAP_DOWN);
						break;
				}
				break;
		}
	}
	
	// ============================================================
	// DO MOVE
	// ============================================================
	protected virtual void _doMove(MOVE_TYPE pMove)
	{
		// Nothing is left to judge once the index reaches the end of the list.
		if(_targetIndex >= _moveList.Count)
			return;
		
		// Only horizontal distance matters, since every prompt shares the bar's y.
		float d = Mathf.Abs(_moveList[_targetIndex].pos.x - _target.pos.x);
		
		// Input is ignored while the prompt is more than 100 units away, so early input costs
		// nothing.
		if(d > 100)
			return;
		
		if(pMove == _moveList[_targetIndex].type)
		{
			// For a bar 200 wide, a match within 60 is perfect (2 points), within 80 good (1
			// point), and from 80 to 100 a miss.
			if(d < _target.spriteWidth * 0.3)
			{
				_showGrade(GRADE.PERFECT);
				// Grade and particles both read the current prompt, so they must run before the
				// index advances below.
				_doMoveParticles(GRADE.PERFECT);
				WMCloud.instance.modifyInt(CLOUD.INT_PROGRESS, 2);
			}
			else if(d < _target.spriteWidth * 0.4)
			{
				_showGrade(GRADE.GOOD);
				_doMoveParticles(GRADE.GOOD);
				WMCloud.instance.modifyInt(CLOUD.INT_PROGRESS, 1);
			}
			else
			{
				_showGrade(GRADE.MISS);
			}
		}
		else
		{
			// A press that doesn't match is ignored, because every swipe begins with a press; any
			// other wrong move is a miss.
			if(pMove == MOVE_TYPE.TAP_DOWN)
				return;
			else
				_showGrade(GRADE.MISS);
		}
		
		// Every judged prompt is dimmed and the index moves on; judging the last one completes the
		// station.
		_moveList[_targetIndex].alpha = 0.2f;
		
		_targetIndex++;
		if(_targetIndex == _moveList.Count)
			_stationComplete();
		
		UnityEngine.Debug.Log("Move: " + pMove.ToString());
	}
	
	// ============================================================
	// DO MOVE PARTICLES
	// ============================================================
	protected virtual void _doMoveParticles(GRADE pGrade)
	{
		// Plays the effect at the prompt for its type; misses play nothing.
		switch(pGrade)
		{
			case GRADE.PERFECT:
				switch(_moveList[_targetIndex].type)
				{
					case MOVE_TYPE.SWIPE_DOWN:
						_particle_blue_good.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_blue_good.particles)
							p.Play();
						break;
					case MOVE_TYPE.SWIPE_UP:
						_particle_red_good.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_red_good.particles)
							p.Play();
						break;
					// A hit TAP_DOWN starts the looping hold effect at the prompt, and its TAP_UP
					// stops it.
					case MOVE_TYPE.TAP_DOWN:
						_particle_green_hold.pos.toPoint(_moveList[_targetIndex].pos);
						_startHoldParticles();
						_particle_green_good.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_green_good.particles)
							p.Play();
						break;
					case MOVE_TYPE.TAP_UP:
						_particle_green_good.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_green_good.particles)
							p.Play();
						_stopHoldParticles();
						break;
				}
				break;
			case GRADE.GOOD:
				switch(_moveList[_targetIndex].type)
				{
					case MOVE_TYPE.SWIPE_DOWN:
						_particle_blue_ok.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_blue_ok.particles)
							p.Play();
						break;
					case MOVE_TYPE.SWIPE_UP:
						_particle_red_ok.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_red_ok.particles)
							p.Play();
						break;
					case MOVE_TYPE.TAP_DOWN:
						_particle_green_hold.pos.toPoint(_moveList[_targetIndex].pos);
						_startHoldParticles();
						_particle_green_ok.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_green_ok.particles)
							p.Play();
						break;
					case MOVE_TYPE.TAP_UP:
						_particle_green_ok.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_green_ok.particles)
							p.Play();
						_stopHoldParticles();
						break;
				}
				break;
			case GRADE.MISS:
				break;
		}
	}
	
	// ============================================================
	// STOP HOLD PARTICLES
	// ============================================================
	protected void _stopHoldParticles()
	{
		UnityEngine.Debug.Log("Stop hold");
		// Deactivating the systems' GameObjects hides the hold effect completely until
		// _startHoldParticles runs.
		foreach(ParticleSystem p in _particle_green_hold.particles)
		{
			p.enableEmission = false;
			p.Stop();
			p.gameObject.SetActive(false);
		}
	}
	
	// ============================================================
	// START HOLD PARTICLES
	// ============================================================
	protected void _startHoldParticles()
	{
		UnityEngine.Debug.Log("Start hold");
		foreach(ParticleSystem p in _particle_green_hold.particles)
		{
			// The GameObject is switched back on before Play, because Unity does not play particle
			// systems on an inactive object.
			p.gameObject.SetActive(true);
			p.enableEmission = true;
			p.Play();
		}
	}
	
	// ============================================================
	// TWEEN WEAPON
	// ============================================================
	protected void _tweenWeapon()
	{
		// Going down rotates from 359 to 395; when that finishes, steam, bubbles and a quench
		// sound start, with the sound's last argument randomized between 0.85 and 1.15.
		if(!_weaponDown)
		{
			_tween.tween(_weapon, 0.2f, new Dictionary<string,float>{
				{"rotationZ", 395}
			}, true, EASE.EASE).onComplete(delegate(){_steamParticles.Play(); _bubbleParticles.Play();
			WMCloud.instance.sound.playClip(SOUND.Ilmarinen_quench_slow, 1, true, false, false, 0.85f + UnityEngine.Random.value * 0.3f);});
		}
		else if(_weaponDown == true)
		{
			// Going up rotates back to 359; when that finishes, the effects stop and an ending
			// sound plays, with its last argument between 0.8 and 1.0.
			_tween.tween(_weapon, 0.2f, new Dictionary<string,float>{
				{"rotationZ", 359}
			}, true, EASE.EASE).onComplete(delegate(){_steamParticles.Stop();_bubbleParticles.Stop();
			WMCloud.instance.sound.playClip(SOUND.maa_sfx_steambubbles_ending, 0.55f, true, false, false, 0.8f + UnityEngine.Random.value * 0.2f);});
		}
		// The flag flips at once, so a hit that lands while a tween is running already moves the
		// other way.
		_weaponDown = !_weaponDown;
	}
}


// ==============================================================================
// Quench Adv
// ==============================================================================
class StationQuenchAdv : StationQuench
{
	// ============================================
	// PROPERTIES
	// ============================================
	protected ParticleElement _particle_purple_good;
	/// <summary>
	/// Effects for right (purple) and left (yellow) swipes, used for both good and perfect hits.
	/// </summary>
	protected ParticleElement _particle_yellow_good;
	
	// ============================================================
	// CONSTRUCTOR
	// ============================================================
	public StationQuenchAdv(
		WMTweener			pTween, 
		ElementManager		pElementManager, 
		float				pOffsetX,
		float				pOffsetY,
		bool				pTutorialBool
	)
		: base(
			pTween,
			pElementManager,
			pOffsetX,
			pOffsetY,
			pTutorialBool
		)
	{	
		// Set after the base constructor has run; the base enable checks it only later, to skip
		// its own list building.
		_adv = true;
		
		ParticleElement ps;
		
		ps = _particle_purple_good = _container.addElement<ParticleElement>(new ParticleElement(ASSET.Quench_Purple_Good, SPRITE.NONE, string.Empty, 0, 0, 0, 0f, 0f, 0, 1, 0, 0, 0, "Default", 1f));
		foreach(ParticleSystem p in ps.particles)
		{
			p.Stop();
			p.loop = false;
			p.simulationSpace = ParticleSystemSimulationSpace.World;
		}
		ps = _particle_yellow_good = _container.addElement<ParticleElement>(new ParticleElement(ASSET.Quench_Yellow_Good, SPRITE.NONE, string.Empty, 0, 0, 0, 0f, 0f, 0, 1, 0, 0, 0, "Default", 1f));
		foreach(ParticleSystem p in ps.particles)
		{
			p.Stop();
			p.loop = false;
			p.simulationSpace = ParticleSystemSimulationSpace.World;
		}
	}
	
	// ============================================================
	// DISPOSE
	// ============================================================
	public override void dispose()
	{
		base.dispose();
		
		_particle_purple_good = null;
		_particle_yellow_good = null;
	}
	
	// ============================================================
	// ENABLE
	// ============================================================
	public override void enable()
	{	
		// The base enable does the shared station activation but returns early because _adv is
		// set, so the run's setup is done again here.
		base.enable();
		if(!_isActive)
			return;

		_targetIndex = 0;
		_ending = false;
		_holding = false;
		_swiping = false;
		
		_moveX = 300;
		
		// create move list
		_moveList = new List<Move>();
		int i = _NUM_MOVES;
		
		while(i > 0)
		{
			i--;
			// Each draw maps onto one of five move types, now including horizontal swipes.
			int p = WMCloud.instance.random.getRandomInt(0, 4, string.Empty);
			switch(p)
			{
				case 0:
					_addMove(MOVE_TYPE.TAP_DOWN, i%2 == 0);
					break;
				case 1:
					_addMove(MOVE_TYPE.SWIPE_UP, i%2 == 0);
					break;
				case 2:
					_addMove(MOVE_TYPE.SWIPE_DOWN, i%2 == 0);
					break;
				case 3:
					_addMove(MOVE_TYPE.SWIPE_LEFT, i%2 == 0);
					break;
				case 4:
					_addMove(MOVE_TYPE.SWIPE_RIGHT, i%2 == 0);
					break;
			}
		}
		
		_container.addElement<Element>(_target);
		_target.setSortingLayer("Midground_8");
		
		_scoreUnit = 0;
		
		WMCloud.instance.setInt(CLOUD.INT_PROGRESS_MAX, _moveList.Count * 2);
		WMCloud.instance.setInt(CLOUD.INT_PROGRESS, 0);
	}
	
	// ============================================================
	// ON INPUT
	// ============================================================
	public override void onInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// The base handles presses, releases and vertical swipes; only left and right swipes are
		// added here, under the same MOVE phase and held-press rules.
		base.onInput(pInput, pPhase, pPointer);
		if(!_isActive)
			return;
		
		if(object.ReferenceEquals(_moveList, null))
		{
			return;
		}
		
		switch(pPointer.swipe)
		{
			case POINTER_SWIPE.RIGHT:
				switch(pPhase)
				{
					case INPUT_PHASE.MOVE:
						if(_swiping)
							_doMove(MOVE_TYPE.SWIPE_RIGHT);
						break;
				}
				break;
			case POINTER_SWIPE.LEFT:
				switch(pPhase)
				{
					case INPUT_PHASE.MOVE:
						if(_swiping)
							_doMove(MOVE_TYPE.SWIPE_LEFT);
						break;
				}
				break;
		}
	}
	
	// ============================================================
	// DO MOVE PARTICLES
	// ============================================================
	protected override void _doMoveParticles(GRADE pGrade)
	{
		// The base plays effects for the four shared move types; this adds the two horizontal
		// swipes.
		base._doMoveParticles(pGrade);
		switch(pGrade)
		{
			case GRADE.PERFECT:
				switch(_moveList[_targetIndex].type)
				{
					case MOVE_TYPE.SWIPE_RIGHT:
						_particle_purple_good.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_purple_good.particles)
							p.Play();
						break;
					case MOVE_TYPE.SWIPE_LEFT:
						_particle_yellow_good.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_yellow_good.particles)
							p.Play();
						break;
				}
				break;
			case GRADE.GOOD:
				switch(_moveList[_targetIndex].type)
				{
					case MOVE_TYPE.SWIPE_RIGHT:
						_particle_purple_good.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_purple_good.particles)
							p.Play();
						break;
					case MOVE_TYPE.SWIPE_LEFT:
						_particle_yellow_good.pos.toPoint(_moveList[_targetIndex].pos);
						foreach(ParticleSystem p in _particle_yellow_good.particles)
							p.Play();
						break;
				}
				break;
		}
	}
}
