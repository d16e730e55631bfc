/*
 * Runs one side-scrolling fight level. _initWorld builds the player, camera, scenery, enemies,
 * destructibles and falling arrows from the level XML. Each update then derives a slowed or
 * sped-up dt from the time state, moves the player along x, prunes and reveals elements, and
 * resolves attacks and collisions. Three state machines share fields and interlock: fight state
 * (LOADING, START, GAMEPLAY, WIN, LOSE), time state (NORMAL, PAUSED, SLOW_ALL, SLOW_ENEMY), and a
 * QTE sequence started by elite and boss enemies. Player actions, counters, QTE results, nukes and
 * tutorial pauses arrive as dispatcher events, many raised from _onEventInput, and their handlers
 * change the speed, combo and tutorial state that update reads. Level-wide values such as health,
 * combo and distance live in WMCloud.instance and SaveData.savedGame rather than in fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

using Soomla.Store;

/// <summary>
/// Values such as health, combo count, distance and the world and level index are read and written
/// through WMCloud.instance rather than held in fields. The code reads them back at each use, so a
/// change made anywhere shows up on the next read here.
/// </summary>
public class WorldFighting : World
{
    /// <summary>
    /// NONE means no elite fight is running. BEGIN_QTE halts and zooms in. WAIT_INPUT poses the
    /// enemy and slows time for the prompts. EXECUTE_INPUT plays the results one step per finished
    /// attack animation. FINISH_QTE restores running and switches back to NONE within the same
    /// call, so FINISH_QTE is never left as the stored state.
    /// </summary>
    private enum QTE_STATE { NONE, BEGIN_QTE, WAIT_INPUT, EXECUTE_INPUT, FINISH_QTE }
    
    //
    // CONSTANTS

    private const float _SLOW_START = 0.001f;
    /// <summary>
    /// Divides both the scaled dt and Time.timeScale in SLOW_ENEMY. The same 6 is written to the
    /// player's moveSpeed when an attack is input in that state. Example at dt 0.016: 0.016 × 1.075
    /// / 6 ≈ 0.00287 seconds of game time per frame.
    /// </summary>
    private const float _SLOW_ENEMY_TIME = 6f;
    /// <summary>
    /// Default length of a tutorial slow-down and of the lockout before tutorial input counts.
    /// _createPlayer also uses it as the 1.25 multiplier on weapon particle emission.
    /// </summary>
    private const float _TUTORIAL_WAIT_TIMER = 1.25f;
    
    //
    // FIELDS
    
    private float
        _averageDT;
    
    /// <summary>
    /// Assigned only at the end of _setFightState, so each case in that switch still sees the
    /// previous state.
    /// </summary>
    private STATE_FIGHT _fightState;
    /// <summary>
    /// Chosen through _setTimeState and read by _updateSlomo every frame to scale dt and
    /// Time.timeScale.
    /// </summary>
    private STATE_TIME _timeState;
    
    /// <summary>
    /// _stableCameraPos is the camera target before shake is added; zoom, rebound and drift all
    /// write into it. _cameraDrift holds the running phase for the cosine and sine sway.
    /// _inputPoint is the last pointer position projected to z 0.
    /// </summary>
    private WMPoint
        _stableCameraPos,
        _cameraDrift,
        _inputPoint;


    /// <summary>
    /// All values are real seconds from Time.realtimeSinceStartup. _startTime is set on input
    /// unlock. _pauseTime is stamped whenever the current level time is calculated.
    /// _totalTimePaused is subtracted from every level-time result.
    /// </summary>
    private float _startTime, _endTime, _pauseTime, _totalTimePaused;
    
    // level
    private string _levelID;

    /// <summary>
    /// Root object named "World"; _createLevel activates only the child whose name matches
    /// _levelID.
    /// </summary>
    private GameObject _levelBG;
    /// <summary>
    /// Objects tagged MoveEffects. Their particle startSpeed is 0 during the run-in and the end
    /// states, and set to the negative run speed in GAMEPLAY.
    /// </summary>
    private GameObject[] _effectsMoving;
    /// <summary>
    /// Full-screen sprite parented to the camera and kept at alpha 0. Flashes set its color and
    /// alpha, then tween alpha back to 0.
    /// </summary>
    private Element _flashBG;

    // player
    private Player _player;
    /// <summary>
    /// Every object tagged Weapon; only the first one is used as the parent of the weapon model.
    /// </summary>
    private GameObject[] _weapons;
    
    // enemies
    private List<Enemy> _enemies;
    /// <summary>
    /// Recomputed every gameplay frame by _checkPlayerHitbox; null whenever no living enemy lies
    /// ahead of the player.
    /// </summary>
    private Enemy _closestEnemy;
    /// <summary>
    /// The enemy whose counterattack put time into SLOW_ENEMY. _updateSlomo returns time to NORMAL
    /// as soon as this stops being _closestEnemy.
    /// </summary>
    private Enemy _slowEnemy;
    /// <summary>
    /// True when the level's final enemy is an elite or boss. Winning then comes from defeating
    /// that enemy instead of from reaching the distance limit.
    /// </summary>
    private bool _lastIsElite;
    /// <summary>
    /// Makes the taunt, and for a boss the music change, play once per encounter; cleared again in
    /// FINISH_QTE.
    /// </summary>
    private bool _bossEncountered;
	
	// qte
	private Elite _qteEnemy;
	/// <summary>
	/// Round counter within one QTE. BEGIN_QTE sets it to -1, so the first WAIT_INPUT raises it to
	/// 0.
	/// </summary>
	private int _qteAttackNum;
	/// <summary>
	/// Copied from the "pass" value of ELITE_QTE_END; false sends EXECUTE_INPUT down the
	/// enemy-strikes path.
	/// </summary>
	private bool _qtePassed;
	/// <summary>
	/// Per-prompt results from ELITE_QTE_END. Index 0 drives the player's strike, and all entries
	/// are drawn as markers by _doAttackHitEffects.
	/// </summary>
	private List<QTEResultData> _qteResults;
	/// <summary>
	/// Reset to -1 by _endEliteQTE and raised by each EXECUTE_INPUT. Values of 0 or below mean the
	/// round's first step; higher values move on to the next round.
	/// </summary>
	private int _qteResultIndex;
	/// <summary>
	/// Current QTE step. Gameplay input, counters and several combo rules check that it is NONE
	/// before acting.
	/// </summary>
	private QTE_STATE _qteState;
	/// <summary>
	/// Set by QTE_ATTACK_COMPLETE and polled in update. Each EXECUTE_INPUT clears it before
	/// starting the next animation.
	/// </summary>
	private bool _qteAttackFinished;
	
    // destructible
    private List<Destructible> _destructibles;
    /// <summary>
    /// Nearest living destructible ahead, refreshed in _checkPlayerHitbox and _attackHit.
    /// </summary>
    private Destructible _closestDestructible;

    // falling arrows
    private List<FallingArrow> _fallingArrows;
    /// <summary>
    /// Nearest living falling arrow ahead. The arrow rise, fall and warning loop only runs while
    /// this is non-null.
    /// </summary>
    private FallingArrow _closestFallingArrow;

    // particles
    private List<Element> _particleEffects;
    /// <summary>
    /// HIT particles spawned through _spawnParticle. SLOW_ALL raises their animation speed to 700.
    /// Entries that are null, destroyed or flagged for deletion are dropped at the start of each
    /// update.
    /// </summary>
    private List<Element> _ignoreSlomos;
    /// <summary>
    /// Particle element created by _doNuke. Its position is pinned to the player while the nuke is
    /// active, and its emitters are stopped when the nuke ends.
    /// </summary>
    private ParticleElement _nukeParticles;
    private float _nukeTimer;

    /// <summary>
    /// _speed is the player's run speed in x units per second of scaled time. _speedPauseTimer
    /// holds the speed ramp off until it runs out. _slowTimer is the SLOW_ALL time left. _slowMag
    /// is the time multiplier used by PAUSED and SLOW_ALL.
    /// </summary>
    private float
        _speed,
        _speedPauseTimer,
        _slowTimer,
        _slowMag;
    /// <summary>
    /// Becomes true 0.25 seconds after a nuke is triggered. It goes false when the hit budget runs
    /// out or the level is won.
    /// </summary>
    private bool
        _nukeActive;

    /// <summary>
    /// Armed on pointer press and disarmed when a swipe fires or the press ends, so one press
    /// yields at most one swipe attack.
    /// </summary>
    private bool _swiping;
    /// <summary>
    /// Seconds left after WIN or LOSE before the result flags are written; counts down with scaled
    /// dt.
    /// </summary>
    private float _endGameTimer;

    /// <summary>
    /// Tutorial being shown. It is set only after the help-pause delay and cleared by _endTutorial.
    /// The input handlers use it to reject inputs that do not match the prompt.
    /// </summary>
    private TUTORIAL _currentTutorial;
    /// <summary>
    /// Time before input may complete a paused tutorial. It counts down with raw dt in update,
    /// which also resets the player's attack timer when it crosses zero.
    /// </summary>
    private float _tutorialWaitTimer;
    /// <summary>
    /// Set when a counter tutorial is answered. While set, _counterEnd raises the follow-up
    /// ATTACK_2 help pause, _helpPause almost skips the slow-down, and nukes and tutorial triggers
    /// are held off. A successful counter clears it.
    /// </summary>
    private bool _flagIsTutCountering;

    /// <summary>
    /// Seconds of shake left. While above zero, _updateCamera adds _cameraShakeFlat and
    /// _cameraShakeMult offsets; shake callers tween both points to zero over the same span so the
    /// shake fades out.
    /// </summary>
    private float _timerShake;
    private WMPoint 
        _cameraShakeFlat,
        _cameraShakeMult;
        
    //
    // OVERRIDES

    // constants
    private float
        _SPEED_PAUSE_ATTACK = 0.2f,
        _SPEED_START = 370f,
        _SPEED_RUN = 370f,
        _SPEED_PLAYER_SLOWMO = 150f,
        _PLAYER_OFFSET = 250f,
        _REBOUND_SMALL = -250f,
        _REBOUND_LARGE = -500f,
        _TIME_BASE = 1.075f,
        _PLAYER_SPEED_BASE = 1f,
        _END_GAME_TIMER = 3.5f,
        _CAMERA_START_Y = -155f,
        _CAMERA_START_Z = -380f;
    /// <summary>
    /// The falling tutorial fires only when the player's x comes within 5 units of the arrow's near
    /// edge. That window is fixed, unlike the speed-scaled distances used for enemies and
    /// destructibles.
    /// </summary>
    private static float _DIST_TRIGGER_FALLING_TUTORIAL = 5f;


	
    
    /// <summary>
    /// Set in _initWorld to 8% of Screen.height, for example 86.4 for a height of 1080. A swipe
    /// must exceed this length to count as an attack.
    /// </summary>
    private float _MIN_SWIPE_DIST_QTE;
    
    // constructor
    public WorldFighting ()
    {
		// values
		_averageDT = 0f;
		
        // states
        _setQTEState(QTE_STATE.NONE);
    }

    // public
    public override void dispose()
    {
        // The base class is disposed first. The owned element lists are then flagged with doDelete
        // before being dropped, and each list is skipped if it was never created.
        base.dispose();

        // reference values
        _stableCameraPos = null;
        _cameraDrift = null;
        _inputPoint = null;
		
        // level
        _levelBG = null;
        _effectsMoving = null;
        _flashBG = null;

        // player
        _player = null;
        _weapons = null;
        
        // enemies
        if(_enemies != null)
        {
            // Every element in each list gets doDelete set, so the element manager still sees the
            // flag after this object lets go of the list.
            foreach(Element enemy in _enemies)
            {
                enemy.doDelete = true;
            }
            _enemies = null;
        }
        _closestEnemy = null;
        _slowEnemy = null;
        
		// qte
		_qteEnemy = null;
		_qteResults = null;
		
        // destructibles
        if(_destructibles != null)
        {
            foreach(Element destructible in _destructibles)
            {
                destructible.doDelete = true;
            }
            _destructibles = null;
        }
        _closestDestructible = null;

        // falling arrows
        if(_fallingArrows != null)
        {
            foreach(Element fa in _fallingArrows)
            {
                fa.doDelete = true;
            }
            _fallingArrows = null;
        }
        _closestFallingArrow = null;
        
        // ignore slomos
        if(_ignoreSlomos != null)
        {
            foreach(Element element in _ignoreSlomos)
            {
                element.doDelete = true;
            }
            _ignoreSlomos = null;
        }
        
        // particles
        if(_particleEffects != null)
        {
            foreach(Element element in _particleEffects)
            {
                element.doDelete = true;
            }
            _particleEffects = null;
        }
        _nukeParticles = null;

        // camera
        _cameraShakeFlat = null;
        _cameraShakeMult = null;
    }
    
    // getters / setters
    public float speed 
    { 
        // No clamping here. Outside a QTE, _updateMovement keeps ramping the value back toward
        // _SPEED_RUN once _speedPauseTimer has run out.
        get { return _speed; } 
        set { _speed = value; }
    }
    
    /// <summary>
    /// Public so that _tween.tween(this, ..., {"slowMag", ...}) can reach it by that key.
    /// _slowTime, _helpPause and WAIT_INPUT all ramp time through it.
    /// </summary>
    public float slowMag
    {
        get{ return _slowMag; }
        set{ _slowMag = value; }
    }
    
    // ::: METHODS FROM WM CLASS :::
    public override void start()
    {
        // The base setup runs before START. START moves the player in from x -500 and reads
        // _effectsMoving, so it needs the objects made by _initWorld.
        base.start();

        _setFightState(STATE_FIGHT.START);
    }

    // private
    // states
    private void _setFightState(STATE_FIGHT pState)
    {
        // Runs the entry actions for the new state and stores it only at the end. A state
        // requested twice runs its actions twice; WIN, for example, reports and plays its sting
        // again.
        switch(pState)
        {
            case STATE_FIGHT.LOADING:
                break;

            case STATE_FIGHT.START:
                {
                    _player.attackHigh(false);

                    // The MoveEffects objects are gathered only here. GAMEPLAY, WIN and LOSE reuse
                    // this array, so START must run before any of them.
                    _effectsMoving = GameObject.FindGameObjectsWithTag("MoveEffects");
                    foreach(GameObject effect in _effectsMoving)
                    {
                        ParticleSystem tPS = effect.GetComponent<ParticleSystem>();
                        // Scenery particles stand still during the run-in, then start streaming
                        // once GAMEPLAY begins.
                        tPS.startSpeed = 0f;
                        tPS = null;
                    }
                }
                break;

            case STATE_FIGHT.GAMEPLAY:
                {
                    foreach(GameObject effect in _effectsMoving)
                    {
                        if(effect != null)
                        {
                            ParticleSystem tPS = effect.GetComponent<ParticleSystem>();
                            // On entry to GAMEPLAY, _speed still equals _SPEED_START because the
                            // START branch of update sets it every frame. For a sword that gives a
                            // startSpeed of -350. It is not updated later as the speed changes.
                            tPS.startSpeed = -_speed;
                            tPS = null;
                        }
                    }
                }
                break;

            case STATE_FIGHT.WIN:
                {
                    // Input is disabled, then a "LevelFinish" event is reported with the level as
                    // "world-level" (for example "2-5") and the weapon's display name.
                    WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.DISABLE_INPUT));

                    WMFlurryManager
                        .instance
                        .fireEvent("LevelFinish", new Dictionary<string, string> {
                            {"Level", 
                             (WMCloud.instance.getInt(CLOUD.INT_WORLD)).ToString() + "-" + (WMCloud.instance.getInt(CLOUD.INT_LEVEL)).ToString()},
                            {"WeaponHolding",
                             Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name)}});
                    
                    // Both ambience loops are stopped because _initWorld starts one or the other
                    // depending on whether the world is 0.
                    WMCloud.instance.sound.stopMusic();
                    WMCloud.instance.sound.stopClip(SOUND.maa_sfx_battleambiance_4);
                    WMCloud.instance.sound.stopClip(SOUND.lg_wind_loop);
                    WMCloud
                        .instance
                        .sound
                        .playClip(Database.instance.getWorldStingWin(WMCloud.instance.getInt(CLOUD.INT_WORLD)), 
                                  0.4f,
                                  true,
                                  false,
                                  false);
                    
                    _player.animate("win");
                    
                    foreach(GameObject effect in _effectsMoving)
                    {
                        // ReferenceEquals catches a true null and Unity's overloaded == catches a
                        // destroyed object, so both are skipped.
                        if(!ReferenceEquals(effect, null) && effect != null)
                        {
                            ParticleSystem tPS = effect.GetComponent<ParticleSystem>();
                            tPS.startSpeed = 0f;
                            tPS = null;
                        }
                    }

                    // Emission and looping are switched off rather than the nuke object being
                    // removed, so particles already in flight can finish. The cloud flags are
                    // cleared so the nuke is free again.
                    if(_nukeActive)
                    {
                        _nukeActive = false;
                        WMCloud.instance.setBool(CLOUD.BOOL_NUKE_USED, false);
                        WMCloud.instance.setInt(CLOUD.INT_NUKE_HITS_LEFT, 0);
                        foreach(ParticleSystem system in _nukeParticles.particles)
                        {
                            system.emissionRate = 0f;
                            system.loop = false;
                        }
                    }
                    
                    // BOOL_PERFECT_LEVEL starts true in _initWorld and any _resetCombo clears it,
                    // so ON_FIRE needs a level with no combo break outside world 0.
                    if(WMCloud.instance.getBool(CLOUD.BOOL_PERFECT_LEVEL) && WMCloud.instance.getInt(CLOUD.INT_WORLD) != 0)
                    {
                        AchievementManager.instance.unlockAchievement(ACHIEVEMENT.ON_FIRE);
                    }

                    // IRON_SKIN requires health to still equal its maximum at the moment of
                    // winning; world 0 is excluded.
                    if(WMCloud.instance.getInt(CLOUD.INT_HEALTH) == WMCloud.instance.getInt(CLOUD.INT_HEALTH_MAX) && WMCloud.instance.getInt(CLOUD.INT_WORLD) != 0)
                    {
                        AchievementManager.instance.unlockAchievement(ACHIEVEMENT.IRON_SKIN);
                    }
                    
                    // Normally 3.5 seconds. FINISH_QTE lowers it to 3 before calling WIN for a
                    // final elite.
                    _endGameTimer = _END_GAME_TIMER;
                }
                break;
                
            // Mirrors WIN: input is disabled, "GameOver" is reported with the killer recorded by
            // the player, music stops, the lose sting plays and the scenery particles freeze.
            case STATE_FIGHT.LOSE:
                {
                    WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.DISABLE_INPUT));

                    WMFlurryManager
                        .instance
                        .fireEvent("GameOver", new Dictionary<string, string> {
                            {"Level", 
                             (WMCloud.instance.getInt(CLOUD.INT_WORLD)).ToString() + "-" + (WMCloud.instance.getInt(CLOUD.INT_LEVEL)).ToString()},
                            {"KilledBy",
                             _player.killedBy},
                            {"WeaponHolding",
                             Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name)}});

                    WMCloud.instance.sound.stopMusic();
                    WMCloud.instance.sound.stopClip(SOUND.maa_sfx_battleambiance_4);
                    WMCloud.instance.sound.stopClip(SOUND.lg_wind_loop);
                    WMCloud
                        .instance
                        .sound
                        .playClip(Database.instance.getWorldStingLose(WMCloud.instance.getInt(CLOUD.INT_WORLD)), 
                                  0.4f,
                                  true,
                                  false,
                                  false);

                    // The fall animation replaces any rebound or slide. The rebound tween's
                    // completion checks for LOSE so it will not restart the run animation.
                    _player.animate("fall_back");
                    
                    foreach(GameObject effect in _effectsMoving)
                    {
                        if(!ReferenceEquals(effect, null) && effect != null)
                        {
                            ParticleSystem tPS = effect.GetComponent<ParticleSystem>();
                            tPS.startSpeed = 0f;
                            tPS = null;
                        }
                    }

                    _endGameTimer = _END_GAME_TIMER;
                }
                break;
        }

        // Stored after the switch, so code inside a case that reads _fightState still sees the old
        // state.
        _fightState = pState;
    }
	
	/// <summary>
	/// The state is stored before the switch. Nested calls from inside it (FINISH_QTE to NONE,
	/// EXECUTE_INPUT to WAIT_INPUT or FINISH_QTE) therefore leave the innermost requested state in
	/// place.
	/// </summary>
	private void _setQTEState(QTE_STATE pState)
	{
		_qteState = pState;
		
		switch(_qteState)
		{
			case QTE_STATE.NONE:
				break;
				
			case QTE_STATE.BEGIN_QTE:
                {
                    // The camera move takes 1 second for an elite and 6 for a boss. Half of that,
                    // 0.5 or 3 seconds, passes before WAIT_INPUT.
                    float tempCamTime = 1f;
                    if(_qteEnemy.typeEnemy == TYPE_ENEMY.BOSS)
                    {
                        tempCamTime = 6f;
                    }
                    
                    _player.animate("stance");
                    
                    if(_qteEnemy.typeEnemy == TYPE_ENEMY.BOSS)
                    {
                        // Boss voice lines exist for worlds 1 to 5; any other world plays none.
                        switch (WMCloud.instance.getInt(CLOUD.INT_WORLD)) {
			                    case 1:
			                        WMCloud.instance.sound.playClip(SOUND.maa_vo_boss_1, 0.55f, true, false, false, 1f);
			                        break;
			                    case 2:
			                        WMCloud.instance.sound.playClip(SOUND.maa_vo_boss_2, 0.55f, true, false, false, 1f);
			                        break;
			                    case 3:
			                        WMCloud.instance.sound.playClip(SOUND.maa_vo_boss_3, 0.55f, true, false, false, 1f);
			                        break;
			                    case 4:
			                        WMCloud.instance.sound.playClip(SOUND.maa_vo_boss_4, 0.55f, true, false, false, 1f);
			                        break;
			                    case 5:
			                        WMCloud.instance.sound.playClip(SOUND.maa_vo_boss_5, 0.55f, true, false, false, 1f);
			                        break;
			                    default:
			                        break;
			                }
                    }
                    
	                // When this elite is the level's final enemy and the only one left, input is
	                // disabled with no time value as well as the 0.5-second block below.
	                if(_lastIsElite && _enemies.Count <= 1)
	                {
	                	WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.DISABLE_INPUT));
	                }
					
					// The enemy's health is copied into the cloud at the start so it can be shown;
					// it is not refreshed here as the fight goes on.
					WMCloud.instance.setInt(CLOUD.INT_QTE_ENEMY_HEALTH_MAX, _qteEnemy.maxHealth);
					WMCloud.instance.setInt(CLOUD.INT_QTE_ENEMY_HEALTH, _qteEnemy.health);
					WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.DISABLE_INPUT, new WMDictionary<string, object>{{"time", 0.5f}}));
					WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.BEGIN_ELITE_FIGHT));
					
					// The player stops. The attack counter is set to -1 so WAIT_INPUT's increment
					// makes the first round 0.
					_speed = 0f;
					_qteAttackNum = -1;

                    // With pZ 75 and pX -100 and the default start values, the camera heads to y
                    // -130 (−155 + 75/3) and z -305 (−380 + 75), 100 units back in x.
                    // _zoomCamera's QTE guard does not block it because 75 is not below
                    // _CAMERA_START_Z.
                    _zoomCamera(tempCamTime, 75f, -100f);
                    
					_tween
						.timer(tempCamTime / 2f)
						.onComplete(delegate(){
							// The enemy may have died or been cleared during the camera move, so
							// the state goes straight to FINISH_QTE instead of prompting.
							_setQTEState(_qteEnemy == null || _qteEnemy.health <= 0 ? QTE_STATE.FINISH_QTE : QTE_STATE.WAIT_INPUT);
						});
				}
				break;
				
			case QTE_STATE.WAIT_INPUT:
				// The enemy's actions are reset and any player counter is ended without its usual
				// follow-up, so each round starts from the same poses.
				_qteEnemy.resetActions();
				_player.endCounter(false);
				
				// The player's animation slows to 0.25 and the enemy's runs at 1.5 during the
				// prompt build-up.
				_player.moveSpeed = 0.25f;
				_player.animate("prepare");
				
				_qteEnemy.moveSpeed = 1.5f;
				// The pose is picked from BOOL_IS_QTE_DEFENSE as it stands before the round
				// counter below updates it.
				if(WMCloud.instance.getBool(CLOUD.BOOL_IS_QTE_DEFENSE))
				{
					_qteEnemy.animate("prepare_defend");
				}
				else
				{
					_qteEnemy.animate("prepare_attack");
				}
				
				// An elite cycles 0, 1, 2, 3 and defends on 3, so three attack rounds come before
				// one defend round. Any other QTE enemy (the boss) cycles 0, 1, 2 and defends on
				// 2. Example for an elite: -1→0 attack, 1 attack, 2 attack, 3 defend, then back to
				// 0.
				if(_qteEnemy.typeEnemy == TYPE_ENEMY.ELITE)
				{
					_qteAttackNum++;
					if(_qteAttackNum > 3)
					{
						_qteAttackNum = 0;
					}
					
					if(_qteAttackNum == 3)
					{
						WMCloud.instance.setBool(CLOUD.BOOL_IS_QTE_DEFENSE, true);
					}
					else
					{
						WMCloud.instance.setBool(CLOUD.BOOL_IS_QTE_DEFENSE, false);
					}
				}
				else
				{
					_qteAttackNum++;
					if(_qteAttackNum > 2)
					{
						_qteAttackNum = 0;
					}
					
					if(_qteAttackNum == 2)
					{
						WMCloud.instance.setBool(CLOUD.BOOL_IS_QTE_DEFENSE, true);
					}
					else
					{
						WMCloud.instance.setBool(CLOUD.BOOL_IS_QTE_DEFENSE, false);
					}
				}

                // A fast 0.1-second zoom to the same close-up, plus a 0.5-second shake, marks the
                // start of each round.
                _zoomCamera(0.1f, 75f);
                WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.SHAKE_CAMERA, new WMDictionary<string,object>{{"time", 0.5f}, {"shakeFlat", -600}, {"shakeMult", 1400}}));

                // After 0.1 seconds time enters PAUSED at 0.75 and ramps down to 0.001 over 0.75
                // seconds, then ELITE_QTE_START hands over the enemy's actions. If time was
                // already PAUSED, _setTimeState resets _slowMag to 1 after the 0.75 is written, so
                // the ramp then starts from 1.
                _tween
                    .timer(0.1f)
                    .onComplete(delegate(){
                        float tTimeMod = 0.75f;
                        
                        _slowMag = tTimeMod;
                        _setTimeState(STATE_TIME.PAUSED);
                        _tween.tween(this, tTimeMod, new Dictionary<string,float>{{"slowMag", _SLOW_START}}, true, EASE.EASE_CUBIC_OUT);
						
						WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.ELITE_QTE_START, "actions", _qteEnemy.actions));
                    });
				break;
				
			case QTE_STATE.EXECUTE_INPUT:
                // Time returns to normal, the step index advances and the completion flag is
                // cleared. Update re-enters this state only after the next QTE_ATTACK_COMPLETE.
                _setTimeState(STATE_TIME.NORMAL);
				_qteResultIndex++;
                _qteAttackFinished = false;
                
				// A dead or cleared enemy ends the QTE whatever the index.
				if(_qteEnemy == null || _qteEnemy.health <= 0)
				{
					_setQTEState(QTE_STATE.FINISH_QTE);
				}
				else
				{
	                // An index of 0 or below is the first step after ELITE_QTE_END set it to -1.
	                // Any later completion sends the fight to the next WAIT_INPUT round.
	                if(_qteResultIndex <= 0)
	                {
		                // Failed or empty results: the index jumps to actions.Count so the next
		                // completion moves straight on. The enemy strikes with canAttackHit true,
		                // so the enemy branch of _attackHit can damage the player.
		                if(_qteResults.Count <= 0 || _qtePassed == false)
		                {
		                    _qteResultIndex = _qteEnemy.actions.Count;
		                    _qteEnemy.moveSpeed = 0.75f;
		                    _qteEnemy.canAttackHit = true;
		                    _qteEnemy.attack();
		                }
		                else
		                {
		                    // A passed attack round: the player's strike plays from the first
		                    // result, and the enemy cannot land a hit meanwhile.
		                    if(!WMCloud.instance.getBool(CLOUD.BOOL_IS_QTE_DEFENSE))
		                    {
		                        _qteEnemy.canAttackHit = false;
								
		                        _player.doQTEAttack(_qteResults[0]);
		                    }
		                    else
		                    {
		                        // A passed defend round: the enemy swings with canAttackHit false
		                        // while the player plays the defend animation.
		                        _qteEnemy.moveSpeed = 0.75f;
		                        _qteEnemy.attack();
		                        _qteEnemy.canAttackHit = false;
								
		                        _player.animate("defend");
		                    }
		                }
	                }
	                else
	                {
						_setQTEState(QTE_STATE.WAIT_INPUT);
	                }
                }
				break;
				
			case QTE_STATE.FINISH_QTE:
				// The QTE state is set to NONE before the zoom and the combo increase.
				// _zoomCamera's guard then no longer applies, and _increaseCombo's own zoom and
				// player nudge run.
				_bossEncountered = false;
				_player.moveSpeed = 1f;
				_setQTEState(QTE_STATE.NONE);
				_player.animate("run");
				
                // pZ is -(combo / MAX_COMBO) × 80 with a 100-unit x shift. At half of MAX_COMBO,
                // pZ is -40, giving y = _CAMERA_START_Y − 13.3 and z = _CAMERA_START_Z − 40.
                _zoomCamera(0.4f, -((float)WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO) * 80f, 100f);
                _increaseCombo();
                // Checked after the increase, so a finish that reaches or stays at the cap adds
                // one to INT_LEVEL_HEADS.
                if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) >= ConstantsApp.MAX_COMBO)
                {
                    WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_HEADS, 1);
                }
                
				// The final elite is gone and nothing alive remains ahead. The win uses a 3-second
				// end timer, and the time base drops to 0.7 so the end plays slower.
				if(_lastIsElite && _enemies.Count <= 1)
				{
					_closestEnemy = _findClosestEnemy();
					if(_closestEnemy == null)
	                {
	                    _speed = 0f;
	                    _speedPauseTimer = 2f;
						
						_END_GAME_TIMER = 3f;
						_setFightState(STATE_FIGHT.WIN);
						
						_TIME_BASE = 0.7f;
	                }
				}
				break;
		}
	}

    /// <summary>
    /// When the current state is PAUSED, _slowMag is reset to 1 before switching, even when PAUSED
    /// is requested again. The switch has no per-state work; all time scaling happens in
    /// _updateSlomo.
    /// </summary>
    private void _setTimeState(STATE_TIME pState)
    {
        Debug.Log(pState);
        
        if(_timeState == STATE_TIME.PAUSED)
        {
            _slowMag = 1f;
        }
        
        switch(pState)
        {
            case STATE_TIME.NORMAL:
                break;

            case STATE_TIME.PAUSED:
                break;

            case STATE_TIME.SLOW_ALL:
                break;

            case STATE_TIME.SLOW_ENEMY:
                break;
        }

        _timeState = pState;
    }
    
    //
    // ::: METHODS FROM WM CLASS :::
    public override void update(float dt)
    {
        // While the app is paused nothing advances, including tweens, camera and timers.
        if(ConstantsApp.isPaused) return;
        
        float tempDT = dt;

        // The reverse index walk lets RemoveAt run without skipping the element that shifts into
        // the freed slot.
        int i = _ignoreSlomos.Count;
        while(--i >= 0)
        {
            if(ReferenceEquals(_ignoreSlomos[i], null) || _ignoreSlomos[i] == null || _ignoreSlomos[i].doDelete)
            {
                _ignoreSlomos.RemoveAt(i);
            }
        }

        // Raw dt is used, so the lockout lasts the same real time in slow motion. When it crosses
        // zero the player's attack timer is reset so the tutorial attack can start fresh.
        if(_tutorialWaitTimer > 0f)
        {
            _tutorialWaitTimer -= dt;
            if(_tutorialWaitTimer <= 0f)
            {
                _player.resetAttackTimer();
            }
        }

        // _updateSlomo returns the scaled dt and also sets Time.timeScale for the current time
        // state.
        tempDT = _updateSlomo(dt);

        // Elements get the scaled dt, but tweens and the camera get the raw dt. Delays, shakes,
        // zooms and slow-motion ramps therefore run at frame rate whatever the time scale.
        base.update(tempDT);
        _tween.update(dt);
        _updateCamera(dt);
        _camera.update(dt);
        
        // With _flagLocked set, the per-state logic below is skipped while time, tweens and camera
        // keep running.
        if(_flagLocked)
        {
            return;
        }
        
        switch(_fightState)
        {
            case STATE_FIGHT.LOADING:
                break;
                
            case STATE_FIGHT.START:
                {
                    // Run-in: the player advances at _SPEED_START from x -500 until x reaches 0. A
                    // sword at 350 takes about 1.43 seconds of scaled time, roughly 1.33 real
                    // seconds at the 1.075 base.
                    _speed = _SPEED_START;
                    _player.pos.x += _speed * tempDT;

                    if(_player.pos.x >= 0f)
                    {
                        _player.pos.x = 0f;
                        // The camera-to-player gap is captured once here. _updateMovement,
                        // _reboundPlayer and the combo code all place the player or camera
                        // relative to this offset.
                        _PLAYER_OFFSET = _stableCameraPos.x - _player.pos.x;
                        _setFightState(STATE_FIGHT.GAMEPLAY);
                    }
                }
                break;
                
            case STATE_FIGHT.GAMEPLAY:
                {
                    // Order matters: movement first, then pruning and end checks, then AI triggers
                    // on the new positions, and collisions last.
                    _updateMovement(tempDT);

                    _checkElementsActive();
                    _checkGameEnd();
                    
                    _checkEnemyAction(tempDT);
                    _checkDestructibleAction(tempDT);
                    _checkFallingAction(tempDT);
                    _checkPlayerHitbox();
					
					// While the nuke is active, a fresh 0.4-second shake with no fade tween is set
					// every frame, so the shake holds at full strength.
					if(_nukeActive)
					{
                        _cameraShakeFlat = new WMPoint(-150f, -150f, 0f);
                        _cameraShakeMult = new WMPoint(350f, 350f, 0f);
                        _timerShake = 0.4f;
					}
					
					switch(_qteState)
					{
						case QTE_STATE.WAIT_INPUT:
							// While prompts are up the camera drifts back 10 units per real
							// second.
							_stableCameraPos.z -= 10f * dt;
							break;
							
						case QTE_STATE.EXECUTE_INPUT:
							// EXECUTE_INPUT is re-entered once per completed QTE animation,
							// advancing _qteResultIndex each time.
							if(_qteAttackFinished == true)
							{
								_setQTEState(QTE_STATE.EXECUTE_INPUT);
							}
							break;
					}
                }
                break;
                
            case STATE_FIGHT.WIN:
                // The countdown uses scaled dt, so the 0.7 base set by some end paths lengthens it
                // in real time. After expiry the time and result flag are written again every
                // frame.
                _endGameTimer -= tempDT;
                if(_endGameTimer <= 0f)
                {
                    _endTime = Time.realtimeSinceStartup;
                    // The cast truncates: 83.9 elapsed seconds minus paused time is stored as 83.
                    WMCloud.instance.setInt(CLOUD.INT_LEVEL_TIME, (int)(_endTime - _startTime - _totalTimePaused));
                    WMCloud.instance.setBool(CLOUD.BOOL_GAME_WIN, true);
                }
                break;
                
            case STATE_FIGHT.LOSE:
                _endGameTimer -= tempDT;
                if(_endGameTimer <= 0f)
                {
                    _endTime = Time.realtimeSinceStartup;
                    WMCloud.instance.setInt(CLOUD.INT_LEVEL_TIME, (int)(_endTime - _startTime - _totalTimePaused));
                    WMCloud.instance.setBool(CLOUD.BOOL_GAME_LOSE, true);
                }
                break;
        }
    }
    
    // private
    private float _updateSlomo(float dt)
    {
        // Returns the dt to feed the elements and sets Time.timeScale to match, according to
        // _timeState.
        float tempDT = dt;
        
        switch(_timeState)
        {
            case STATE_TIME.NORMAL:
                // The base is 1.075, or 0.7 after the end-of-fight paths. Player animation speed
                // grows by 0.0075 per combo point: a sword at combo 10 gives (1.075 + 0.075) × 1 =
                // 1.15, and an axe gives 1.15 × 0.9 = 1.035.
                tempDT *= _TIME_BASE;
                Time.timeScale = _TIME_BASE;
                _player.moveSpeed = (_TIME_BASE + (0.0075f * WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT))) * _PLAYER_SPEED_BASE;
                break;

            case STATE_TIME.PAUSED:
                // _slowMag is being tweened down toward 0.001, so the world eases almost to a stop
                // while a tutorial or QTE prompt waits.
                tempDT *= _slowMag;
                Time.timeScale = _slowMag;
                break;

            case STATE_TIME.SLOW_ALL:
                {
                    // _slowTimer counts down with the raw dt, not the slowed one, so the slow
                    // lasts real time.
                    if(_slowTimer > 0f)
                    {
                        _slowTimer -= tempDT;

                        // As long as _slowMag still equals _SLOW_START exactly, a fixed
                        // 0.001-second step is used regardless of frame time. The player animates
                        // at 150 and tracked hit particles at 700 to stay visible.
                        if(_slowMag == _SLOW_START)
                        {
                            tempDT = _SLOW_START;
                            _player.moveSpeed = _SPEED_PLAYER_SLOWMO;
                            
                            if(_ignoreSlomos != null && _ignoreSlomos.Count > 0)
                            {
                                foreach(var element in _ignoreSlomos)
                                {
                                    if(!ReferenceEquals(element, null) && element != null)
                                    {
										(element as ParticleBase).animationSpeed = 700f;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Once the delayed tween lifts _slowMag off 0.001, dt and the time
                            // scale are divided by it. Example: _slowMag 0.5 and dt 0.016 give
                            // 0.032.
                            tempDT /= _slowMag;
                            Time.timeScale /= _slowMag;
                        }
                        
                        // At the end, a near-zero time scale holds for the rest of this frame.
                        // NORMAL then restores the 1.075 base on the next frame.
                        if(_slowTimer <= 0f)
                        {
                            _slowMag = 0.000001f;
                            Time.timeScale = _slowMag;

                            if(_timeState != STATE_TIME.PAUSED)
                            {
                                _setTimeState(STATE_TIME.NORMAL);
                            }
                        }
                    }
                }
                break;

            case STATE_TIME.SLOW_ENEMY:
                {
                    // Example at dt 0.016: 0.016 × 1.075 / 6 ≈ 0.00287. The time scale becomes
                    // 1.075 / 6 ≈ 0.179.
                    if(!ReferenceEquals(_slowEnemy, null))
                    {
                        if(_slowEnemy != _closestEnemy)
                        {
                            // Once a different enemy becomes the closest, the slow is dropped and
                            // time returns to normal.
                            _slowEnemy = null;
                            if(_timeState != STATE_TIME.PAUSED)
                            {
                                _setTimeState(STATE_TIME.NORMAL);
                            }
                        }
                        else
                        {
                            tempDT *= _TIME_BASE;
                            Time.timeScale = _TIME_BASE;
                            tempDT /= _SLOW_ENEMY_TIME;
                            Time.timeScale /= _SLOW_ENEMY_TIME;
                        }
                    }
                    else if(_timeState != STATE_TIME.PAUSED)
                    {
                        _setTimeState(STATE_TIME.NORMAL);
                    }
                }
                break;
        }

        return tempDT;
    }
    
    /// <summary>
    /// Moves the player by the scaled speed, keeps the camera at its offset, and drags nearby
    /// enemies along x relative to the player.
    /// </summary>
    private void _updateMovement(float dt)
    {
        //
        // PLAYER
        // update speed
        _speedPauseTimer -= dt;
        // The ramp is 900 units per second, only outside a QTE and after the pause timer has run
        // out. From a stop, 370 is reached in about 0.41 seconds. An overshoot is snapped back to
        // _SPEED_RUN on the next frame.
        if(_qteState == QTE_STATE.NONE && 
           _speedPauseTimer <= 0f)
        {
            if(_speed < _SPEED_RUN)
            {
                _speed += 900f * dt;
            }
            else
            {
                _speed = _SPEED_RUN;
            }
        }
        // The current speed is published every frame, including frames where it is held at 0.
        WMCloud.instance.setFloat(CLOUD.FLOAT_SPEED_CURRENT, _speed);

        // move player forward
        _player.pos.x += _speed * dt;
        
        // update camera position
        if(_qteState == QTE_STATE.NONE)
        {
            // The camera x follows the player only outside a QTE. During one, the x tweens from
            // _zoomCamera place it.
            _stableCameraPos.x = _PLAYER_OFFSET + _player.pos.x;
        }
        
        // update distance
        WMCloud.instance.setFloat(CLOUD.FLOAT_DISTANCE, _player.pos.x);


        //
        // ENEMIES
        foreach(Enemy enemy in _enemies)
        {
            // Inactive, living enemies more than 20 units behind the player slide backward at 1.5
            // times the run speed, for example 555 units per second at 370.
            if(enemy.pos.x < _player.pos.x - 20f && !enemy.isActive && enemy.isAlive)
            {
                enemy.pos.x -= _speed * dt * 1.5f;
            }
            else if(enemy.state == STATE_CHARACTER.NONE && 
                    enemy.typeEnemy != TYPE_ENEMY.SHIELD_COUNTER && 
                    enemy.pos.x > _player.pos.x && 
                    Mathf.Abs(enemy.pos.x - _player.pos.x) < 800f)
            {
                // Idle enemies less than 800 units ahead close in at a third of the run speed.
                // Shield counters are the exception and hold position.
                enemy.pos.x -= _speed * dt / 3f;
            }
        }
    }
    
    /// <summary>
    /// Each loop breaks right after List.Remove, because changing a List during foreach throws on
    /// the next step. At most one element per list is removed per frame; the rest go on later
    /// frames.
    /// </summary>
    private void _checkElementsActive()
    {
        foreach(Enemy enemy in _enemies)
        {
            // When a dead enemy is removed, every field still pointing at it is cleared so later
            // code does not act on it.
            if(enemy.state == STATE_CHARACTER.DEAD)
            {
                _enemies.Remove(enemy);
                enemy.visible = false;
                enemy.doDelete = true;
                if(_closestEnemy == enemy)
                {
                    _closestEnemy = null;
                }
                if(_slowEnemy == enemy)
                {
                    _slowEnemy = null;
                }
				if(_qteEnemy == enemy)
				{
                    _qteEnemy = null;
				}
                break;
            }
            // Enemies more than 500 units behind are removed; living ones that fell back are
            // included.
            if(enemy.pos.x < _player.pos.x && System.Math.Abs(_player.pos.x - enemy.pos.x) > 500f)
            {
                _enemies.Remove(enemy);
                enemy.visible = false;
                enemy.doDelete = true;
                break;
            }
            // Hidden enemies are shown once they come within 1200 units ahead.
            if(!enemy.root.activeInHierarchy && enemy.pos.x > _player.pos.x && System.Math.Abs(_player.pos.x - enemy.pos.x) < 1200f)
            {
                enemy.visible = true;
            }
        }

        foreach(Destructible destructible in _destructibles)
        {
            // Destructibles are removed 1000 units behind and shown within 1500 ahead.
            if(destructible.pos.x < _player.pos.x && System.Math.Abs(_player.pos.x - destructible.pos.x) > 1000f)
            {
                _destructibles.Remove(destructible);
                destructible.visible = false;
                destructible.doDelete = true;
                break;
            }
            if(!destructible.root.activeInHierarchy && destructible.pos.x > _player.pos.x && System.Math.Abs(_player.pos.x - destructible.pos.x) < 1500f)
            {
                destructible.visible = true;
            }
        }
        
        foreach(FallingArrow fa in _fallingArrows)
        {
            // Dead arrows are removed first, clearing _closestFallingArrow if needed. The distance
            // rules match those for destructibles.
            if(fa.isAlive == false)
            {
                _fallingArrows.Remove(fa);
                fa.visible = false;
                fa.doDelete = true;
                if(_closestFallingArrow == fa)
                {
                    _closestFallingArrow = null;
                }
                break;
            }
            if(fa.pos.x < _player.pos.x && System.Math.Abs(_player.pos.x - fa.pos.x) > 1000f)
            {
                _fallingArrows.Remove(fa);
                fa.visible = false;
                fa.doDelete = true;
                break;
            }
            if(!fa.root.activeInHierarchy && fa.pos.x > _player.pos.x && System.Math.Abs(_player.pos.x - fa.pos.x) < 1500f)
            {
                fa.visible = true;
            }
        }
    }

    /// <summary>
    /// The distance win applies only when the level does not end with an elite. Health at or below
    /// 0 loses. If both hold in one frame, WIN's actions run and then LOSE's, leaving LOSE as the
    /// state.
    /// </summary>
    private void _checkGameEnd()
    {
        if(WMCloud.instance.getFloat(CLOUD.FLOAT_DISTANCE) >= WMCloud.instance.getFloat(CLOUD.FLOAT_DISTANCE_MAX) && !_lastIsElite)
        {
            _setFightState(STATE_FIGHT.WIN);
        }   
        if(WMCloud.instance.getInt(CLOUD.INT_HEALTH) <= 0)
        {
			// Dying mid-QTE makes the elite taunt, stops the player for 2 seconds and slows the
			// time base to 0.7.
			if(_qteEnemy != null)
			{
                _qteEnemy.animate("taunt2");
                _speed = 0f;
                _speedPauseTimer = 2f;
                _TIME_BASE = 0.7f;
			}
			
            _setFightState(STATE_FIGHT.LOSE);
        }
    }

    /// <summary>
    /// For each enemy this applies nuke damage, shows tutorial help pauses, starts enemy wind-ups
    /// and attacks, opens QTEs, and plays elite or boss taunts, all from x distances to the player.
    /// </summary>
    private void _checkEnemyAction(float dt)
    {
        foreach(Enemy enemy in _enemies)
        {
            // The nuke only works outside a QTE. Its particles are re-pinned to the player, 10
            // units forward in z, on every enemy pass.
            if(_nukeActive && _qteState == QTE_STATE.NONE)
            {
                if(_nukeParticles != null)
                {
                    _nukeParticles.pos.to(_player.pos.x, _player.pos.y, _player.pos.z + 10f);
                }

                // Each living enemy less than 600 units ahead takes one hit, and each hit spends
                // one point of INT_NUKE_HITS_LEFT.
                if(enemy.pos.x > _player.pos.x &&
                   System.Math.Abs(_player.pos.x - enemy.pos.x) < 600f && enemy.isAlive)
                {
                    WMCloud.instance.modifyInt(CLOUD.INT_NUKE_HITS_LEFT, -1);
                    enemy.takeDamage(null);
                    _doAttackHitEffects(false);

                    // Regular enemies add a combo point per nuke hit. Elites and bosses add one
                    // only when the hit kills them.
                    if(enemy.typeEnemy != TYPE_ENEMY.ELITE && enemy.typeEnemy != TYPE_ENEMY.BOSS)
                    {
                        _increaseCombo();
                    }
                    else if(enemy.health <= 0)
                    {
                        _increaseCombo();
                        // A nuke that kills the final elite or boss, with nothing alive ahead,
                        // wins the level directly.
                        if(_lastIsElite)
                        {
                            _closestEnemy = _findClosestEnemy();
                            if(_closestEnemy == null)
                            {
                                _speed = 0f;
                                _speedPauseTimer = 2f;
                                _setFightState(STATE_FIGHT.WIN);
                            }
                        }
                    }
                    
                    // When the budget runs out, the nuke flag and BOOL_NUKE_USED are cleared and
                    // the emitters are stopped.
                    if(WMCloud.instance.getInt(CLOUD.INT_NUKE_HITS_LEFT) <= 0)
                    {
                        _nukeActive = false;
                        WMCloud.instance.setBool(CLOUD.BOOL_NUKE_USED, false);
                        
                        foreach(ParticleSystem system in _nukeParticles.particles)
                        {
                            system.emissionRate = 0f;
                            system.loop = false;
                        }
                    }
                }
            }
            
            // Only enemies still ahead of the player are considered.
            if(enemy.pos.x > _player.pos.x)
            {
                // How far the player travels during its own attack animation at the current speed.
                float tempAttackDistance = _getBestAttackDistance(dt);
                float tempPlayerDist = _player.pos.x;
                // Box centers and sizes are multiplied by 100 and their z axis is measured along
                // world x. Example: center.z 0.5 and size.z 1 put the player's reach edge 100
                // units ahead of its x; the enemy's near edge is found the same way behind its x.
                float tempPlayerMaxDist = tempPlayerDist + (_player.attackBox.center.z * 100f) + (_player.attackBox.size.z * 100f / 2f);
                float tempEnemyLeftDist = enemy.pos.x;
                float tempEnemyMinDist = tempEnemyLeftDist - (enemy.hitbox.center.z * 100f) - (enemy.hitbox.size.z * 100f / 2f);
                
                // Distance the player covers while the enemy winds up, minus the enemy's own
                // reach. Example: attackTiming 0.6 and moveSpeed 1.2 give 0.5 s, × 370 = 185. A
                // reach of 60 leaves 125, so the enemy attacks once it is less than 125 units
                // away.
                float tempDist = enemy.attackTiming / enemy.moveSpeed * _speed;
                tempDist -= ((enemy.attackBox.center.z * 100f) + (enemy.attackBox.size.z * 100f / 2f));

                float tempTutDist = _getBestAttackDistance(dt);
                TUTORIAL tempTutorial = TUTORIAL.NONE;
                // While a counter tutorial is pending, the next counter-type enemy picks it by
                // weapon. A spear facing a spear counter gets ATTACK_3; any other weapon gets
                // ATTACK_1. The axe plays the same role against shield counters.
                if(_closestEnemy != null && (WMCloud.instance.getTutorial(TUTORIAL.SPEAR_ATTACK_1) || WMCloud.instance.getTutorial(TUTORIAL.SHIELD_ATTACK_1) || WMCloud.instance.getTutorial(TUTORIAL.SPEAR_ATTACK_3) || WMCloud.instance.getTutorial(TUTORIAL.SHIELD_ATTACK_3)))
                {
                    if(_closestEnemy.typeEnemy == TYPE_ENEMY.SPEAR_COUNTER)
                    {
                        if(_player.typeWeapon == TYPE_WEAPON.SPEAR)
                        {
                            tempTutorial = TUTORIAL.SPEAR_ATTACK_3;
                        }
                        else
                        {
                            tempTutorial = TUTORIAL.SPEAR_ATTACK_1;
                        }
                    }
                    else if(_closestEnemy.typeEnemy == TYPE_ENEMY.SHIELD_COUNTER)
                    {
                        if(_player.typeWeapon == TYPE_WEAPON.AXE)
                        {
                            tempTutorial = TUTORIAL.SHIELD_ATTACK_3;
                        }
                        else
                        {
                            tempTutorial = TUTORIAL.SHIELD_ATTACK_1;
                        }
                    }
                }
                
                // Without a weapon-based tutorial the enemy's own one is used. A weapon-based one
                // is triggered 400 units earlier.
                if(tempTutorial == TUTORIAL.NONE)
                {
                    tempTutorial = enemy.tutorial;
                }
                else
                {
                    tempTutDist += 400f;
                }

                // Help pauses are held off during a counter tutorial and a nuke. They also need an
                // active enemy, a gap below the tutorial distance, and a player attack time under
                // 1.
                if(!_flagIsTutCountering && !_nukeActive && enemy.isActive)
                {
                    if(enemy.tutorial != TUTORIAL.NONE || tempTutorial != TUTORIAL.NONE)
                    {
                        if(Math.Abs(tempPlayerMaxDist - tempEnemyMinDist) < tempTutDist && _player.getAttackTime() < 1f)
                        {
                            WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.HELP_PAUSE, new WMDictionary<string,object>{{"tutorial", (int)tempTutorial}}));
                            
                            // Each tutorial is cleared at its source so it fires once. An enemy's
                            // own one is cleared on the enemy; a weapon-based one is cleared in
                            // the cloud.
                            if(tempTutorial == enemy.tutorial)
                            {
                                enemy.tutorial = TUTORIAL.NONE;
                            }
                            else
                            {
                                WMCloud.instance.setTutorial(tempTutorial, false);
                            }
                        }
                    }
                }
                
                // Only HIGH, LOW and RIGHT enemies wind up here. Wind-ups are skipped during
                // SLOW_ALL and while the player animates at slow-motion speed, so hit-stop does
                // not start new attacks.
                if(enemy.isActive && enemy.canPrepare &&
                   Math.Abs(tempPlayerMaxDist - tempEnemyMinDist) < tempAttackDistance &&
                   _timeState != STATE_TIME.SLOW_ALL &&
                   _player.moveSpeed != _SPEED_PLAYER_SLOWMO)
                {
                    switch(enemy.typeEnemy)
                    {
                        case TYPE_ENEMY.HIGH:
                        case TYPE_ENEMY.LOW:
                        case TYPE_ENEMY.RIGHT:
                            enemy.prepareAttack();
                            break;
                            
                        case TYPE_ENEMY.SPEAR_COUNTER:
                        case TYPE_ENEMY.SHIELD_COUNTER:
                            break;
                            
                        case TYPE_ENEMY.ELITE:
                        case TYPE_ENEMY.BOSS:
                            break;
                    }
                }

                // Inside the attack distance, ordinary enemies strike. Elites and bosses become
                // _qteEnemy and start a QTE, but only when none is running.
                if(enemy.isActive && Math.Abs(_player.pos.x - enemy.pos.x) < Math.Abs(tempDist))
                {
                    switch(enemy.typeEnemy)
                    {
                        case TYPE_ENEMY.HIGH:
                        case TYPE_ENEMY.LOW:
                        case TYPE_ENEMY.RIGHT:
                            enemy.attack();
                            break;

                        case TYPE_ENEMY.SPEAR_COUNTER:
                        case TYPE_ENEMY.SHIELD_COUNTER:
                            break;

						case TYPE_ENEMY.ELITE:
						case TYPE_ENEMY.BOSS:
							switch(_qteState)
							{
								case QTE_STATE.NONE:
									_qteEnemy = enemy as Elite;
									_setQTEState(QTE_STATE.BEGIN_QTE);
									break;
							}
                            break;
                    }
                }

                // The taunt window is |tempDist − 200|, so an elite or boss taunts once before its
                // QTE begins; a boss also switches to the boss music.
                if(enemy.isActive && Math.Abs(_player.pos.x - enemy.pos.x) < Math.Abs(tempDist - 200f) && !_bossEncountered)
                {
                    switch(enemy.typeEnemy)
                    {
                        case TYPE_ENEMY.BOSS:
                            _bossEncountered = true;
                            enemy.animate("taunt");

                            WMCloud.instance.sound.stopMusic();
                            WMCloud
                                .instance
                                .sound
                                .playMusic(SOUND.maa_music_boss, 0.25f);
                            break;
                            
                        case TYPE_ENEMY.ELITE:
                            _bossEncountered = true;
                            enemy.animate("taunt");
                            break;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Nuke damage reaches destructibles even during a QTE. Tutorial pauses fire when the gap is
    /// within the player's attack distance.
    /// </summary>
    private void _checkDestructibleAction(float dt)
    {
        foreach(Destructible d in _destructibles)
        {
            if(_nukeActive)
            {
                if(_nukeParticles != null)
                {
                    _nukeParticles.pos.to(_player.pos.x, _player.pos.y, _player.pos.z + 10f);
                }
                
                if(d.pos.x > _player.pos.x &&
                   System.Math.Abs(_player.pos.x - d.pos.x) < 600f && d.isAlive)
                {
                    WMCloud.instance.modifyInt(CLOUD.INT_NUKE_HITS_LEFT, -1);
                    d.takeDamage(null);
                    _increaseCombo();
                    _doAttackHitEffects(false);
                    
                    // Running out of hits here stops the nuke and its emitters.
                    if(WMCloud.instance.getInt(CLOUD.INT_NUKE_HITS_LEFT) <= 0)
                    {
                        _nukeActive = false;

                        foreach(ParticleSystem system in _nukeParticles.particles)
                        {
                            system.emissionRate = 0f;
                            system.loop = false;
                        }
                    }
                }
            }

            float tempAttackDistance = _getBestAttackDistance(dt);
            float tempPlayerDist = _player.pos.x;
            float tempPlayerMaxDist = tempPlayerDist + (_player.attackBox.center.z * 100f) + (_player.attackBox.size.z * 100f / 2f);
            float tempDestructibleMinDist = d.pos.x + d.hitbox.center.x - (d.hitbox.size.x / 2f);

            if(!_nukeActive)
            {
                if(d.tutorial != TUTORIAL.NONE)
                {
                    if(Math.Abs(tempPlayerMaxDist - tempDestructibleMinDist) < tempAttackDistance && _player.getAttackTime() < 1f)
                    {
                        WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.HELP_PAUSE, new WMDictionary<string,object>{{"tutorial", (int)d.tutorial}}));
                        d.tutorial = TUTORIAL.NONE;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Only handles the falling-arrow tutorial trigger; arrow motion and collisions are in
    /// _checkPlayerHitbox.
    /// </summary>
    private void _checkFallingAction(float dt)
    {
        foreach(FallingArrow fa in _fallingArrows)
        {
            float tempDistMin = fa.pos.x - (fa.hitbox.center.z * 100f) - (fa.hitbox.size.z * 100f / 2f);
            
            if(!_nukeActive)
            {
                if(fa.tutorial != TUTORIAL.NONE)
                {
                    if(Math.Abs(_player.pos.x - tempDistMin) < _DIST_TRIGGER_FALLING_TUTORIAL)
                    {
                        WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.HELP_PAUSE, new WMDictionary<string,object>{{"tutorial", (int)fa.tutorial}}));
                        fa.tutorial = TUTORIAL.NONE;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resolves contact between the player's hitbox and the nearest enemy's attack box, the nearest
    /// destructible and the nearest falling arrow, and drives the arrows' rise, fall and warning.
    /// </summary>
    private void _checkPlayerHitbox()
    {
        // ENEMY
        _closestEnemy = _findClosestEnemy();
        if(!ReferenceEquals(_closestEnemy, null))
        {
            // Contact means the player's hitbox meets the closest enemy's attack box.
            if(_player.hitbox.bounds.Intersects(_closestEnemy.attackBox.bounds))
            {
                // The player is countering a spear or shield counter enemy.
                if((_player.typeAttack == TYPE_ATTACK.COUNTER && _closestEnemy.typeEnemy == TYPE_ENEMY.SPEAR_COUNTER) ||
                   (_player.typeAttack == TYPE_ATTACK.COUNTER && _closestEnemy.typeEnemy == TYPE_ENEMY.SHIELD_COUNTER))
                {
                    // tutorial counter
                    if(_flagIsTutCountering)
                    {
                        // A successful counter ends tutorial-counter mode before COUNTER_END is
                        // dispatched.
                        _flagIsTutCountering = false;
                    }
                    
                    WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.COUNTER_END));
                    _player.resetAttackTimer();
                    _soundSwordClang();
                    _doAttackHitEffects(false);
                    
                    // A spear against a spear counter, or an axe against a shield counter,
                    // ripostes. The enemy is paralyzed and the player pauses for 0.2 s.
                    if(_closestEnemy.typeEnemy == TYPE_ENEMY.SPEAR_COUNTER && _player.typeWeapon == TYPE_WEAPON.SPEAR)
                    {
                        _player.attackRight(true);
                        _closestEnemy.paralyze();
                        _speed = 0f;
                        _speedPauseTimer = _SPEED_PAUSE_ATTACK;
                        
                        _doAttackHitEffects(false);
                        _setTimeState(STATE_TIME.NORMAL);
                        // The damage lands 0.25 s later. The delegate reads the _closestEnemy
                        // field when the timer fires, not the enemy countered now.
                        _tween
                            .timer(0.25f)
                            .onComplete(delegate(){
                                _soundSwordClang();
                                _doAttackHitEffects(false);
                                _closestEnemy.takeDamage(null);
                            });
							
						switch(_qteState)
						{
							case QTE_STATE.NONE:
	                            // Outside a QTE the combo rises by one. While the combo is under
	                            // the cap, INT_LEVEL_SCORE is also lowered by one. Reaching or
	                            // holding the cap adds a head.
	                            if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) < ConstantsApp.MAX_COMBO)
	                            {
	                                _increaseCombo();
	                                WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_SCORE, -1);
	                            }
	                            else
	                            {
	                                _increaseCombo();
	                            }
	                            if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) >= ConstantsApp.MAX_COMBO)
	                            {
	                                WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_HEADS, 1);
	                            }
	                            break;
						}
                    }
                    else if(_closestEnemy.typeEnemy == TYPE_ENEMY.SHIELD_COUNTER && _player.typeWeapon == TYPE_WEAPON.AXE)
                    {
                        _player.attackRight(true);
                        _closestEnemy.paralyze();
                        _speed = 0f;
                        _speedPauseTimer = _SPEED_PAUSE_ATTACK;
                        
                        _doAttackHitEffects(false);
                        _setTimeState(STATE_TIME.NORMAL);
                        _tween
                            .timer(0.25f)
                            .onComplete(delegate(){
                                _soundSwordClang();
                                _doAttackHitEffects(false);
                                _closestEnemy.takeDamage(null);
                            });
							
						switch(_qteState)
						{
							case QTE_STATE.NONE:
	                            if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) < ConstantsApp.MAX_COMBO)
	                            {
	                                _increaseCombo();
	                                WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_SCORE, -1);
	                            }
	                            else
	                            {
	                                _increaseCombo();
	                            }
	                            if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) >= ConstantsApp.MAX_COMBO)
	                            {
	                                WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_HEADS, 1);
	                            }
	                            break;
						}
                    }
                    else
                    {
                        // A counter with the wrong weapon provokes a counterattack. After 0.1 s
                        // time enters SLOW_ENEMY unless time is paused or a tutorial is showing.
                        _slowEnemy = _closestEnemy;
                        _closestEnemy.counterAttack();
                        
                        if(_timeState != STATE_TIME.PAUSED && _currentTutorial == TUTORIAL.NONE)
                        {
                            _tween
                                .timer(0.1f)
                                .onComplete(delegate(){
                                    _setTimeState(STATE_TIME.SLOW_ENEMY);
                                });
                        }
                    }
                }
                else if(_closestEnemy.typeEnemy == TYPE_ENEMY.SPEAR_COUNTER || _closestEnemy.typeEnemy == TYPE_ENEMY.SHIELD_COUNTER)
                {
                    // Without a counter, a counter-type enemy's box hits once: canAttackHit is
                    // cleared before ATTACK_HIT is dispatched with player false, and a random
                    // grunt plays.
                    if(_closestEnemy.canAttackHit)
                    {
                        _closestEnemy.canAttackHit = false;
                        
                        WMCloud
                            .instance
                            .dispatcher
                            .dispatchEvent(new WMEvent(EVENT.ATTACK_HIT, new WMDictionary<string,object>{{"player", false}}));
                        switch (WMCloud.instance.random.getRandomInt(0, 2))
                        {
                            case 0:
                                WMCloud.instance.sound.playClip(SOUND.ha, 0.3f, true, false, false, (0.7f + 0.2f * UnityEngine.Random.value));
                                break;
                            case 1:
                                WMCloud.instance.sound.playClip(SOUND.hah3, 0.3f, true, false, false, (0.7f + 0.2f * UnityEngine.Random.value));
                                break;
                            case 2:
                                WMCloud.instance.sound.playClip(SOUND.huhh1, 0.3f, true, false, false, (0.7f + 0.2f * UnityEngine.Random.value));
                                break;
                        }
                    }
                }
            }
        }
        
        // DESTRUCTIBLE
        _closestDestructible = _findClosestDestructible();
        // Only destructibles whose objects are active in the scene can collide.
        if(!ReferenceEquals(_closestDestructible, null) && _closestDestructible.root.activeInHierarchy)
        {
            if(_player.hitbox.bounds.Intersects(_closestDestructible.hitbox.bounds))
            {
                _setTimeState(STATE_TIME.NORMAL);
                _closestDestructible.takeDamage(null);
                // The player takes one hit, or two with the HEARTY weapon special. Then comes a
                // small rebound and a combo reset without the player being moved back, since the
                // rebound moves it.
                _player.takeDamage(null, "destructible");
                switch(SaveData.savedGame.currWeapon.special)
                {
                    case WEAPON_SPECIAL.HEARTY:
                        _player.takeDamage(null, "destructible");
                        break;
                }
                _reboundPlayer(_REBOUND_SMALL);
                _doAttackHitEffects(true);
                _resetCombo(false);
                WMCloud
                    .instance
                    .dispatcher
                    .dispatchEvent(new WMEvent(EVENT.DISABLE_INPUT, new WMDictionary<string,object>{{"time", 0.35f}}));
            }
        }
        
        // FALLING ARROWS
        _closestFallingArrow = _findClosestFallingArrow();
        if(!ReferenceEquals(_closestFallingArrow, null))
        {
            // dyingTimerActive keeps an arrow that is already dying from hitting twice.
            if(_player.hitbox.bounds.Intersects(_closestFallingArrow.hitbox.bounds) && _closestFallingArrow.dyingTimerActive == false)
            {
                _setTimeState(STATE_TIME.NORMAL);
                _closestFallingArrow.die();
                
                // SHAKES
                _cameraShakeFlat = new WMPoint(-300f, -300f, 0f);
                _cameraShakeMult = new WMPoint(700f, 700f, 0f);
                _timerShake = 0.4f;

                _tween.tween(_cameraShakeFlat, _timerShake, new Dictionary<string,float>{{"x", 0f},{"y", 0f}}, true, EASE.EASE_LINEAR);
                _tween.tween(_cameraShakeMult, _timerShake, new Dictionary<string,float>{{"x", 0f},{"y", 0f}}, true, EASE.EASE_LINEAR);
                
                // attacking
                if(_player.state != STATE_CHARACTER.COUNTER)
                {
                    _player.takeDamage(null, "falling_arrow");
                    switch(SaveData.savedGame.currWeapon.special)
                    {
                        case WEAPON_SPECIAL.HEARTY:
                            _player.takeDamage(null, "falling_arrow");
                            break;
                    }
                    _doAttackHitEffects(true);
                    _resetCombo(false);
                    WMCloud
                        .instance
                        .dispatcher
                        .dispatchEvent(new WMEvent(EVENT.DISABLE_INPUT, new WMDictionary<string,object>{{"time", 0.35f}}));
                    // From world 3 on, a rock smash sound is added to the hit.
                    if(WMCloud.instance.getInt(CLOUD.INT_WORLD) >= 3)
                    {
                        WMCloud
                            .instance
                            .sound
                            .playClip(SOUND.maa_sfx_rocksmash, 0.4f, false, false, false, (0.85f + (0.3f * UnityEngine.Random.value)));
                    }
                }
                else
                {
                    // Worlds up to 2 play four alternating clips at 0, 0.1, 0.2 and 0.3 s; later
                    // worlds play two clips at once.
                    if(WMCloud.instance.getInt(CLOUD.INT_WORLD) <= 2)
                    {
                        WMCloud
                            .instance
                            .sound
                            .playClip(SOUND.Tomahawk1, 0.25f, false, false, false, (0.85f + (0.3f * UnityEngine.Random.value)));
                        
                        _tween
                            .timer(0.1f)
                            .onComplete(delegate(){
                                WMCloud
                                    .instance
                                    .sound
                                    .playClip(SOUND.Tomahawk2, 0.25f, false, false, false, (0.85f + (0.3f * UnityEngine.Random.value)));
                            });
                        _tween
                            .timer(0.2f)
                            .onComplete(delegate(){
                                WMCloud
                                    .instance
                                    .sound
                                    .playClip(SOUND.Tomahawk1, 0.25f, false, false, false, (0.85f + (0.3f * UnityEngine.Random.value)));
                            });
                        _tween
                            .timer(0.3f)
                            .onComplete(delegate(){
                                WMCloud
                                    .instance
                                    .sound
                                    .playClip(SOUND.Tomahawk2, 0.25f, false, false, false, (0.85f + (0.3f * UnityEngine.Random.value)));
                            });
                    }
                    else
                    {
                        WMCloud
                            .instance
                            .sound
                            .playClip(SOUND.metal_dang2_low, 0.3f, false, false, false, (0.5f + (0.3f * UnityEngine.Random.value)));
                        WMCloud
                            .instance
                            .sound
                            .playClip(SOUND.maa_sfx_rockhit, 0.5f, false, false, false, (0.85f + (0.3f * UnityEngine.Random.value)));
                    }
                }
            }
            
            // arrow rise, fall and warning flash
            foreach(FallingArrow fa in _fallingArrows)
            {
                // Rise, fall and warning distances are the FallingArrow constants times the
                // current speed, so they act as lead times. If DIST_START_ARROW_RISE were 2, an
                // arrow would rise within 740 units at speed 370, and a stopped player triggers
                // nothing.
                float tempDistRise = FallingArrow.DIST_START_ARROW_RISE * _speed;
                if(Math.Abs(fa.pos.x - _player.pos.x) < tempDistRise && 
                   _timeState != STATE_TIME.SLOW_ALL &&
                   _player.moveSpeed != _SPEED_PLAYER_SLOWMO)
                {
                    fa.rise();
                }
                
                float tempDistFall = FallingArrow.DIST_START_ARROW_FALL * _speed;
                if(Math.Abs(fa.pos.x - _player.pos.x) < tempDistFall &&
                   _timeState != STATE_TIME.SLOW_ALL &&
                   _player.moveSpeed != _SPEED_PLAYER_SLOWMO)
                {
                    fa.fall();
                }
                
                float tempDistWarnStart = FallingArrow.DIST_START_WARNING_FLASH * _speed;
                if(Math.Abs(fa.pos.x - _player.pos.x) < tempDistWarnStart &&
                   _timeState != STATE_TIME.SLOW_ALL &&
                   _player.moveSpeed != _SPEED_PLAYER_SLOWMO)
                {
                    float tempDistWarnEnd = FallingArrow.DIST_STOP_WARNING_FLASH * _speed;
                    // The warning stays on while the arrow is farther than the stop distance and
                    // switches off once it is closer.
                    if(fa.pos.x - _player.pos.x > tempDistWarnEnd)
                    {
                        fa.warning = true;
                    }
                    else
                    {
                        fa.warning = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds a slow sway to the stable camera position during unpaused gameplay, then copies it to
    /// the camera with any shake offset.
    /// </summary>
    private void _updateCamera(float dt)
    {
        if(_fightState == STATE_FIGHT.GAMEPLAY && _timeState != STATE_TIME.PAUSED)
        {
            // The phase advances 2 radians per second; the cosine and sine push y by up to 12 and
            // z by up to 9 units per second.
            _cameraDrift.y += dt * 2f;
            _cameraDrift.z += dt * 2f;

            _stableCameraPos.y += Mathf.Cos(_cameraDrift.y) * 12f * dt;
            _stableCameraPos.z += Mathf.Sin(_cameraDrift.z) * 9f * dt;
        }

        if(_timerShake > 0f)
        {
            _timerShake -= dt;
            
            // Offset = flat × dt + random factor × mult × dt. At −600 flat, 1400 mult and dt 0.016
            // it ranges from −9.6 to +12.8. Only x and y shake; z is copied directly.
            float tempShakeX = _cameraShakeFlat.x * dt + WMCloud.instance.random.getRandomFloat(0f, 1f) * (_cameraShakeMult.x * dt);
            float tempShakeY = _cameraShakeFlat.x * dt + WMCloud.instance.random.getRandomFloat(0f, 1f) * (_cameraShakeMult.y * dt);
            
            _camera.pos.x = _stableCameraPos.x + tempShakeX;
            _camera.pos.y = _stableCameraPos.y + tempShakeY;
            _camera.pos.z = _stableCameraPos.z;

            // When the shake ends, the camera snaps back to the stable position.
            if(_timerShake <= 0f)
            {
                _timerShake = 0f;
                _camera.pos.x = _stableCameraPos.x;
                _camera.pos.y = _stableCameraPos.y;
            }
        }
        else
        {
            _camera.pos.x = _stableCameraPos.x;
            _camera.pos.y = _stableCameraPos.y;
            _camera.pos.z = _stableCameraPos.z;
        }
    }

    /// <summary>
    /// Tweens the stable camera position toward a zoom depth pZ: y = _CAMERA_START_Y + pZ/3 and z =
    /// _CAMERA_START_Z + pZ, eased out over pTime, with x shifted by pX from where it is now.
    /// </summary>
    private void _zoomCamera(float pTime, float pZ, float pX = 0)
    {
        // During a QTE, pull-backs beyond _CAMERA_START_Z are ignored.
        if(_qteState != QTE_STATE.NONE && pZ < _CAMERA_START_Z)
        {
            return;
        }
        
        float tempCamX = _stableCameraPos.x + pX;
        float tempCamY = _CAMERA_START_Y + pZ / 3f;
        float tempCamZ = _CAMERA_START_Z + pZ;

        // With pX 0 the x axis is not tweened, so _updateMovement's follow keeps control of it.
        if(pX == 0f)
		{
            _tween
                .tween(_stableCameraPos, pTime, new Dictionary<string, float>{{"y", tempCamY}, {"z", tempCamZ}}, true, EASE.EASE_CUBIC_OUT);
		}
		else
		{
            _tween
                .tween(_stableCameraPos, pTime, new Dictionary<string, float>{{"x", tempCamX}, {"y", tempCamY}, {"z", tempCamZ}}, true, EASE.EASE_CUBIC_OUT);
		}
    }

    /// <summary>
    /// Returns the nearest living enemy strictly ahead of the player and within 10000 units. Ties
    /// keep the earlier list entry. An empty list or no match gives null.
    /// </summary>
    private Enemy _findClosestEnemy()
    {
        if(_enemies.Count < 1)
        {
            return null;
        }

        float tempLeastDist = 10000f;
        Enemy tempClosestEnemy = null;
        
        foreach(Enemy enemy in _enemies)
        {
            if(System.Math.Abs(_player.pos.x - enemy.pos.x) < tempLeastDist && _player.pos.x < enemy.pos.x && enemy.isAlive)
            {
                tempLeastDist = System.Math.Abs(_player.pos.x - enemy.pos.x);
                tempClosestEnemy = enemy;
            }
        }
		
        // _qteEnemy is also cleared when it differs from the _closestEnemy field as it stood
        // before this call, since callers assign the result afterwards.
        if(!ReferenceEquals(_qteEnemy, null) && _qteEnemy != _closestEnemy)
        {
            _qteEnemy = null;
        }
		
        return tempClosestEnemy;
    }

    /// <summary>
    /// Same scan as _findClosestEnemy for destructibles: alive, strictly ahead, nearest within
    /// 10000, else null.
    /// </summary>
    private Destructible _findClosestDestructible()
    {
        if(_destructibles.Count < 1)
        {
            return null;
        }
        
        float tempLeastDist = 10000f;
        Destructible tempClosestDest = null;
        
        foreach(Destructible destructible in _destructibles)
        {
            if(System.Math.Abs(_player.pos.x - destructible.pos.x) < tempLeastDist && _player.pos.x < destructible.pos.x && destructible.isAlive)
            {
                tempLeastDist = System.Math.Abs(_player.pos.x - destructible.pos.x);
                tempClosestDest = destructible;
            }
        }

        return tempClosestDest;
    }
    
    /// <summary>
    /// Same scan for falling arrows: alive, strictly ahead, nearest within 10000, else null.
    /// </summary>
    private FallingArrow _findClosestFallingArrow()
    {
        if(_fallingArrows.Count < 1)
        {
            return null;
        }
        
        float tempLeastDist = 10000f;
        FallingArrow tempClosestFallingArrow = null;
        
        foreach(FallingArrow fa in _fallingArrows)
        {
            if(System.Math.Abs(_player.pos.x - fa.pos.x) < tempLeastDist && _player.pos.x < fa.pos.x && fa.isAlive)
            {
                tempLeastDist = System.Math.Abs(_player.pos.x - fa.pos.x);
                tempClosestFallingArrow = fa;
            }
        }

        return tempClosestFallingArrow;
    }
    
    /// <summary>
    /// Attack time × current speed, for example 0.4 × 370 = 148 units. It drops to 0 when the
    /// player is stopped.
    /// </summary>
    private float _getBestAttackDistance(float dt)
    {
        float tempMoveSpeed = _speed;
        return _player.getAttackTime() * tempMoveSpeed;
    }
    
    // events
    override protected void _addEventListeners()
    {
        // Each listener added here has a matching removal in _removeEventListeners; both lists
        // must change together or handlers will outlive the level.
        base._addEventListeners();
        
        WMCloud.instance.dispatcher.addEventListener(EVENT.INPUT_HIGH, _inputAttackHigh);
        WMCloud.instance.dispatcher.addEventListener(EVENT.INPUT_LOW, _inputAttackLow);
        WMCloud.instance.dispatcher.addEventListener(EVENT.INPUT_RIGHT, _inputAttackRight);
        WMCloud.instance.dispatcher.addEventListener(EVENT.COUNTER_START, _counterStart);
        WMCloud.instance.dispatcher.addEventListener(EVENT.COUNTER_END, _counterEnd);
        WMCloud.instance.dispatcher.addEventListener(EVENT.SPAWN_WORLD_FIGHTING_PARTICLE, _spawnParticle);
        WMCloud.instance.dispatcher.addEventListener(EVENT.SPAWN_EFFECT, _spawnEffect);
        WMCloud.instance.dispatcher.addEventListener(EVENT.HELP_PAUSE, _helpPause);
        WMCloud.instance.dispatcher.addEventListener(EVENT.ATTACK_HIT, _attackHit);
        WMCloud.instance.dispatcher.addEventListener(EVENT.SLOW_TIME, _slowTime);
        WMCloud.instance.dispatcher.addEventListener(EVENT.FLASH_SCREEN, _flashScreen);
        WMCloud.instance.dispatcher.addEventListener(EVENT.SHAKE_CAMERA, _shakeCamera);
		WMCloud.instance.dispatcher.addEventListener(EVENT.QTE_ATTACK_COMPLETE, _qteAttackComplete);
		WMCloud.instance.dispatcher.addEventListener(EVENT.ELITE_QTE_END, _endEliteQTE);
		WMCloud.instance.dispatcher.addEventListener(EVENT.DO_NUKE, _doNuke);
		WMCloud.instance.dispatcher.addEventListener(EVENT.CALC_CURRENT_LEVEL_TIME, _calcCurrentLevelTime);
		WMCloud.instance.dispatcher.addEventListener(EVENT.CALC_TIME_PAUSED, _calcTimePaused);
    }
    
    /// <summary>
    /// Removes exactly the handlers registered in _addEventListeners, after the base class removes
    /// its own.
    /// </summary>
    override protected void _removeEventListeners()
    {
        base._removeEventListeners();
        
        WMCloud.instance.dispatcher.removeEventListener(EVENT.INPUT_HIGH, _inputAttackHigh);
        WMCloud.instance.dispatcher.removeEventListener(EVENT.INPUT_LOW, _inputAttackLow);
        WMCloud.instance.dispatcher.removeEventListener(EVENT.INPUT_RIGHT, _inputAttackRight);
        WMCloud.instance.dispatcher.removeEventListener(EVENT.COUNTER_START, _counterStart);
        WMCloud.instance.dispatcher.removeEventListener(EVENT.COUNTER_END, _counterEnd);
        WMCloud.instance.dispatcher.removeEventListener(EVENT.SPAWN_WORLD_FIGHTING_PARTICLE, _spawnParticle);
        WMCloud.instance.dispatcher.removeEventListener(EVENT.SPAWN_EFFECT, _spawnEffect);
        WMCloud.instance.dispatcher.removeEventListener(EVENT.HELP_PAUSE, _helpPause);
        WMCloud.instance.dispatcher.removeEventListener(EVENT.ATTACK_HIT, _attackHit);
        WMCloud.instance.dispatcher.removeEventListener(EVENT.SLOW_TIME, _slowTime);
        WMCloud.instance.dispatcher.removeEventListener(EVENT.FLASH_SCREEN, _flashScreen);
        WMCloud.instance.dispatcher.removeEventListener(EVENT.SHAKE_CAMERA, _shakeCamera);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.QTE_ATTACK_COMPLETE, _qteAttackComplete);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.ELITE_QTE_END, _endEliteQTE);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.DO_NUKE, _doNuke);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.CALC_CURRENT_LEVEL_TIME, _calcCurrentLevelTime);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.CALC_TIME_PAUSED, _calcTimePaused);
    }

    /// <summary>
    /// Writes the level time so far. It is 0 while still in START; otherwise it is elapsed real
    /// seconds minus paused time. It also stamps _pauseTime as the start of a pause for
    /// _calcTimePaused.
    /// </summary>
    private void _calcCurrentLevelTime(WMEvent pEvent)
    {
        if(_fightState == STATE_FIGHT.START)
        {
            WMCloud.instance.setInt(CLOUD.INT_LEVEL_TIME, 0);
        }
        else
        {
            _endTime = Time.realtimeSinceStartup;
            WMCloud.instance.setInt(CLOUD.INT_LEVEL_TIME, (int)(_endTime - _startTime - _totalTimePaused));
            _pauseTime = Time.realtimeSinceStartup;
        }
        Debug.Log("start time: " + _startTime + " current time: " + _endTime + " paused time: " + _totalTimePaused);
    }

    /// <summary>
    /// Adds the span since _pauseTime was stamped. It depends on CALC_CURRENT_LEVEL_TIME having run
    /// first; with no stamp since unlock nothing is added.
    /// </summary>
    private void _calcTimePaused(WMEvent pEvent)
    {
        if(_pauseTime > 0f)
        {
            _totalTimePaused += Time.realtimeSinceStartup - _pauseTime;
        }
        Debug.Log("Amount Time Paused: " + _totalTimePaused);
    }

    /// <summary>
    /// The level clock starts, with pause totals cleared, when input first unlocks.
    /// </summary>
    override protected void _onInputUnlock(WMEvent pEvent)
    {
        base._onInputUnlock(pEvent);

        _startTime = Time.realtimeSinceStartup;
        _pauseTime = 0f;
        _totalTimePaused = 0f;
    }

    // event handlers
    private void _attackHigh()
    {
        // A HIGH tutorial is completed only while time is paused and the wait timer is below zero.
        // Otherwise the attack plays, and attacking also ends an ATTACK_2 or WALL tutorial that is
        // showing.
        if(_timeState == STATE_TIME.PAUSED && 
           _tutorialWaitTimer < 0f && 
           _currentTutorial == TUTORIAL.HIGH)
        {
            _player.attackHigh(false);
            _endTutorial(TUTORIAL.HIGH);
        }
        else
        {
            _player.attackHigh(false);
            
            if(_currentTutorial == TUTORIAL.SPEAR_ATTACK_2)
            {
                _endTutorial(TUTORIAL.SPEAR_ATTACK_2);
            }
            if(_currentTutorial == TUTORIAL.SHIELD_ATTACK_2)
            {
                _endTutorial(TUTORIAL.SHIELD_ATTACK_2);
            }
            if(_currentTutorial == TUTORIAL.WALL)
            {
                _endTutorial(TUTORIAL.WALL);
            }
        }
    }

    /// <summary>
    /// Same as _attackHigh for the LOW tutorial.
    /// </summary>
    private void _attackLow()
    {
        if(_timeState == STATE_TIME.PAUSED && 
           _tutorialWaitTimer < 0f && 
           _currentTutorial == TUTORIAL.LOW)
        {
            _player.attackLow(false);
            _endTutorial(TUTORIAL.LOW);
        }
        else
        {
            _player.attackLow(false);
            
            if(_currentTutorial == TUTORIAL.SPEAR_ATTACK_2)
            {
                _endTutorial(TUTORIAL.SPEAR_ATTACK_2);
            }
            if(_currentTutorial == TUTORIAL.SHIELD_ATTACK_2)
            {
                _endTutorial(TUTORIAL.SHIELD_ATTACK_2);
            }
            if(_currentTutorial == TUTORIAL.WALL)
            {
                _endTutorial(TUTORIAL.WALL);
            }
        }
    }
    
    /// <summary>
    /// Ignored while paused, outside GAMEPLAY, during a QTE, or while the player's noAttackTimer
    /// runs.
    /// </summary>
    private void _inputAttackHigh(WMEvent pEvent)
    {
        if(ConstantsApp.isPaused || _fightState != STATE_FIGHT.GAMEPLAY || _qteState != QTE_STATE.NONE || _player.noAttackTimer > 0f)
        {
            return;
        }
        
        // && binds tighter than ||. With normal controls the LOW tutorial rejects this input; with
        // inverted controls the HIGH tutorial does. The RIGHT tutorial always rejects it.
        if(_currentTutorial == TUTORIAL.LOW && !WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS) || 
           _currentTutorial == TUTORIAL.HIGH && WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS) ||
           _currentTutorial == TUTORIAL.RIGHT)
        {
            return;
        }
        
        // Any counter is ended before the attack starts.
        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.COUNTER_END));

        switch(_timeState)
        {
            case STATE_TIME.SLOW_ENEMY:
                {
                    // In SLOW_ENEMY the player's animation speed becomes the same factor 6 that
                    // divides time in that state.
                    _player.moveSpeed = _SLOW_ENEMY_TIME;
                }
                break;
        }
        // Each attack pauses the ramp for 0.2 s and cuts speed to a quarter, for example 370 to
        // 92.5.
        _speedPauseTimer = _SPEED_PAUSE_ATTACK;
        _speed /= 4;

        // Inverted controls swap which attack the high input performs.
        if(WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS))
        {
            _attackLow();
        }
        else
        {
            _attackHigh();
        }
    }
    
    /// <summary>
    /// Mirror of _inputAttackHigh, with the tutorial checks and the inverted mapping swapped.
    /// </summary>
    private void _inputAttackLow(WMEvent pEvent)
    {
        if(ConstantsApp.isPaused || _fightState != STATE_FIGHT.GAMEPLAY || _qteState != QTE_STATE.NONE || _player.noAttackTimer > 0f)
        {
            return;
        }
        
        if(_currentTutorial == TUTORIAL.HIGH && !WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS) || 
           _currentTutorial == TUTORIAL.LOW && WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS) ||
           _currentTutorial == TUTORIAL.RIGHT)
        {
            return;
        }
        
        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.COUNTER_END));

        switch(_timeState)
        {
            case STATE_TIME.SLOW_ENEMY:
                {
                    _player.moveSpeed = _SLOW_ENEMY_TIME;
                }
                break;
        }
        _speedPauseTimer = _SPEED_PAUSE_ATTACK;
        _speed /= 4;
        
        if(WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS))
        {
            _attackHigh();
        }
        else
        {
            _attackLow();
        }
    }
    
    /// <summary>
    /// Same gating as the other attack inputs; the HIGH and LOW tutorials reject a right attack.
    /// Completing the RIGHT tutorial also clears its saved flag directly.
    /// </summary>
    private void _inputAttackRight(WMEvent pEvent)
    {
        if(ConstantsApp.isPaused || _fightState != STATE_FIGHT.GAMEPLAY || _qteState != QTE_STATE.NONE || _player.noAttackTimer > 0f)
        {
            return;
        }
        
        if(_currentTutorial == TUTORIAL.HIGH || _currentTutorial == TUTORIAL.LOW)
        {
            return;
        }

        switch(_timeState)
        {
            case STATE_TIME.SLOW_ENEMY:
                {
                    _player.moveSpeed = _SLOW_ENEMY_TIME;
                }
                break;
        }
        _speedPauseTimer = _SPEED_PAUSE_ATTACK;
        _speed /= 4;
        
        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.COUNTER_END));

        if(_timeState == STATE_TIME.PAUSED && 
           _tutorialWaitTimer < 0f && 
           _currentTutorial == TUTORIAL.RIGHT)
        {
            _player.attackRight(false);
            _endTutorial(TUTORIAL.RIGHT);
            SaveData.savedGame.tutorialRight = false;
        }
        else
        {
            _player.attackRight(false);

            if(_currentTutorial == TUTORIAL.SPEAR_ATTACK_2)
            {
                _endTutorial(TUTORIAL.SPEAR_ATTACK_2);
            }
            if(_currentTutorial == TUTORIAL.SHIELD_ATTACK_2)
            {
                _endTutorial(TUTORIAL.SHIELD_ATTACK_2);
            }
            if(_currentTutorial == TUTORIAL.WALL)
            {
                _endTutorial(TUTORIAL.WALL);
            }
        }
    }
    
    /// <summary>
    /// Starts the player's counter unless the game is paused, not in GAMEPLAY, in a QTE, or showing
    /// a tutorial that expects a different input.
    /// </summary>
    private void _counterStart(WMEvent pEvent)
    {
        Debug.Log(ConstantsApp.isPaused + " || " + (!(_fightState == STATE_FIGHT.GAMEPLAY)) + " || " + (!(_qteState == QTE_STATE.NONE)));
        if(ConstantsApp.isPaused || _fightState != STATE_FIGHT.GAMEPLAY || _qteState != QTE_STATE.NONE)
        {
            return;
        }
        
        if(_currentTutorial == TUTORIAL.HIGH || 
           _currentTutorial == TUTORIAL.LOW ||
           _currentTutorial == TUTORIAL.WRONG ||
           _currentTutorial == TUTORIAL.SPEAR_ATTACK_2 ||
           _currentTutorial == TUTORIAL.WALL ||
           _currentTutorial == TUTORIAL.SHIELD_ATTACK_2)
        {
            return;
        }

        // Uses ≤ 0 for the wait timer, while the attack tutorials need it strictly below 0.
        if(_timeState == STATE_TIME.PAUSED && 
            _tutorialWaitTimer <= 0f && 
            _currentTutorial != TUTORIAL.NONE)
        {
            switch(_currentTutorial)
            {         
                case TUTORIAL.COUNTER:
                    _endTutorial(TUTORIAL.COUNTER);
                    SaveData.savedGame.tutorialCounter = false;
                    break;
                    
                // The ATTACK_1 and ATTACK_3 tutorials enter tutorial-counter mode, so releasing
                // the counter raises the ATTACK_2 help pause.
                case TUTORIAL.SPEAR_ATTACK_1:
                    _flagIsTutCountering = true;
                    _endTutorial(TUTORIAL.SPEAR_ATTACK_1);
                    SaveData.savedGame.tutorialSpearAtk1 = false;
                    break;

                case TUTORIAL.SPEAR_ATTACK_3:
                    _flagIsTutCountering = true;
                    _endTutorial(TUTORIAL.SPEAR_ATTACK_3);
                    SaveData.savedGame.tutorialSpearAtk3 = false;
                    break;
                    
                case TUTORIAL.SHIELD_ATTACK_1:
                    _flagIsTutCountering = true;
                    _endTutorial(TUTORIAL.SHIELD_ATTACK_1);
                    SaveData.savedGame.tutorialShieldAtk1 = false;
                    break;
                    
                case TUTORIAL.SHIELD_ATTACK_3:
                    _flagIsTutCountering = true;
                    _endTutorial(TUTORIAL.SHIELD_ATTACK_3);
                    SaveData.savedGame.tutorialShieldAtk3 = false;
                    break;
                    
                case TUTORIAL.FALLING:
                    _endTutorial(TUTORIAL.FALLING);
                    SaveData.savedGame.tutorialFalling = false;
                    break;
                    
                default:
                    break;
            }
        }

        _player.counter();
    }

    /// <summary>
    /// Ends an active counter. In tutorial-counter mode it raises SPEAR_ATTACK_2 if that saved flag
    /// is still set, otherwise SHIELD_ATTACK_2.
    /// </summary>
    private void _counterEnd(WMEvent pEvent)
    {
        if(_player.state == STATE_CHARACTER.COUNTER)
        {
            _player.endCounter(true);
        }
        
        if(_flagIsTutCountering)
        {
            if(SaveData.savedGame.tutorialSpearAtk2)
            {
                WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.HELP_PAUSE, new WMDictionary<string,object>{{"tutorial", (int)TUTORIAL.SPEAR_ATTACK_2}}));
            }
            else
            {
                WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.HELP_PAUSE, new WMDictionary<string,object>{{"tutorial", (int)TUTORIAL.SHIELD_ATTACK_2}}));
            }
        }
    }
	
	/// <summary>
	/// Only sets a flag; update re-enters EXECUTE_INPUT on the next GAMEPLAY frame.
	/// </summary>
	private void _qteAttackComplete(WMEvent pEvent)
	{
        Debug.Log("[WorldFighting](_qteAttackComplete) AnimationQTEComplete fired!");

        _qteAttackFinished = true;
    }
	
	/// <summary>
	/// Stores the outcome and sets the index to -1, so the first EXECUTE_INPUT raises it to 0 and
	/// plays results[0]. An empty results list takes the failed path.
	/// </summary>
	private void _endEliteQTE(WMEvent pEvent)
	{
		_qtePassed = pEvent.data.getBool("pass");
		_qteResults = pEvent.data.getObject<List<QTEResultData>>("results");
		_qteResultIndex = -1;
		
        Debug.Log(_qteResults.Count);
		_setQTEState(QTE_STATE.EXECUTE_INPUT);
	}

    /// <summary>
    /// Blocked with no nukes and no infinite-attacks store balance, if one was already used this
    /// level, during a tutorial, or in tutorial-counter mode.
    /// </summary>
    private void _doNuke(WMEvent pEvent)
    {
        if(((SaveData.savedGame.numNukes <= 0) && (StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) <= 0)) || WMCloud.instance.getBool(CLOUD.BOOL_NUKE_USED) || _currentTutorial != TUTORIAL.NONE || _flagIsTutCountering)
        {
            return;
        }
        
        WMCloud.instance.setBool(CLOUD.BOOL_NUKE_USED, true);
        // The saved count drops by one and is saved straight away.
        SaveData.savedGame.numNukes--;
        SaveData.Save();
        
        _speed = 0f;
        _speedPauseTimer = 0.75f;
        _player.animate("charge");
        
        // Random.Range with int bounds excludes the maximum, so each of the two nuke assets has an
        // even chance.
        if(UnityEngine.Random.Range(0,2) == 0)
        {
            _nukeParticles = _elementManager.addElement<ParticleElement>(new ParticleElement(ASSET.Nuke_Arrows, SPRITE.NONE));
        }
        else
        {
            _nukeParticles = _elementManager.addElement<ParticleElement>(new ParticleElement(ASSET.Nuke_Catipult, SPRITE.NONE));
        }
        
        _nukeParticles.pos.to(_player.pos.x, _player.pos.y, _player.pos.z + 10);
        
        // The player stops for 0.75 s to charge; nuke damage starts after 0.25 s.
        _tween
            .timer(0.25f)
            .onComplete(delegate(){
                _nukeActive = true;
            });
    }

    /// <summary>
    /// Resolves an ATTACK_HIT event: a fake attack, a player swing against the nearest enemy and
    /// destructible, or an enemy swing against the player. Nothing runs while _closestEnemy is
    /// null, including the destructible check.
    /// </summary>
    private void _attackHit(WMEvent pEvent)
    {
        if(_closestEnemy == null)
        {
            return;
        }

        // A fake attack gives a faint white flash and a 0.5-second input block.
        if(pEvent.data.getBool("fakeAttack"))
        {
            _flashBG.setColorInt(255, 255, 255, 70);
            _tween.tween(_flashBG, 0.15f, new Dictionary<string, float>{{"alpha", 0f}}, true, EASE.EASE);
            WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.DISABLE_INPUT, new WMDictionary<string, object>{{"time", 0.5f}}));
        }
        else
        {
            if(pEvent.data.getBool("player"))
            {
                _closestEnemy = _findClosestEnemy();
                if(_closestEnemy != null)
                {
                    if(_player.attackBox.bounds.Intersects(_closestEnemy.hitbox.bounds))
                    {
                        // A hit counts when the attack type matches the enemy type, or for any
                        // swing during a QTE.
                        if((_player.typeAttack == TYPE_ATTACK.LOW && _closestEnemy.typeEnemy == TYPE_ENEMY.LOW) ||
                           (_player.typeAttack == TYPE_ATTACK.HIGH && _closestEnemy.typeEnemy == TYPE_ENEMY.HIGH) ||
                           (_player.typeAttack == TYPE_ATTACK.RIGHT && _closestEnemy.typeEnemy == TYPE_ENEMY.RIGHT) ||
						   _qteState != QTE_STATE.NONE)
                        {
                            _player.resetAttackTimer();
                            _closestEnemy.takeDamage(pEvent.data.getObject<WMPoint>("flight"));
							
                            _soundSwordClang();
							
                            _doAttackHitEffects(false);
							
							// Combo and heads are only awarded outside a QTE.
							switch(_qteState)
							{
								case QTE_STATE.NONE:
		                            _increaseCombo();
		                            if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) >= ConstantsApp.MAX_COMBO)
		                            {
		                                WMCloud.instance.modifyInt(CLOUD.INT_LEVEL_HEADS, 1);
		                            }
		                            break;
							}
                        }
                        else if(_closestEnemy.canRedo && _closestEnemy.typeEnemy != TYPE_ENEMY.ELITE && _closestEnemy.typeEnemy != TYPE_ENEMY.BOSS)
                        {
                            _setTimeState(STATE_TIME.NORMAL);
                            // A shield counter answers a wrong attack with its own attack.
                            if(_closestEnemy.typeEnemy == TYPE_ENEMY.SHIELD_COUNTER)
                            {
                                _setTimeState(STATE_TIME.NORMAL);
                                _closestEnemy.attack();
                            }
                            else
                            {
                                // Other enemies show the WRONG tutorial if it is pending, clink,
                                // and knock the player back 500 with an extra input block.
                                if(WMCloud.instance.getTutorial(TUTORIAL.WRONG))
                                {
                                    WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.HELP_PAUSE, new WMDictionary<string,object>{{"tutorial", (int)TUTORIAL.WRONG}}));
                                }
                                _soundSwordClink();
                                _slowEnemy = null;
                                _doAttackHitEffects(false, true);
                                _reboundPlayer(_REBOUND_LARGE);
                            }
                            _resetCombo(false);
                        }
                        else
                        {
                            // A wrong attack on an enemy that allows no retry resets the combo and
                            // moves the player back to the baseline. An enemy that started as a
                            // spear or shield counter but has since changed type then attacks.
                            _resetCombo(true);
                            if((_closestEnemy.typeOrig == TYPE_ENEMY.SPEAR_COUNTER && _closestEnemy.typeEnemy != TYPE_ENEMY.SPEAR_COUNTER) || 
                                (_closestEnemy.typeOrig == TYPE_ENEMY.SHIELD_COUNTER && _closestEnemy.typeEnemy != TYPE_ENEMY.SHIELD_COUNTER))
                            {
                                _setTimeState(STATE_TIME.NORMAL);
                                _closestEnemy.attack();
                            }
                        }
                    }

                    // The whoosh plays whenever a closest enemy was found, hit or miss.
                    _soundSwordWhoosh();

                }

                // A hit destructible takes damage, adds a combo point and blocks input for 0.35 s.
                _closestDestructible = _findClosestDestructible();
                if(_closestDestructible != null && _closestDestructible.root.activeInHierarchy)
                {
                    if(_player.attackBox.bounds.Intersects(_closestDestructible.hitbox.bounds))
                    {
                        _player.resetAttackTimer();
                        _closestDestructible.takeDamage(null);
                        _doAttackHitEffects(false);
                        _increaseCombo();
                        WMCloud
                            .instance
                            .dispatcher
                            .dispatchEvent(new WMEvent(EVENT.DISABLE_INPUT, new WMDictionary<string,object>{{"time", 0.35f}}));
                    }
                }
            }
            else
            {
                // The enemy's swing only matters if its attack box meets the player's hitbox;
                // otherwise its attack resets.
                if(_closestEnemy.attackBox.bounds.Intersects(_player.hitbox.bounds))
                {
                    // A counter blocks the swing, yet both sides take a hit. The player bashes and
                    // is pushed back 250.
                    if(_player.state == STATE_CHARACTER.COUNTER)
                    {
                        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.COUNTER_END));
                        _soundBlock();
                        _slowEnemy = null;
                        
                        _doAttackHitEffects(true);
                        _player.takeDamage(null, Database.instance.getEnemyString(_closestEnemy.typeOrig));
                        _closestEnemy.takeDamage(null);
                        _speed = 0f;
                        _speedPauseTimer = _SPEED_PAUSE_ATTACK;
                        _player.animate("bash");
                        _reboundPlayer(_REBOUND_SMALL);
                    }
                    else
                    {
                        // An unguarded hit deals one damage, or two with HEARTY, flashes red and
                        // resets the combo without moving the player.
                        _slowEnemy = null;
                        _player.takeDamage(null, Database.instance.getEnemyString(_closestEnemy.typeOrig));
                        switch(SaveData.savedGame.currWeapon.special)
                        {
                            case WEAPON_SPECIAL.HEARTY:
                                _player.takeDamage(null, Database.instance.getEnemyString(_closestEnemy.typeOrig));
                                break;
                        }
                        _doAttackHitEffects(true);
                        _resetCombo(false);
						
						// In a QTE the player stumbles and the elite may hit again. Outside one
						// the player slides back 250, and the attacking enemy takes damage too.
						switch(_qteState)
						{
							default:
								_player.animate("stumble_back");
								_qteEnemy.canAttackHit = true;
								break;
								
							case QTE_STATE.NONE:
								_speed = 0f;
								_speedPauseTimer = _SPEED_PAUSE_ATTACK;
								_player.animate("slide");
								_reboundPlayer(_REBOUND_SMALL);
		                        _closestEnemy.takeDamage(null);
								break;
						}
                    }
                }
                else
                {
                    _closestEnemy.resetAttack();
                }
            }  
        }
    }

    /// <summary>
    /// Knocks the player back by pDistance, a negative x offset, with input blocked, smoke spawned
    /// and the camera following.
    /// </summary>
    private void _reboundPlayer(float pDistance)
    {
        float tempFreeDelay = 0.5f;
        float tempRebDelay = 0.75f;

        // A small rebound (−250) frees input after 0.05 s; a large one (−500 or less) after 0.5 s.
        // The slide itself lasts 0.75 s.
        if(pDistance > _REBOUND_LARGE)
        {
            tempFreeDelay = 0.05f;
        }

        _player.rebound(tempRebDelay + tempFreeDelay);
        
        float tempRefDist = pDistance;
        // The player's target is its baseline plus pDistance. Example: camera x 1000, offset 250,
        // distance −250 puts the player at 500 and the camera at 750.
        float tempPlayerEndX = _stableCameraPos.x - _PLAYER_OFFSET + tempRefDist;
        float tempCamEndX = _stableCameraPos.x + tempRefDist;
        _speed = 0f;
        
        WMCloud
            .instance
            .dispatcher
            .dispatchEvent(new WMEvent(EVENT.DISABLE_INPUT, new WMDictionary<string, object>{{"time", tempFreeDelay}}));
        
        _player.moveSpeed = 1f;
        
        if(!ReferenceEquals(_closestEnemy, null))
        {
            _closestEnemy.animate("cheer");
        }

        // create smoke
        WMCloud
            .instance
            .dispatcher
            .dispatchEvent(new WMEvent(EVENT.SPAWN_EFFECT, 
                                       new WMDictionary<string, object>{
                                           {"prefab", (int)ASSET.Smoke_Collsion},
                                           {"x", _player.pos.x + (pDistance / 2)},
                                           {"y", _player.pos.y - 50},
                                           {"rotY", -90f}
                                       }));

        // A large rebound plays the slide at the free delay and resets the enemy's attack when the
        // slide ends. That delegate reads _closestEnemy when it fires.
        if(pDistance <= _REBOUND_LARGE)
        {
            _tween
                .timer(tempFreeDelay)
                .onComplete(delegate(){
                    _player.animate("slide");
                });
            _tween
                .timer(tempFreeDelay + tempRebDelay)
                .onComplete(delegate(){
                    _closestEnemy.resetAttack();
                });
        }
        
        // After the slide the run animation resumes unless the level has been lost.
        _tween
            .tween(_player.pos, tempRebDelay, new Dictionary<string, float>{{"x", tempPlayerEndX}}, false, EASE.EASE_CUBIC_OUT, tempFreeDelay)
            .onComplete(delegate(){
                if(_fightState != STATE_FIGHT.LOSE)
                {
                    _player.animate("run");
                }
            });
        
        _tween
            .tween(_stableCameraPos, tempRebDelay, new Dictionary<string, float>{{"x", tempCamEndX}}, true, EASE.EASE_CUBIC_OUT, tempFreeDelay);
    }
    
    /// <summary>
    /// comboAttack cycles 1 to 5 and picks the attack variant. After a reset to 0 it restarts at 1.
    /// </summary>
    private void _increaseCombo()
    {
        _player.comboAttack++;
        if(_player.comboAttack > 5)
        {
            _player.comboAttack = 1;
        }
        
        // The combo never passes MAX_COMBO. With COMBO_DOUBLE a second point is added if there is
        // still room.
        if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) < ConstantsApp.MAX_COMBO)
        {
            WMCloud.instance.modifyInt(CLOUD.INT_COMBO_COUNT, 1);
            switch(SaveData.savedGame.currWeapon.special)
            {
                case WEAPON_SPECIAL.COMBO_DOUBLE:
                    {
                        if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) < ConstantsApp.MAX_COMBO)
                        {
                            WMCloud.instance.modifyInt(CLOUD.INT_COMBO_COUNT, 1);
                        }
                    }
                    break;
            }
            
            // Achievements fire only when the count equals exactly 10 or 20 after this increase.
            if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) == 10)
            {
                AchievementManager.instance.unlockAchievement(ACHIEVEMENT.COMBO_CRAFTSMAN);
            }
            else if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) == 20)
            {
                AchievementManager.instance.unlockAchievement(ACHIEVEMENT.COMBO_GOD);
            }

            // The level's best combo is kept current.
            if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) > WMCloud.instance.getInt(CLOUD.INT_LEVEL_COMBO))
            {
                WMCloud.instance.setInt(CLOUD.INT_LEVEL_COMBO, WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT));
            }
            
            // Run speed rises with combo up to 60 over the start speed. Example: sword start 350
            // at half of MAX_COMBO gives 380.
            _SPEED_RUN = _SPEED_START + ((float)WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO) * 60f;

            // The player is nudged up to 50 units ahead of its baseline in 0.02 s, and the camera
            // pulls back up to 80 in depth.
            float tempOffsetX = _stableCameraPos.x - _PLAYER_OFFSET + ((float)WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO) * 50f;
            _tween
                .tween(_player.pos, 0.02f, new Dictionary<string, float>{{"x", tempOffsetX}}, false, EASE.EASE_CUBIC_OUT);
                
            _zoomCamera(0.5f, -((float)WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO) * 80f);
        }
    }

    /// <summary>
    /// Any call clears the perfect-level flag and saves the best combo. At combo 0 it returns
    /// early, so the player is not moved.
    /// </summary>
    private void _resetCombo(bool pMovePlayer = true)
    {
        WMCloud.instance.setBool(CLOUD.BOOL_PERFECT_LEVEL, false);
        if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) > WMCloud.instance.getInt(CLOUD.INT_LEVEL_COMBO))
        {
            WMCloud.instance.setInt(CLOUD.INT_LEVEL_COMBO, WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT));
        }

        if(WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) == 0)
        {
            return;
        }
        
        WMCloud.instance.setInt(CLOUD.INT_COMBO_COUNT, 0);
        _player.comboAttack = 0;
        
        // The speed target drops back to the weapon's start speed. The current speed is left alone
        // for the ramp to reach it.
        _SPEED_RUN = _SPEED_START;

        // Outside a QTE the player may be tweened back to its baseline over 0.2 s.
        if(pMovePlayer && _qteState == QTE_STATE.NONE)
        {
            _tween
                .tween(_player.pos, 0.2f, new Dictionary<string, float>{{"x", _stableCameraPos.x - _PLAYER_OFFSET}}, false, EASE.EASE_CUBIC_OUT);
        }
    }
    
    /// <summary>
    /// Flash, input lock and particles for a hit. pIsPlayer true means the player was hit.
    /// </summary>
    private void _doAttackHitEffects(bool pIsPlayer, bool pIsRebound = false)
    {
        float tempTime = 0.007f;
        float tempDelay = 0f;
        
        // The player stops at once and a red flash fades over 0.5 s after 0.1 s; input is blocked
        // for 0.5 s.
        if(pIsPlayer)
        {
            _speed = 0f;
            tempTime = 0.5f;
            tempDelay = 0.1f;
            _flashBG.setColorInt(255, 0, 0, 150);
            WMCloud
                .instance
                .dispatcher
                .dispatchEvent(new WMEvent(EVENT.DISABLE_INPUT, new WMDictionary<string,object>{{"time", 0.5f}}));
            
            // During a QTE an elite slash particle is shown, except in world 4.
            if(_qteState != QTE_STATE.NONE && WMCloud.instance.getInt(CLOUD.INT_WORLD) != 4)
            {
                ConstantsEvent.spawnWorldFightingParticle(TYPE_PARTICLE.SLASH, SPRITE.elite_slash_1, ANIM.Particle_swing_qteslash, _player.pos.x + 150f, -110f, -150f, 1f, 0f, 0f, 0f, 0f, 0f, 180f);
            }

            // _speedPauseTimer is not set here, so the speed is zeroed again 0.3 s later in case
            // the ramp restarted.
            _tween
                .timer(0.3f)
                .onComplete(delegate(){
                    _speed = 0f;
                });
        }
        else
        {
            // An enemy hit gives a white flash that is gone after 0.007 s, plus a hit spark at the
            // front of the player's attack box unless a nuke is running.
            _flashBG.setColorInt(255, 255, 255, 100);

            if(!_nukeActive)
            {
                ConstantsEvent.spawnWorldFightingParticle(TYPE_PARTICLE.HIT, SPRITE.particle_hit_spark_01, ANIM.Particle_hit_animated_10, _player.attackBox.bounds.max.x + 25f, -110f, -150f);
            }
			
			// spawn the QTE feedback for elites
			if(_qteState != QTE_STATE.NONE && _qteResults != null && _qteResults.Count > 0)
			{
				// During a QTE a marker is spawned for every stored result, last first, named
				// "swipe" or "tap" by its type.
				for(int i = _qteResults.Count; --i >= 0;)
				{
                    string tempName = "tap";
                    switch(_qteResults[i].qteType)
                    {
                        case QTE_TYPE.SWIPE:
                            tempName = "swipe";
                            break;
            
                        default:
                            tempName = "tap";
                            break;
                    }
                    
					WMCloud.instance.dispatcher.dispatchEvent(
						new WMEvent(EVENT.SPAWN_QTE_EFFECT, 
									new WMDictionary<string, object>{
										{"prefab", (int)_qteResults[i].qteType},
										{"type", tempName},
										{"x", _qteResults[i].posX},
										{"y", _qteResults[i].posY},
										{"rotZ", _qteResults[i].rotation}}));
				}
			}
        }

        // A rebound adds a short 0.125-second input block.
        if(pIsRebound)
        {
            WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.DISABLE_INPUT, new WMDictionary<string,object>{{"time", 0.125f}}));
        }

        _tween
            .tween(_flashBG, tempTime, new Dictionary<string, float>{{"alpha", 0f}}, true, EASE.EASE, tempDelay);
    }

    /// <summary>
    /// HIT particles are also recorded in _ignoreSlomos so SLOW_ALL can speed their animation up.
    /// </summary>
    private void _spawnParticle(WMEvent pEvent)
    {
        ParticleBase tParticle = ConstantsEvent.requestParticle(_tween,
                                                                pEvent.data.getValue<TYPE_PARTICLE>("type"),
                                                                pEvent.data.getValue<SPRITE>("sprite"),
                                                                pEvent.data.getValue<ANIM>("anim"),
                                                                pEvent.data.getValue<ASSET>("asset"),
                                                                pEvent.data.getFloat("x"),
                                                                pEvent.data.getFloat("y"),
                                                                pEvent.data.getFloat("z"),
                                                                pEvent.data.getFloat("scale"),
                                                                pEvent.data.getFloat("scaleX"),
                                                                pEvent.data.getFloat("scaleY"),
                                                                pEvent.data.getFloat("scaleZ"),
                                                                pEvent.data.getFloat("rotX"),
                                                                pEvent.data.getFloat("rotY"),
                                                                pEvent.data.getFloat("rotZ"));
        _elementManager.addElement<ParticleBase>(tParticle);
        
        if(tParticle.type == TYPE_PARTICLE.HIT)
        {
            _ignoreSlomos.Add(tParticle);
        }
        
        tParticle = null;
    }

    /// <summary>
    /// Builds a plain element from an asset id and position. z defaults to −50 and each rotation to
    /// 0 when the key is missing.
    /// </summary>
    private void _spawnEffect(WMEvent pEvent)
    {
        Element tEffect;
        
        float tempX = pEvent.data.getFloat("x");
        float tempY = pEvent.data.getFloat("y");
        tEffect = new Element((ASSET)pEvent.data.getInt("prefab"), SPRITE.NONE, "Element", tempX, tempY, pEvent.data.ContainsKey("z") ? pEvent.data.getFloat("z") : -50f, pEvent.data.ContainsKey("rotX") ? pEvent.data.getFloat("rotX") : 0f, pEvent.data.ContainsKey("rotY") ? pEvent.data.getFloat("rotY") : 0f, pEvent.data.ContainsKey("rotZ") ? pEvent.data.getFloat("rotZ") : 0f);

        _elementManager.addElement<Element>(tEffect);

        tEffect = null;
    }

    /// <summary>
    /// Starts a hit-stop: time nearly freezes for the given seconds, then _slowMag eases to 1 over
    /// 0.04 s while the camera shakes.
    /// </summary>
    private void _slowTime(WMEvent pEvent)
    {
        // Ignored while time is PAUSED, so a tutorial or QTE pause is not overridden.
        if(_timeState == STATE_TIME.PAUSED)
        {
            return;
        }
        
        // Example: time 0.2 shakes for 0.27 s (× 1.35). The ease starts after 0.2 s and lasts
        // until 0.24 s, and SLOW_ALL ends at 0.28 s.
        _slowTimer = pEvent.data.getFloat("time");
        Time.timeScale = _SLOW_START;
        _slowMag = _SLOW_START;
        _timerShake = _slowTimer * 1.35f;
        // The SHAKE weapon special doubles the shake time and strength range.
        switch(SaveData.savedGame.currWeapon.special)
        {
            case WEAPON_SPECIAL.SHAKE:
                _timerShake = _slowTimer * 2f;
                _cameraShakeFlat = new WMPoint(-700f, -700f, 0f);
                _cameraShakeMult = new WMPoint(1600f, 1600f, 0f);
                break;
                
            default:
                _cameraShakeFlat = new WMPoint(-600f, -600f, 0f);
                _cameraShakeMult = new WMPoint(1400f, 1400f, 0f);
                break;
        }
        _tween.tween(_cameraShakeFlat, _timerShake, new Dictionary<string,float>{{"x", 0f},{"y", 0f}}, true, EASE.EASE_LINEAR);
        _tween.tween(_cameraShakeMult, _timerShake, new Dictionary<string,float>{{"x", 0f},{"y", 0f}}, true, EASE.EASE_LINEAR);
        _tween
            .tween(this, 0.04f, new Dictionary<string,float>{{"slowMag", 1f}}, true, EASE.EASE_CUBIC_OUT, _slowTimer);
        // 0.08 s is added so SLOW_ALL outlasts the 0.04-second ease back.
        _slowTimer += 0.08f;
        
        _setTimeState(STATE_TIME.SLOW_ALL);
    }

    /// <summary>
    /// Slows time into a tutorial pause after a short delay and records which tutorial is showing.
    /// </summary>
    private void _helpPause(WMEvent pEvent)
    {
        float tSlowDown = _TUTORIAL_WAIT_TIMER;
        float tDelay = 0f;
        // Default is 1.25 s of slow-down with no delay. WRONG waits 0.75 s first. Counter-tutorial
        // mode makes it almost instant. ATTACK_3 uses a 0.25-second delay and 0.5 s of slow-down,
        // overriding both.
        if(pEvent.data.getInt("tutorial") == (int)TUTORIAL.WRONG)
        {
            tDelay = 0.75f;
        }
        if(_flagIsTutCountering)
        {
            tDelay = 0f;
            tSlowDown = 0.01f;
        }
        if(pEvent.data.getInt("tutorial") == (int)TUTORIAL.SPEAR_ATTACK_3 || pEvent.data.getInt("tutorial") == (int)TUTORIAL.SHIELD_ATTACK_3)
        {
            tDelay = 0.25f;
            tSlowDown = 0.5f;
        }

        _tween
            .timer(tDelay)
            .onComplete(delegate(){
                // If time was already PAUSED, _setTimeState resets _slowMag to 1 after this line,
                // so the ramp starts from 1.
                _slowMag = tSlowDown;
                _player.resetAttackTimer();
                _setTimeState(STATE_TIME.PAUSED);
                _tween.tween(this, tSlowDown, new Dictionary<string,float>{{"slowMag", _SLOW_START}}, true, EASE.EASE_CUBIC_OUT);
                if(_flagIsTutCountering)
                {
                    // In counter-tutorial mode there is no input lockout.
                    _tutorialWaitTimer = 0f;
                }
                else
                {
                    _tutorialWaitTimer = _TUTORIAL_WAIT_TIMER;
                }
                _currentTutorial = (TUTORIAL)pEvent.data.getInt("tutorial");
            });
    }

    /// <summary>
    /// A bright white flash that fades over 0.2 s.
    /// </summary>
    private void _flashScreen(WMEvent pEvent)
    {
        _flashBG.setColorInt(255, 255, 255, 200);
        _tween.tween(_flashBG, 0.2f, new Dictionary<string, float>{{"alpha", 0f}}, true, EASE.LINEAR);
    }

    /// <summary>
    /// Shake from event values. x and y share each value, and both fade linearly to zero over the
    /// given time.
    /// </summary>
    private void _shakeCamera(WMEvent pEvent)
    {
        _cameraShakeFlat = new WMPoint(pEvent.data.getFloat("shakeFlat"), pEvent.data.getFloat("shakeFlat"), 0f);
        _cameraShakeMult = new WMPoint(pEvent.data.getFloat("shakeMult"), pEvent.data.getFloat("shakeMult"), 0f);
        _timerShake = pEvent.data.getFloat("time");

        _tween.tween(_cameraShakeFlat, _timerShake, new Dictionary<string,float>{{"x", 0f},{"y", 0f}}, true, EASE.EASE_LINEAR);
        _tween.tween(_cameraShakeMult, _timerShake, new Dictionary<string,float>{{"x", 0f},{"y", 0f}}, true, EASE.EASE_LINEAR);
    }

    /// <summary>
    /// Turns raw pointer and key input into gameplay events, during START and GAMEPLAY only and
    /// never in a QTE.
    /// </summary>
    override protected void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if(ConstantsApp.isPaused || (_fightState != STATE_FIGHT.GAMEPLAY && _fightState != STATE_FIGHT.START) || _qteState != QTE_STATE.NONE)
        {
            return;
        }

        // do not forget to check pPointer for null
        base._onEventInput(pInput, pPhase, pPointer);
        
        // ignore touches on the screen corners
        if(pPointer != null)
        {
            // Touches within 130 units of both the +x and −y edges of the viewport are ignored.
            _inputPoint = pPointer.viewportAtZ(0f);
            if(_inputPoint != null)
            {
                if(_inputPoint.x > ConstantsApp.STAGE_CENTER_X - 130f && _inputPoint.y < -ConstantsApp.STAGE_CENTER_Y + 130f)
                {
                    return;
                }
                if(_inputPoint.x < -ConstantsApp.STAGE_CENTER_X + 190f)
                {
                    if(_inputPoint.y < ConstantsApp.STAGE_CENTER_Y - 290f && _inputPoint.y > ConstantsApp.STAGE_CENTER_Y - 110f)
                    {
                        return;
                    }
                }
            } 
         }

        // swipe detection
        if(pPointer != null && WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) == 1 && pPointer.swipe != POINTER_SWIPE.NONE)
        {
            // Swipes count only with control scheme 1. Each armed press fires at most one event
            // once it moves past the minimum length.
            switch(pPointer.swipe)
            {
                case POINTER_SWIPE.UP:
                    switch(pPhase)
                    {
                        case INPUT_PHASE.MOVE:
                            if(_swiping && pPointer.deltaLine.length > _MIN_SWIPE_DIST_QTE)
                            {
                                _swiping = false;
                                WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.INPUT_HIGH));
                            }
                            break;
                    }
                    break;
                    
                case POINTER_SWIPE.DOWN:
                    switch(pPhase)
                    {
                        case INPUT_PHASE.MOVE:
                            if(_swiping && pPointer.deltaLine.length > _MIN_SWIPE_DIST_QTE)
                            {
                                _swiping = false;
                                WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.INPUT_LOW));
                            }
                            break;
                    }
                    break;

                // A left swipe uses up the press without raising any attack.
                case POINTER_SWIPE.LEFT:
                    switch(pPhase)
                    {
                        case INPUT_PHASE.MOVE:
						{
                            if(_swiping && pPointer.deltaLine.length > _MIN_SWIPE_DIST_QTE)
                            {
                                _swiping = false;
                            }
                            break;
						}
                    }
                    break;
                    
                case POINTER_SWIPE.RIGHT:
                    switch(pPhase)
                    {
                        case INPUT_PHASE.MOVE:
                            if(_swiping && pPointer.deltaLine.length > _MIN_SWIPE_DIST_QTE)
                            {
                                _swiping = false;
                                WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.INPUT_RIGHT));
                            }
                            break;
                    }
                    break;
            }
        }
        
        // single press input
        switch(pInput)
        {
            // Pressing arms a swipe and dismisses the WRONG or NUKE tutorial, clearing its saved
            // flag; releasing disarms it.
            case INPUT_TYPE.MOUSE:
                switch(pPhase)
                {
                    case INPUT_PHASE.UP:
                        _swiping = false;
                        break;

                    case INPUT_PHASE.DOWN:
                        _swiping = true;
                        // tutorial checks
                        if(_currentTutorial == TUTORIAL.WRONG)
                        {
                            _endTutorial(TUTORIAL.WRONG);
                            SaveData.savedGame.tutorialWrong = false;
                        }
                        if(_currentTutorial == TUTORIAL.NUKE)
                        {
                            _endTutorial(TUTORIAL.NUKE);
                            SaveData.savedGame.tutorialNuke = false;
                        }
                        break;
                }
                break;
            
            // The arrow keys map straight to the high, low and right attack events.
            case INPUT_TYPE.UP_KEYBOARD:
                switch(pPhase)
                {
                    case INPUT_PHASE.DOWN:
                        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.INPUT_HIGH));
                        break;
                }
                break;
            
            case INPUT_TYPE.DOWN_KEYBOARD:
                switch(pPhase)
                {
                    case INPUT_PHASE.DOWN:
                        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.INPUT_LOW));
                        break;
                }
                break;
            
            // The left key holds a counter: press starts it and release ends it.
            case INPUT_TYPE.LEFT_KEYBOARD:
            {
                switch(pPhase)
                {
                    case INPUT_PHASE.DOWN:
                        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.COUNTER_START));
                        break;
                        
                    case INPUT_PHASE.UP:
                        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.COUNTER_END));
                        break;
                }
                break;
            }
            
            case INPUT_TYPE.RIGHT_KEYBOARD:
            {
                switch(pPhase)
                {
                    case INPUT_PHASE.DOWN:
                        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.INPUT_RIGHT));
                        break;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Closes a tutorial pause and saves it as done.
    /// </summary>
    private void _endTutorial(TUTORIAL pTutorial)
    {
        // Outside a QTE, time returns to normal and Time.timeScale to 1. NORMAL sets it to the
        // 1.075 base on the next frame.
        if(_qteState == QTE_STATE.NONE)
        {
            _setTimeState(STATE_TIME.NORMAL);
            Time.timeScale = 1;
        }
        
        // The saved flag cleared is the one for the tutorial currently showing; the cloud flag
        // cleared is the one for pTutorial.
        switch(_currentTutorial)
        {
            case TUTORIAL.HIGH:
                SaveData.savedGame.tutorialHigh = false;
                break;
            case TUTORIAL.LOW:
                SaveData.savedGame.tutorialLow = false;
                break;
            case TUTORIAL.COUNTER:
                SaveData.savedGame.tutorialCounter = false;
                break;
            case TUTORIAL.SPEAR_ATTACK_1:
                SaveData.savedGame.tutorialSpearAtk1 = false;
                break;
            case TUTORIAL.SPEAR_ATTACK_2:
                SaveData.savedGame.tutorialSpearAtk2 = false;
                break;
            case TUTORIAL.SPEAR_ATTACK_3:
                SaveData.savedGame.tutorialSpearAtk3 = false;
                break;
            case TUTORIAL.SHIELD_ATTACK_1:
                SaveData.savedGame.tutorialShieldAtk1 = false;
                break;
            case TUTORIAL.SHIELD_ATTACK_2:
                SaveData.savedGame.tutorialShieldAtk2 = false;
                break;
            case TUTORIAL.SHIELD_ATTACK_3:
                SaveData.savedGame.tutorialShieldAtk3 = false;
                break;
            case TUTORIAL.RIGHT:
                SaveData.savedGame.tutorialRight = false;
                break;
            case TUTORIAL.ELITE_QTE:
                SaveData.savedGame.tutorialEliteQTE = false;
                break;
            case TUTORIAL.WALL:
                SaveData.savedGame.tutorialWall = false;
                break;
            case TUTORIAL.FALLING:
                SaveData.savedGame.tutorialFalling = false;
                break;
            case TUTORIAL.NUKE:
                SaveData.savedGame.tutorialNuke = false;
                break;
        }
        _currentTutorial = TUTORIAL.NONE;
        WMCloud.instance.setTutorial(pTutorial, false);
        WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.END_HELP_PAUSE));
    }

    /// <summary>
    /// Sets up the level and starts its audio. The base init runs first.
    /// </summary>
    override protected void _initWorld()
    {
        base._initWorld();

        WMCloud.instance.modifyInt(CLOUD.INT_LEVELS_PLAYED, 1);
        WMCloud.instance.setBool(CLOUD.BOOL_PERFECT_LEVEL, true);
        // The swipe threshold depends on screen height, so it is computed at init.
        _MIN_SWIPE_DIST_QTE = 0.08f * Screen.height;

        _setFightState(STATE_FIGHT.LOADING);
        _setTimeState(STATE_TIME.NORMAL);
        // The speed starts at _SPEED_RUN, but the START state overrides it every frame during the
        // run-in.
        _speed = _SPEED_RUN;
        
        _slowTimer = 0f;
        _slowMag = 0f;

        _nukeActive = false;
        _swiping = false;

        _currentTutorial = TUTORIAL.NONE;

        _ignoreSlomos = new List<Element>();
        _particleEffects = new List<Element>();
        
        // seting up everything
        _createPlayer();
        // _createPlayer must run first: _createEnemies reads the player's weapon to pick
        // tutorials. _setCamera must precede _createLevel, which parents objects to the camera.
        _setCamera();
        _createLevel();
        _createEnemies();
        _createDestructibles();
        _createFallingArrows();
        
        WMCloud.instance.sound.stopMusic();
        
        // World 0 uses the wind loop and louder music; other worlds use the battle ambience.
        if(WMCloud.instance.getInt(CLOUD.INT_WORLD) > 0)
        {
            WMCloud.instance.sound.playClip(SOUND.maa_sfx_battleambiance_4, 0.15f, true, true);
            WMCloud
                .instance
                .sound
                .playMusic(Database.instance.getWorldMusic(WMCloud.instance.getInt(CLOUD.INT_WORLD)), 0.25f);
        }
        else
        {
            WMCloud.instance.sound.playClip(SOUND.lg_wind_loop, 0.15f, true, true);
            WMCloud
                .instance
                .sound
                .playMusic(Database.instance.getWorldMusic(WMCloud.instance.getInt(CLOUD.INT_WORLD)), 0.5f);
        }
    }

    /// <summary>
    /// Spawns the player at x −500, sets weapon-specific speed and animator, and attaches the
    /// weapon model.
    /// </summary>
    private void _createPlayer()
    {
        Debug.Log("[WorldFighting](_createPlayer) Set up player and their attached weapon.");
        
        _player = _elementManager.addElement<Player>(new Player(_tween, ASSET.Player, -500f, 0f, 0f));

        _weapons = GameObject.FindGameObjectsWithTag("Weapon");
        Element weapon = null;
        
        // Start speeds and animation bases by weapon: sword 350 and 1, axe 320 and 0.9, spear 380
        // and 1.05.
        if(SaveData.savedGame.currWeapon.type == TYPE_WEAPON.SWORD)
        {
            _SPEED_START = 350f;

            _PLAYER_SPEED_BASE = 1f;

            _player.typeWeapon = TYPE_WEAPON.SWORD;
            _player.root.GetComponentInChildren<Animator>().runtimeAnimatorController = Resources.Load("Animators/Player/Cont_Sword") as RuntimeAnimatorController;

        }
        else if(SaveData.savedGame.currWeapon.type == TYPE_WEAPON.AXE)
        {
            _SPEED_START = 320f;

            _PLAYER_SPEED_BASE = 0.9f;

            _player.typeWeapon = TYPE_WEAPON.AXE;
            _player.root.GetComponentInChildren<Animator>().runtimeAnimatorController = Resources.Load("Animators/Player/Cont_Axe") as RuntimeAnimatorController;
        }
        else if(SaveData.savedGame.currWeapon.type == TYPE_WEAPON.SPEAR)
        {
            _SPEED_START = 380f;

            _PLAYER_SPEED_BASE = 1.05f;

            _player.typeWeapon = TYPE_WEAPON.SPEAR;
            _player.root.GetComponentInChildren<Animator>().runtimeAnimatorController = Resources.Load("Animators/Player/Cont_Spear") as RuntimeAnimatorController;
        }

        // The weapon model goes under the first Weapon-tagged object with its local transform
        // reset.
        weapon = _elementManager.addElement<Element>(new Element(Database.instance.getWeaponAsset(SaveData.savedGame.currWeapon.name, false), SPRITE.NONE));
        weapon.rootTransform.parent = _weapons[0].transform;
        weapon.rootTransform.localPosition = new Vector3(0f, 0f, 0f);
        weapon.rootTransform.localEulerAngles = new Vector3(0f, 0f, 0f);
        weapon.rootTransform.localScale = new Vector3(1f, 1f, 1f);
        
        Database.instance.setWeaponTextureByTier(weapon, string.Empty);
        // Weapon particles scale with tier. Emission is × 1.25 / (5 − tier) and size × 0.9 / (5 −
        // tier). For tier 3 that gives emission × 0.625 and size × 0.45.
        if(weapon.rootTransform.GetChild(0).childCount > 0)
        {
            ParticleSystem[] effects = weapon.rootTransform.GetChild(0).GetChild(0).GetComponentsInChildren<ParticleSystem>();
            foreach(ParticleSystem effect in effects)
            {
                effect.emissionRate = (effect.emissionRate * _TUTORIAL_WAIT_TIMER) / (5 - SaveData.savedGame.currWeapon.getTierCurrent());
                effect.startSize = (effect.startSize * 0.9f) / (5 - SaveData.savedGame.currWeapon.getTierCurrent());
            }
        }
    }

    /// <summary>
    /// Places the camera at its start height and depth and seeds the stable position and shake
    /// points.
    /// </summary>
    private void _setCamera()
    {
        Debug.Log("[WorldFighting](_setCamera) Setting camera coordinates and values.");

        _camera.setForWorldFighting();

        // ZOOM_OUT moves the start back to y −205 and z −470. Cramped screens pull back another 40
        // and 70, so the default becomes −195 and −450.
        if(SaveData.savedGame.currWeapon.special == WEAPON_SPECIAL.ZOOM_OUT)
        {
            _CAMERA_START_Y = -205f;
            _CAMERA_START_Z = -470f;
        }

        if(ConstantsApp.isCramped())
        {
            _CAMERA_START_Y -= 40f;
            _CAMERA_START_Z -= 70f;
        }
        
        _camera.pos.y = _CAMERA_START_Y;
        _camera.pos.z = _CAMERA_START_Z;

        // A separate point is created, so tweens and drift on _stableCameraPos do not move the
        // camera until _updateCamera copies it.
        _stableCameraPos = new WMPoint(_camera.pos.x, _camera.pos.y, _camera.pos.z);
        _cameraDrift = new WMPoint(0f, 0f, 0f);
        
        _cameraShakeFlat = new WMPoint(0f, 0f, 0f);
        _cameraShakeMult = new WMPoint(0f, 0f, 0f);
    }

    /// <summary>
    /// Turns on the matching background, effects and army for this level and creates the flash
    /// sprite.
    /// </summary>
    private void _createLevel()
    {
        Debug.Log("[WorldFighting](_createLevel) Creating backgrounds, lighting, and objects.");
        
        // The ID joins the world name, world index, "_Day_" and level index; scene children are
        // matched against it by name.
        _levelID = Database.instance.getWorldString(WMCloud.instance.getInt(CLOUD.INT_WORLD)) + "_" + WMCloud.instance.getInt(CLOUD.INT_WORLD) + "_Day_" + WMCloud.instance.getInt(CLOUD.INT_LEVEL);

        // set level background
        _levelBG = GameObject.Find("World");
        if(!ReferenceEquals(_levelBG, null))
        {
            foreach(Transform levelBG in _levelBG.transform)
            {
                if(levelBG.gameObject.name == _levelID)
                {
                    levelBG.gameObject.SetActive(true);
                }
                else
                {
                    levelBG.gameObject.SetActive(false);
                }
            }
        }
        
        // set effects and destroy duplicates
        bool hasFoundFirstEffect = false;
        // The first Effects-tagged object triggers one setup of the object named "Effects", which
        // is moved under the camera. Every other tagged object is destroyed.
        foreach(GameObject tEffect in GameObject.FindGameObjectsWithTag("Effects"))
        {
            if(!hasFoundFirstEffect)
            {
                hasFoundFirstEffect = true;
                GameObject effects = GameObject.Find("Effects");
                effects.transform.parent = _camera.worldCamera.transform;
                
                foreach(Transform effect in effects.transform)
                {
                    if(effect.gameObject.name == _levelID + "_Effects")
                    {
                        // The level's effects are turned off when ConstantsApp.averageDT is 0.003
                        // or more, except in world 0.
                        if(ConstantsApp.averageDT >= 0.003f && WMCloud.instance.getInt(CLOUD.INT_WORLD) != 0)
                        {
                            effect.gameObject.SetActive(false);
                        }
                        else
                        {
                            effect.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        effect.gameObject.SetActive(false);
                    }
                }
                
                effects = null;
            }
            else
            {
                UnityEngine.Object.Destroy(tEffect);
            }
        }
        
        GameObject army = GameObject.Find("Army");
        if(!ReferenceEquals(army, null))
        {
            foreach(Transform effect in army.transform)
            {
                if(effect.gameObject.name == _levelID + "_Army")
                {
                    // The level's army is shown only when ConstantsApp.averageDT is below 0.003.
                    if(ConstantsApp.averageDT < 0.003f)
                    {
                        effect.gameObject.SetActive(true);
                    }
                    else
                    {
                        effect.gameObject.SetActive(false);
                    }
                }
                else
                {
                    effect.gameObject.SetActive(false);
                }
            }
        }
        army = null;
        
        // Scaled to the stage width over 1024 and placed at z 205 under the camera on the
        // Particles layer, so flashes cover the view.
        _flashBG = _elementManager.addElement<Element>(new Element(ASSET.NONE, SPRITE.blank_bg, "Element", 0f, 0f, 205f, 0f, 0f, 0f, (ConstantsApp.STAGE_WIDTH / 1024f)));
        _flashBG.root.transform.parent = _camera.worldCamera.transform;
        _flashBG.sprite.sortingOrder = 0;
        _flashBG.sprite.sortingLayerName = "Particles";
        _flashBG.alpha = 0f;
    }

    /// <summary>
    /// Reads the level's enemies from the world XML, assigns first-encounter tutorials, creates
    /// them hidden, and sets the distance limit.
    /// </summary>
    private void _createEnemies()
    {
        Debug.Log("[WorldFighting](_createEnemies) Create enemies and place them.");

        _enemies = new List<Enemy>();

        Dictionary<float, string> tempEnemies = new Dictionary<float, string>();
        float tempMaxDist = 0;
        
        // The whole world file is parsed, and only the level whose index matches INT_LEVEL is
        // used.
        XmlDocument tempXML = WMUtils.createXml(WMCloud.instance.assets.loadResourceText("Data/xml/world_" + WMCloud.instance.getInt(CLOUD.INT_WORLD)));
        foreach(XmlNode tempNode in tempXML.SelectSingleNode("world").SelectNodes("level"))
        {
            if(int.Parse(tempNode.Attributes.GetNamedItem("index").InnerText) == WMCloud.instance.getInt(CLOUD.INT_LEVEL))
            {
                WMCloud.instance.setString(CLOUD.STRING_WEAPON_COMPLETE, tempNode.Attributes.GetNamedItem("weaponComplete").InnerText);
                WMCloud.instance.setString(CLOUD.STRING_WEAPON_PERFECT, tempNode.Attributes.GetNamedItem("weaponPerfect").InnerText);

                foreach(XmlNode nodeEnemy in tempNode.SelectNodes("enemy"))
                {
                    // Enemies are keyed by position, so two at the same pos make Dictionary.Add
                    // throw. The largest pos is kept for the distance limit.
                    tempEnemies.Add((float)int.Parse(nodeEnemy.Attributes.GetNamedItem("pos").InnerText), nodeEnemy.Attributes.GetNamedItem("type").InnerText);
                    if(int.Parse(nodeEnemy.Attributes.GetNamedItem("pos").InnerText) > tempMaxDist)
                    {
                        tempMaxDist = int.Parse(nodeEnemy.Attributes.GetNamedItem("pos").InnerText);
                    }
                }
            }
        }
        
        // Each tutorial type is given to at most one enemy per level, and only if its saved flag
        // is still set.
        bool hasTutHigh = true;
        bool hasTutLow = true;
        bool hasTutRight = true;
        bool hasTutSpearAtk3 = true;
        bool hasTutShieldAtk3 = true;
        bool hasTutEliteQTE = true;
        
        foreach(KeyValuePair<float, string> pair in tempEnemies)
        {
            TYPE_ENEMY tempType = Database.instance.getEnemyType(pair.Value);
            
            TUTORIAL tempTut = TUTORIAL.NONE;
            switch(tempType)
            {
                case TYPE_ENEMY.HIGH:
                    if(hasTutHigh && SaveData.savedGame.tutorialHigh)
                    {
                        hasTutHigh = false;
                        tempTut = TUTORIAL.HIGH;
                        WMCloud.instance.setTutorial(TUTORIAL.HIGH, true);
                    }
                    break;

                case TYPE_ENEMY.LOW:
                    if(hasTutLow && SaveData.savedGame.tutorialLow)
                    {
                        hasTutLow = false;
                        tempTut = TUTORIAL.LOW;
                        WMCloud.instance.setTutorial(TUTORIAL.LOW, true);
                    }
                    break;
                    
                case TYPE_ENEMY.RIGHT:
                    if(hasTutRight && SaveData.savedGame.tutorialRight)
                    {
                        hasTutRight = false;
                        tempTut = TUTORIAL.RIGHT;
                        WMCloud.instance.setTutorial(TUTORIAL.RIGHT, true);
                    }
                    break;

                // A spear player gets SPEAR_ATTACK_3 through the cloud only. Other weapons tag the
                // enemy with SPEAR_ATTACK_2 and set flags 1 and 2. The shield case does the same
                // for the axe.
                case TYPE_ENEMY.SPEAR_COUNTER:
                    if(hasTutSpearAtk3 && SaveData.savedGame.tutorialSpearAtk3)
                    {
                        hasTutSpearAtk3 = false;
                        if(_player.typeWeapon == TYPE_WEAPON.SPEAR && SaveData.savedGame.tutorialSpearAtk3)
                        {
                            WMCloud.instance.setTutorial(TUTORIAL.SPEAR_ATTACK_3, true);
                        }
                        else if(SaveData.savedGame.tutorialSpearAtk1)
                        {
                            tempTut = TUTORIAL.SPEAR_ATTACK_2;
                            WMCloud.instance.setTutorial(TUTORIAL.SPEAR_ATTACK_1, true);
                            WMCloud.instance.setTutorial(TUTORIAL.SPEAR_ATTACK_2, true);
                        }
                    }
                    break;

                case TYPE_ENEMY.SHIELD_COUNTER:
                    if(hasTutShieldAtk3 && SaveData.savedGame.tutorialShieldAtk3)
                    {
                        hasTutShieldAtk3 = false;
                        if(_player.typeWeapon == TYPE_WEAPON.AXE && SaveData.savedGame.tutorialShieldAtk3)
                        {
                            WMCloud.instance.setTutorial(TUTORIAL.SHIELD_ATTACK_3, true);
                        }
                        else if(SaveData.savedGame.tutorialShieldAtk1)
                        {
                            tempTut = TUTORIAL.SHIELD_ATTACK_2;
                            WMCloud.instance.setTutorial(TUTORIAL.SHIELD_ATTACK_1, true);
                            WMCloud.instance.setTutorial(TUTORIAL.SHIELD_ATTACK_2, true);
                        }
                    }
                    break;
                case TYPE_ENEMY.ELITE:
                    if(hasTutEliteQTE && SaveData.savedGame.tutorialEliteQTE)
                    {
                        hasTutEliteQTE = false;
                        WMCloud.instance.setTutorial(TUTORIAL.ELITE_QTE, true);
                    }
                    break;
                
                default:
                    break;
            }

            if(SaveData.savedGame.tutorialWrong)
            {
                WMCloud.instance.setTutorial(TUTORIAL.WRONG, true);
            }

            ASSET tempAsset = Database.instance.getEnemyAsset(WMCloud.instance.getInt(CLOUD.INT_WORLD), tempType);
            // Elites and bosses are built as Elite with a leading 1; all others are plain Enemy.
            switch(tempType)
            {
                case TYPE_ENEMY.ELITE:
                	_enemies.Add(_elementManager.addElement<Elite>(new Elite(1, _tween, tempType, tempAsset, tempTut, pair.Key, 0f, 0f)));
                    break;
                
                case TYPE_ENEMY.BOSS:
                    _enemies.Add(_elementManager.addElement<Elite>(new Elite(1, _tween, tempType, tempAsset, tempTut, pair.Key, 0f, 0f)));
                    break;

                default:
                    _enemies.Add(_elementManager.addElement<Enemy>(new Enemy(_tween, tempType, tempAsset, tempTut, pair.Key, 0f, 0f)));
                    break;
            }
        }

        // All enemies start hidden; _checkElementsActive shows them within 1200 units.
        foreach(Enemy enemy in _enemies)
        {
            enemy.visible = false;
        }

        _closestEnemy = _findClosestEnemy();

        _lastIsElite = false;
        _bossEncountered = false;
		
		float tempOffset = 250f;
        // The level needs at least one enemy, since Count − 1 is indexed. A final elite or boss
        // sets _lastIsElite and moves the limit to 200 before the furthest enemy instead of 250
        // past it.
        if(_enemies[_enemies.Count - 1].typeEnemy == TYPE_ENEMY.ELITE || _enemies[_enemies.Count - 1].typeEnemy == TYPE_ENEMY.BOSS)
        {
            _lastIsElite = true;
			tempOffset = -200f;
        }

        WMCloud.instance.setFloat(CLOUD.FLOAT_DISTANCE, 0f);
        // Example: furthest enemy at 5000 gives a limit of 5250, or 4800 when the level ends with
        // an elite.
        WMCloud.instance.setFloat(CLOUD.FLOAT_DISTANCE_MAX, tempMaxDist + tempOffset);

        tempEnemies = null;
        tempXML = null;
    }

    /// <summary>
    /// Reads the level's destructible positions and creates them hidden; the first one may carry
    /// the WALL tutorial.
    /// </summary>
    private void _createDestructibles()
    {
        Debug.Log("[WorldFighting](_createDestructibles) Create destructibles and place them.");

        _destructibles = new List<Destructible>();

        List<float> tempDestructibles = new List<float>();
        
        XmlDocument tempXML = WMUtils.createXml(WMCloud.instance.assets.loadResourceText("Data/xml/world_" + WMCloud.instance.getInt(CLOUD.INT_WORLD)));
        foreach(XmlNode tempNode in tempXML.SelectSingleNode("world").SelectNodes("level"))
        {
            if(int.Parse(tempNode.Attributes.GetNamedItem("index").InnerText) == WMCloud.instance.getInt(CLOUD.INT_LEVEL))
            {
                foreach(XmlNode node in tempNode.SelectNodes("destructible"))
                {
                    tempDestructibles.Add((float)int.Parse(node.Attributes.GetNamedItem("pos").InnerText));
                }
            }
        }
        
        bool hasTutWall = true;
        foreach(float pair in tempDestructibles)
        {
            TUTORIAL tempTut = TUTORIAL.NONE;
            if(hasTutWall && SaveData.savedGame.tutorialWall)
            {
                Debug.Log("Placing wall with tutorial at " + pair);
                hasTutWall = false;
                tempTut = TUTORIAL.WALL;
                WMCloud.instance.setTutorial(TUTORIAL.WALL, true);
            }
            
            ASSET tempAsset = Database.instance.getDestructibleAsset(WMCloud.instance.getInt(CLOUD.INT_WORLD));
            // Each is placed 100 units past its XML position at y −70, z 40.
            _destructibles.Add(_elementManager.addElement<Destructible>(new Destructible(_tween, tempAsset, tempTut, pair + 100f, -70f, 40f)));
        }
        
        foreach(Destructible destructible in _destructibles)
        {
            destructible.visible = false;
        }
        
        _closestDestructible = _findClosestDestructible();

        tempDestructibles = null;
        tempXML = null;
    }
    
    /// <summary>
    /// Reads the level's falling-arrow positions and creates them hidden; the first one may carry
    /// the FALLING tutorial.
    /// </summary>
    private void _createFallingArrows()
    {
        Debug.Log("[WorldFighting](_createFallingArrows) Create falling arrows and place them.");

        _fallingArrows = new List<FallingArrow>();

        List<float> tempArrows = new List<float>();
        
        XmlDocument tempXML = WMUtils.createXml(WMCloud.instance.assets.loadResourceText("Data/xml/world_" + WMCloud.instance.getInt(CLOUD.INT_WORLD)));
        foreach(XmlNode tempNode in tempXML.SelectSingleNode("world").SelectNodes("level"))
        {
            if(int.Parse(tempNode.Attributes.GetNamedItem("index").InnerText) == WMCloud.instance.getInt(CLOUD.INT_LEVEL))
            {
                foreach(XmlNode node in tempNode.SelectNodes("fallingarrow"))
                {
                    tempArrows.Add((float)int.Parse(node.Attributes.GetNamedItem("pos").InnerText));
                }
            }
        }
        
        bool hasTutFalling = true;
        foreach(float pair in tempArrows)
        {
            TUTORIAL tempTut = TUTORIAL.NONE;
            if(hasTutFalling && SaveData.savedGame.tutorialFalling)
            {
                hasTutFalling = false;
                tempTut = TUTORIAL.FALLING;
                WMCloud.instance.setTutorial(TUTORIAL.FALLING, true);
            }
            ASSET tempAsset = Database.instance.getFallingArrowAsset(WMCloud.instance.getInt(CLOUD.INT_WORLD));
            // Each arrow is placed 150 units before its XML position.
            _fallingArrows.Add(_elementManager.addElement<FallingArrow>(new FallingArrow(_tween, tempAsset, tempTut, pair - 150f, 0f, 0f, 0f)));
        }
        
        foreach(FallingArrow fa in _fallingArrows)
        {
            fa.visible = false;
        }
        
        _closestFallingArrow = _findClosestFallingArrow();

        tempArrows = null;
        tempXML = null;
    }

    /// <summary>
    /// The hit sound depends on the weapon special: ICE adds wind, SAURON and CAT have their own
    /// clips. Otherwise the axe uses wood hits and other weapons metal. A flesh hit is always
    /// added.
    /// </summary>
    private void _soundSwordClang()
    {
        switch(SaveData.savedGame.currWeapon.special)
        {
            case WEAPON_SPECIAL.ICE:
                switch (WMCloud.instance.random.getRandomInt(0, 2))
                {
                    case 0:
                        WMCloud.instance.sound.playClip(SOUND.milesfromtomorrowland_actionapp_sfx_ice2, 0.5f, true, false, false, (0.85f +  (0.15f * UnityEngine.Random.value)));
                        break;
                    case 1:
                        WMCloud.instance.sound.playClip(SOUND.milesfromtomorrowland_actionapp_sfx_ice3, 0.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                        break;
                    case 2:
                        WMCloud.instance.sound.playClip(SOUND.milesfromtomorrowland_actionapp_sfx_ice4, 0.35f, true, false, false, (0.65f + (0.3f * UnityEngine.Random.value)));
                        break;
                }
                // swoosh sounds
                switch (WMCloud.instance.random.getRandomInt(0, 1))
                {
                    case 0:
                        WMCloud.instance.sound.playClip(SOUND.maa_wind_fast, 0.25f, true, false, false, (1f + (0.1f * UnityEngine.Random.value)));
                        break;
                    case 1:
                        WMCloud.instance.sound.playClip(SOUND.maa_wind, 0.25f, true, false, false, (1.1f + (0.2f * UnityEngine.Random.value)));
                        break;
                }
                break;

            case WEAPON_SPECIAL.SAURON:
                WMCloud.instance.sound.playClip(SOUND.maa_sfx_sauron_hit, 0.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                break;

            case WEAPON_SPECIAL.CAT:
                switch (WMCloud.instance.random.getRandomInt(0, 1))
                {
                    case 0:
                        WMCloud.instance.sound.playClip(SOUND.cat_meow_happy_03, 0.25f, true, false, false, (1f + (0.1f * UnityEngine.Random.value)));
                        break;
                    case 1:
                        WMCloud.instance.sound.playClip(SOUND.cat_meow_little_angry_02, 0.25f, true, false, false, (1.1f + (0.2f * UnityEngine.Random.value)));
                        break;
                }
                break;

            default:
                if (_player.typeWeapon != TYPE_WEAPON.AXE)
                {
                    switch (WMCloud.instance.random.getRandomInt(0, 4))
                    {
                        case 0:
                            WMCloud.instance.sound.playClip(SOUND.metal_sword_hone2, 0.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                            break;
                        case 1:
                            WMCloud.instance.sound.playClip(SOUND.metal_sword_hone3, 0.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                            break;
                        case 2:
                            WMCloud.instance.sound.playClip(SOUND.metal_sword_hone4, 0.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                            break;
                        case 3:
                            WMCloud.instance.sound.playClip(SOUND.metal_sword_hone7_down, 0.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                            break;
                        case 4:
                            WMCloud.instance.sound.playClip(SOUND.metal_sword_slice4, 0.35f, true, false, false, (0.65f + (0.3f * UnityEngine.Random.value)));
                            break;
                    }
                }
                else
                {
                    switch (WMCloud.instance.random.getRandomInt(0, 3))
                    {
                        case 0:
                            WMCloud.instance.sound.playClip(SOUND.wood_hit1, 0.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                            break;
                        case 1:
                            WMCloud.instance.sound.playClip(SOUND.wood_hit3, 0.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                            break;
                        case 2:
                            WMCloud.instance.sound.playClip(SOUND.wood_hit5, 0.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                            break;
                        case 3:
                            WMCloud.instance.sound.playClip(SOUND.wood_hit6, 0.35f, true, false, false, (0.65f + (0.3f * UnityEngine.Random.value)));
                            break;
                    }
                }
                break;
        }

        _soundFleshHit();
    }

    /// <summary>
    /// One of four flesh clips at volume 2.5 with a slightly randomized pitch.
    /// </summary>
    private void _soundFleshHit()
    {
        switch(WMCloud.instance.random.getRandomInt(0, 3))
        {
            case 0:
                WMCloud.instance.sound.playClip(SOUND.flesh_hit_quick1, 2.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                break;
            case 1:
                WMCloud.instance.sound.playClip(SOUND.flesh_rip_short, 2.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                break;
            case 2:
                WMCloud.instance.sound.playClip(SOUND.flesh_rip_short2, 2.5f, true, false, false, (0.85f + (0.15f * UnityEngine.Random.value)));
                break;
            case 3:
                WMCloud.instance.sound.playClip(SOUND.scrape1_high, 2.5f, true, false, false, (0.65f + (0.3f * UnityEngine.Random.value)));
                break;
        }
    }

    /// <summary>
    /// One of two metal clink clips for a wrong attack.
    /// </summary>
    private void _soundSwordClink()
    {
        switch(WMCloud.instance.random.getRandomInt(0, 1))
        {
            case 0:
                WMCloud.instance.sound.playClip(SOUND.metal_dang2_high, 1f, true, false, false, (1f + (0.2f * UnityEngine.Random.value)));
                break;
            case 1:
                WMCloud.instance.sound.playClip(SOUND.metal_sword_hit_sword2, 1f, true, false, false, (1f + (0.2f * UnityEngine.Random.value)));
                break;
        }
    }

    /// <summary>
    /// A single low metal clip with a slightly randomized pitch for a counter block.
    /// </summary>
    private void _soundBlock()
    {
        WMCloud.instance.sound.playClip(SOUND.metal_dang2_low, 0.6f, true, false, false, (0.9f + (0.2f * UnityEngine.Random.value)));
    }

    /// <summary>
    /// One of three whoosh clips with a pitch between 0.8 and 1.2.
    /// </summary>
    private void _soundSwordWhoosh()
    {
       switch(WMCloud.instance.random.getRandomInt(0, 2))
        {
            case 0:
                WMCloud.instance.sound.playClip(SOUND.sword_whoosh06, 0.75f, true, false, false, (0.8f + (0.4f * UnityEngine.Random.value)));
                break;
            case 1:
                WMCloud.instance.sound.playClip(SOUND.sword_whoosh09, 0.75f, true, false, false, (0.8f + (0.4f * UnityEngine.Random.value)));
                break;
            case 2:
                WMCloud.instance.sound.playClip(SOUND.sword_whoosh14, 0.65f, true, false, false, (0.8f + (0.4f * UnityEngine.Random.value)));
                break;
        }
    }
}
