/*
 * After a won fight, records the result into the saved level data, unlocks following levels or the
 * next world, queues any weapons earned, and then plays the victory sequence as a state machine
 * driven by _setResultState. update counts down _stateTimer to leave INIT and to step through the
 * per-material tallies, tween completion callbacks chain the other steps, and mouse-down input
 * skips the intro or dismisses each unlock card. The tallies run over _endingMaterials in coin,
 * bronze, iron, steel order and credit inventory as each pouch lands. FINISH_TALLY then hands off
 * to _finishUnlock, which shows weapon, battlefield and battalion cards in turn until FINISHED
 * saves and shows the results panel and buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Win variant of the fight result screen; _buildScreen must run before any state is set, since it
/// fills _weaponQueue, the unlock flags and _endingMaterials that later states read.
/// </summary>
public class ScreenFightingResultWin : ScreenFightingResult
{
	private ButtonBase  _homeBtn;

	/// <summary>
	/// Results panel built in FINISHED; it slides in from y = STAGE_HEIGHT.
	/// </summary>
	private Element     _resultsText;
	/// <summary>
	/// Container for weapon unlock cards, built on the first WEAPON_UNLOCK and reused for every
	/// later weapon in the queue.
	/// </summary>
	private Element     _weaponUnlock;
	private Element     _battlefield;
	private Element     _battalion;
	private Element     _pouch;
	private Element     _chest;

	private TextLocalized   _weaponUnlockText;
	private TextLocalized   _weaponSpecialText;
	private BobbingWeapon   _weapon;

	/// <summary>
	/// Material counter shown during the current tally; replaced each time the tally moves to a new
	/// material.
	/// </summary>
	private DisplayMaterialBase     _currentMaterial;

	private DisplayLevelStars       _displayLevelStars;

	/// <summary>
	/// Particle systems whose start colour _colorTintParticles sets.
	/// </summary>
	private ParticleSystem[]            _currentParticleSystem;

	/// <summary>
	/// Level whose result is shown: the saved LevelDef, or a temporary one for the first-time-play
	/// fight (world 0).
	/// </summary>
	private LevelDef    _completedLevel;

	/// <summary>
	/// Weapon names earned this fight, consumed from the front by WEAPON_UNLOCK; the completion
	/// weapon is queued before the perfect weapon.
	/// </summary>
	private List<string>    _weaponQueue;
	/// <summary>
	/// World number to announce as newly unlocked; 0 means none, and BATTLEFIELD_UNLOCK resets it
	/// to 0 so _finishUnlock moves on.
	/// </summary>
	private int         _battlefieldUnlocked;
	/// <summary>
	/// Set when level 5 is won for the first time; cleared by BATTALION_ADD.
	/// </summary>
	private bool        _battalionUnlocked;

	/// <summary>
	/// Lock overlays on the drop icons, visible only while the matching weapon is still locked.
	/// </summary>
	private Element     _iconComplete;
	private Element     _iconCompleteUnlocked;

	private Element     _iconPerfect;
	private Element     _iconPerfectUnlocked;

	private _RESULTS_STATE  _resultState;
	/// <summary>
	/// Index into _endingMaterials of the material last tallied; -1 before the first tally.
	/// </summary>
	private int             _tallyIndex;
	/// <summary>
	/// Seconds left before update advances INIT or a tally state; it keeps decreasing in every
	/// state.
	/// </summary>
	private float           _stateTimer;

	/// <summary>
	/// Left and right column x offsets inside the results panel.
	/// </summary>
	private const float     LEFT_X = -190;
	private const float     RIGHT_X = 190;

	public ScreenFightingResultWin( SCREEN pId, Transform pParent ) : base( pId, pParent ) { }

	/// <summary>
	/// Drops this screen's element references before the base class tears down the rest.
	/// </summary>
	public override void dispose()
	{
		_homeBtn = null;
		_resultsText = null;
		_weaponUnlock = null;
		_battlefield = null;
		_battalion = null;
		_pouch = null;
		_chest = null;
		_weaponUnlockText = null;
		_weaponSpecialText = null;
		_weapon = null;
		_currentMaterial = null;
		_displayLevelStars = null;
		_currentParticleSystem = null;
		_completedLevel = null;
		_weaponQueue = null;
		_iconComplete = null;
		_iconCompleteUnlocked = null;
		_iconPerfect = null;
		_iconPerfectUnlocked = null;

		base.dispose();
	}

	//
	//  Screen Methods
	//

	protected override void _buildScreen()
	{
		bool    TRUE    = true;

		base._buildScreen();

		// Unlock bookkeeping starts empty; the checks below fill it and the unlock states drain
		// it.
		_weaponQueue = new List<string>();
		_battlefieldUnlocked = 0;
		_battalionUnlocked = false;

		//update levels
		if( WMCloud.instance.getInt( CLOUD.INT_WORLD ) != 0 )
		{
			// World 0 is the first-time-play fight; otherwise levels are indexed [world -
			// 1][level], so world 2 level 3 reads levels[1][3].
			_completedLevel = SaveData.savedGame.levels[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) - 1 ][ WMCloud.instance.getInt( CLOUD.INT_LEVEL ) ];

			// Read before levelComplete runs, so complete still reflects the state before this
			// win; only a first clear of level 5 grants the battalion.
			if( WMCloud.instance.getInt( CLOUD.INT_LEVEL ) == 5 && !_completedLevel.complete )
			{
				_battalionUnlocked = true;
			}

			// Stores this fight's score, time, combo, heads and kills into the saved level.
			_completedLevel.levelComplete(
					WMCloud.instance.getInt( CLOUD.INT_LEVEL_SCORE ),
					WMCloud.instance.getInt( CLOUD.INT_LEVEL_TIME ),
					WMCloud.instance.getInt( CLOUD.INT_LEVEL_COMBO ),
					WMCloud.instance.getInt( CLOUD.INT_LEVEL_HEADS ),
					WMCloud.instance.getInt( CLOUD.INT_LEVEL_KILLS )
				);

			// Winning level 3 opens the next world as well as level 4 of this one. Worlds are
			// indexed by world number while levels use world - 1, so for world 2 this unlocks
			// worlds[3], its first level levels[2][1], and levels[1][4].
			if( WMCloud.instance.getInt( CLOUD.INT_LEVEL ) == 3 )
			{
				//next world unlocked
				if( WMCloud.instance.getInt( CLOUD.INT_WORLD ) < 5 )
				{
					// Only a world that was still locked is announced; the unlock writes below run
					// either way.
					if( !SaveData.savedGame.worlds[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) + 1 ].unlocked )
					{
						_battlefieldUnlocked = WMCloud.instance.getInt( CLOUD.INT_WORLD ) + 1;
					}

					SaveData.savedGame.worlds[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) + 1 ].unlocked = true;
					SaveData.savedGame.worlds[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) + 1 ].selectedLevel = SaveData.savedGame.levels[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) ][ 1 ].day;
					SaveData.savedGame.levels[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) ][ 1 ].unlocked = true;
				}

				// Level 4 of the current world; world 5 skips the block above but still reaches
				// this.
				SaveData.savedGame.levels[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) - 1 ][ WMCloud.instance.getInt( CLOUD.INT_LEVEL ) + 1 ].unlocked = true;
				SaveData.savedGame.worlds[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) ].selectedLevel = SaveData.savedGame.levels[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) - 1 ][ WMCloud.instance.getInt( CLOUD.INT_LEVEL ) + 1 ].day;
			}
			else if( WMCloud.instance.getInt( CLOUD.INT_LEVEL ) < 5 )
			{
				// Levels 1, 2 and 4 unlock the next level; winning level 5 unlocks nothing
				// further.
				SaveData.savedGame.levels[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) - 1 ][ WMCloud.instance.getInt( CLOUD.INT_LEVEL ) + 1 ].unlocked = true;
				SaveData.savedGame.worlds[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) ].selectedLevel = SaveData.savedGame.levels[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) - 1 ][ WMCloud.instance.getInt( CLOUD.INT_LEVEL ) + 1 ].day;
			}
		}
		else
		{
			// First-time-play path: the saved level table is not updated, the result is kept on a
			// throwaway LevelDef, and world 1 is announced as unlocked.
			SaveData.savedGame.firstTimePlay = false;

			//first time play
			_completedLevel = new LevelDef( 0, 1, true );

			_completedLevel.levelComplete(
					WMCloud.instance.getInt( CLOUD.INT_LEVEL_SCORE ),
					WMCloud.instance.getInt( CLOUD.INT_LEVEL_TIME ),
					WMCloud.instance.getInt( CLOUD.INT_LEVEL_COMBO ),
					WMCloud.instance.getInt( CLOUD.INT_LEVEL_HEADS ),
					WMCloud.instance.getInt( CLOUD.INT_LEVEL_KILLS )
				);

			SaveData.savedGame.worlds[ 1 ].selectedLevel = SaveData.savedGame.levels[ 0 ][ 1 ].day;

			_battlefieldUnlocked = 1;
		}

		//check for weapon to unlock
		bool    aEarnCommon = false;

		// A weapon is queued only if the fight named one and the save still has it locked; the
		// perfect weapon additionally needs the level to be perfect after levelComplete above.
		if( WMCloud.instance.getString( CLOUD.STRING_WEAPON_COMPLETE ) != string.Empty )
		{
			if( aEarnCommon || !SaveData.savedGame.weapons[ Database.instance.getWeaponNameEnum( WMCloud.instance.getString( CLOUD.STRING_WEAPON_COMPLETE ) ) ].unlocked )
			{
				aEarnCommon = true;
			}
		}

		bool    aEarnPerfect = false;

		if( WMCloud.instance.getString( CLOUD.STRING_WEAPON_PERFECT ) != string.Empty )
		{
			if( aEarnPerfect || !SaveData.savedGame.weapons[ Database.instance.getWeaponNameEnum( WMCloud.instance.getString( CLOUD.STRING_WEAPON_PERFECT ) ) ].unlocked )
			{
				if( _completedLevel.perfect == TRUE )
				{
					aEarnPerfect = true;
				}
			}
		}

		// Queue order decides display order: completion weapon first.
		if( aEarnCommon )
		{
			_weaponQueue.Add( WMCloud.instance.getString( CLOUD.STRING_WEAPON_COMPLETE ) );
		}

		if( aEarnPerfect )
		{
			_weaponQueue.Add( WMCloud.instance.getString( CLOUD.STRING_WEAPON_PERFECT ) );
		}

		// Runs after levelComplete so the perfect flags include this fight.
		_checkAchievements();

		_tray.addElement<Element>( new Element( ASSET.NONE, SPRITE.victory_bg, "Element", 0, 0, 25, 0, 0, 0, ConstantsApp.STAGE_WIDTH / 1024 * 1.2f, 0, 0, 0, "Default", 1 ) );

		// Victory banner; INIT fades it in and BEGIN_TALLY fades it out again.
		_victory = _tray.addElement<Element>( new Element( ASSET.NONE, SPRITE.victory_text_frame, "Element", 0, 0, -1, 0, 0, 0, 1, 0, 0, 0, "Default", 0 ) );
		_victory.addElement<TextLocalized>( new TextLocalized( "victory", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, -5, 75, -2f, 0, 0, 0, 1, 0, 0, 0, string.Empty ) );
		_victory.setSortingLayer( "Particles", true );

		//load materials
		_endingMaterials = new List<int>();
		// Index order coin, bronze, iron, steel must match the cases in _findNextTallyMaterial,
		// _countAnyMissedTallys and _spawnDropParticles.
		_endingMaterials.Add( WMCloud.instance.getInt( CLOUD.INT_NEW_COINS ) );
		_endingMaterials.Add( WMCloud.instance.getInt( CLOUD.INT_NEW_BRONZE ) );
		_endingMaterials.Add( WMCloud.instance.getInt( CLOUD.INT_NEW_IRON ) );
		_endingMaterials.Add( WMCloud.instance.getInt( CLOUD.INT_NEW_STEEL ) );

		// Starting at -1 makes the first _findNextTallyMaterial scan begin at coins.
		_tallyIndex = -1;
		
		// Writes the same values back to the cloud store; the crediting code later reads these NEW
		// keys rather than _endingMaterials.
		WMCloud.instance.setInt( CLOUD.INT_NEW_COINS, _endingMaterials[ 0 ] );
		WMCloud.instance.setInt( CLOUD.INT_NEW_BRONZE, _endingMaterials[ 1 ] );
		WMCloud.instance.setInt( CLOUD.INT_NEW_IRON, _endingMaterials[ 2 ] );
		WMCloud.instance.setInt( CLOUD.INT_NEW_STEEL, _endingMaterials[ 3 ] );

		// The pouch is added to the element manager rather than the tray; _dropPouch positions it
		// for each tally.
		_pouch = _elementManager.addElement<Element>( new Element( ASSET.NONE, SPRITE.fighting_pounch_1, "Element", 0, 0, -10, 0, 0, 0, 1, 0, 0, 0, "Default", 0 ) );
		
		// Chest starts at x -200, y STAGE_CENTER_Y + 200, and BEGIN_TALLY moves it to y 100.
		_chest = _tray.addElement<Element>( new Element( ASSET.NONE, SPRITE.victory_chest_1, "Element", -200, ConstantsApp.STAGE_CENTER_Y + 200, -2, 0, 0, 0, 1.5f, 0, 0, 0, "Default", 1 ) );
		_tray.addElement<Element>( new Element( ASSET.Victory_title_glow, SPRITE.NONE, "Element", 0, ConstantsApp.STAGE_CENTER_Y + 150, 2, 0, 0, 0, 1, 5, 5, 0, "Default", 1 ) ).root.GetComponentsInChildren<ParticleSystem>();

		_victoryParticles = _victory.addElement<Element>( new Element( ASSET.Victory_title_glow, SPRITE.NONE, "Element", 0, 50, 1, 0, 0, 0, 1, 1, 1, 0, "Default", 1 ) ).root.GetComponentsInChildren<ParticleSystem>();
		
		// Glow particles are silenced now and started only when the banner finishes fading in.
		foreach( ParticleSystem aParticleSystem in _victoryParticles )
		{
			aParticleSystem.enableEmission = false;
			aParticleSystem.Clear();
		}

		// Starts the sequence; update and tween callbacks take over from here.
		_setResultState( _RESULTS_STATE.INIT );
	}

	/// <summary>
	/// Single entry for achievement checks; called once from _buildScreen after the level result is
	/// stored.
	/// </summary>
	private void _checkAchievements()
	{
		_checkPerfectStatusAchievements();
	}

	private void _checkPerfectStatusAchievements()
	{
		// First-time play has no saved world to check, so the all-levels and perfectionist checks
		// are skipped too.
		if( WMCloud.instance.getInt( CLOUD.INT_WORLD ) == 0 )
		{
			return;
		}

		int numPerfectLevels = 0;
		// Counts perfect levels 1 to 5 of the current world; index 0 is not counted.
		for( int i = 1; i < 6; ++i )
		{
			if( SaveData.savedGame.levels[ WMCloud.instance.getInt( CLOUD.INT_WORLD ) - 1 ][ i ].perfect )
			{
				numPerfectLevels++;
			}
		}

		// All five perfect unlocks the world's achievement, e.g. world 3 gives FOR_THE_GLORY_3; a
		// world outside 1 to 5 unlocks none.
		if( numPerfectLevels == 5 )
		{
			switch( WMCloud.instance.getInt( CLOUD.INT_WORLD ) )
			{
			case 1:     AchievementManager.instance.unlockAchievement( ACHIEVEMENT.FOR_THE_GLORY_1 );   break;
			case 2:     AchievementManager.instance.unlockAchievement( ACHIEVEMENT.FOR_THE_GLORY_2 );   break;
			case 3:     AchievementManager.instance.unlockAchievement( ACHIEVEMENT.FOR_THE_GLORY_3 );   break;
			case 4:     AchievementManager.instance.unlockAchievement( ACHIEVEMENT.FOR_THE_GLORY_4 );   break;
			case 5:     AchievementManager.instance.unlockAchievement( ACHIEVEMENT.FOR_THE_GLORY_5 );   break;
			}
		}

		SaveData.savedGame.checkAllLevelsComplete();

		AchievementManager.instance.checkPerfectionist();

		Debug.Log( "[ScreenFightingResult] number of perfect levels: " + numPerfectLevels );
	}

	//
	//  Tween Methods
	//

	private void _findNextTallyMaterial()
	{
		// Scans forward from the last tallied index for the next positive amount. With amounts
		// {12, 0, 3, 0}: the first call picks coins, the next skips bronze and picks iron, the
		// next finds nothing and goes to FINISH_TALLY.
		for( int i = _tallyIndex + 1; i < _endingMaterials.Count; i++ )
		{
			if( _endingMaterials[ i ] > 0 )
			{
				_tallyIndex = i;

				switch( _tallyIndex )
				{
				case 0:     _setResultState( _RESULTS_STATE.COIN_TALLY );           break;
				case 1:     _setResultState( _RESULTS_STATE.BRONZE_TALLY );         break;
				case 2:     _setResultState( _RESULTS_STATE.IRON_TALLY );           break;
				case 3:     _setResultState( _RESULTS_STATE.STEEL_TALLY );          break;
				}

				return;
			}
		}

		_setResultState( _RESULTS_STATE.FINISH_TALLY );
	}

	private void _countAnyMissedTallys()
	{
		// Credits each material after _tallyIndex, which never got its own tally state, reading
		// the amount from the NEW cloud key; materials up to _tallyIndex are credited in
		// _spawnDropParticles instead.
		for( int i = _tallyIndex + 1; i < _endingMaterials.Count; i++ )
		{
			switch( i )
			{
			case 0:     SaveData.savedGame.invCoins = WMCloud.instance.modifyInt( CLOUD.INT_INV_COINS, WMCloud.instance.getInt( CLOUD.INT_NEW_COINS ) );       break;
			case 1:     SaveData.savedGame.invBronze = WMCloud.instance.modifyInt( CLOUD.INT_INV_BRONZE, WMCloud.instance.getInt( CLOUD.INT_NEW_BRONZE ) );    break;
			case 2:     SaveData.savedGame.invIron = WMCloud.instance.modifyInt( CLOUD.INT_INV_IRON, WMCloud.instance.getInt( CLOUD.INT_NEW_IRON ) );          break;
			case 3:     SaveData.savedGame.invSteel = WMCloud.instance.modifyInt( CLOUD.INT_INV_STEEL, WMCloud.instance.getInt( CLOUD.INT_NEW_STEEL ) );       break;
			}
		}
	}

	private void _finishUnlock()
	{
		// Picks the next unlock card in fixed priority: queued weapons, then the new world, then
		// the battalion, else FINISHED. Each card's state clears its own flag and each dismissal
		// calls back here, so two queued weapons show back to back and the chain ends at FINISHED.
		if( _weaponQueue.Count > 0 )
		{
			_setResultState( _RESULTS_STATE.WEAPON_UNLOCK );
		}
		else if( _battlefieldUnlocked > 0 )
		{
			_setResultState( _RESULTS_STATE.BATTLEFIELD_UNLOCK );
		}
		else if( _battalionUnlocked )
		{
			_setResultState( _RESULTS_STATE.BATTALION_ADD );
		}
		else
		{
			_setResultState( _RESULTS_STATE.FINISHED );
		}
	}
	
	private void _tweenButtonsIn()
	{
		// Called once the results panel has slid in. First-time play gets only a centred check
		// button; other worlds get home, craft and fight buttons.
		if( WMCloud.instance.getInt( CLOUD.INT_WORLD ) == 0 )
		{
			_homeBtn = _tray.addElement<ButtonBase>( new ButtonBase( _tween, SPRITE.button_hexagon_small_blank, string.Empty, 0, ConstantsApp.STAGE_CENTER_Y - 120,
					-15, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3 ) );
			_homeBtn.addElement<Element>( new Element( ASSET.NONE, SPRITE.button_icon_check, "Element", 0, 0, -1, 0, 0, 0, 1, 0, 0, 0, "Default", 1 ) );
			_homeBtn.dispatcher.addEventListener( EVENT.BUTTON_CLICK, _onHomeClicked );

			if( ConstantsApp.isCramped() )
			{
				_homeBtn.setScale( 0.90f, 0.90f );
			}
		}
		else
		{
			_homeBtn = _tray.addElement<ButtonBase>( new ButtonBase( _tween, SPRITE.button_hexagon_small_blank, string.Empty, -ConstantsApp.STAGE_CENTER_X + 70, -ConstantsApp.STAGE_CENTER_Y + 70,
					-15, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3 ) );
			_homeBtn.addElement<Element>( new Element( ASSET.NONE, SPRITE.button_icon_home, "Element", 0, 0, -1, 0, 0, 0, 1, 0, 0, 0, "Default", 1 ) );
			_homeBtn.dispatcher.addEventListener( EVENT.BUTTON_CLICK, _onHomeClicked );

			if( ConstantsApp.isCramped() )
			{
				_homeBtn.setScale( 0.90f, 0.90f );
			}

			_btnCraft = _tray.addElement<ButtonBase>( new ButtonBase( _tween, SPRITE.button_round_large_anvil, string.Empty, -ConstantsApp.STAGE_CENTER_X + 120, ConstantsApp.STAGE_CENTER_Y - 120, -65, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3 ) );
			_btnCraft.dispatcher.addEventListener( EVENT.BUTTON_CLICK, _onCraftClicked );

			if( ConstantsApp.isCramped() )
			{
				// Dividing by 0.93 pushes the button outward from the centre on cramped screens,
				// e.g. x -400 becomes about -430.
				_btnCraft.pos.x /= 0.93f;
				_btnCraft.pos.y /= 0.93f;
				_btnCraft.setScale( 0.90f, 0.90f );
			}

			_btnFight = _tray.addElement<ButtonBase>( new ButtonBase( _tween, SPRITE.button_round_large_sword, string.Empty, ConstantsApp.STAGE_CENTER_X - 120, ConstantsApp.STAGE_CENTER_Y - 120, -65, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3 ) );
			_btnFight.dispatcher.addEventListener( EVENT.BUTTON_CLICK, _onFightClicked );

			if( ConstantsApp.isCramped() )
			{
				_btnFight.pos.x /= 0.93f;
				_btnFight.pos.y /= 0.93f;
				_btnFight.setScale( 0.90f, 0.90f );
			}

			// Only craft and fight get a fade-in tween here.
			_tween.tween( _btnCraft, 0.35f, new Dictionary<string, float>(){ { "alpha", 1 } }, false, EASE.EASE_LINEAR  );
			_tween.tween( _btnFight, 0.35f, new Dictionary<string, float>(){ { "alpha", 1 } }, false, EASE.EASE_LINEAR  );
		}
	}

	//
	//  Event Methods
	//

	private void _onHomeClicked( WMEvent pEvent )
	{
		// Ignored unless this screen is topmost and fully open, so clicks during transitions do
		// nothing.
		if( !_isOnTop || _state != SCREEN_STATE.OPEN )
		{
			return;
		}

		WMCloud.instance.setBool( CLOUD.BOOL_GAME_ENDED, false );

		ConstantsApp.dispatchFlowEvent( FLOW.MAIN_MENU_OPEN );

		// The rate-us flag is raised only when canSeeDaily is set.
		if( SaveData.savedGame.canSeeDaily )
		{
			WMCloud.instance.setBool( CLOUD.BOOL_SHOW_RATE_US, true );
		}
	}

	private void _setWeaponParticleTint()
	{
		// Maps weapon class to a tint: common green, uncommon blue, rare magenta, legendary
		// orange; any other class leaves colours unchanged.
		switch( SaveData.savedGame.currWeapon.weaponClass )
		{
		case WEAPON_CLASS.COMMON:       _colorTintParticles( 0.0f, 1.0f, 0.0f );        break;
		case WEAPON_CLASS.UNCOMMON:     _colorTintParticles( 0.0f, 0.0f, 1.0f );        break;
		case WEAPON_CLASS.RARE:         _colorTintParticles( 1.0f, 0.0f, 1.0f );        break;
		case WEAPON_CLASS.LEGENDARY:    _colorTintParticles( 1.0f, 0.5f, 0.0f );        break;
		}
	}

	private void _colorTintParticles( float pR, float pG, float pB )
	{
		foreach( ParticleSystem aPS in _currentParticleSystem )
		{
			// Alpha is fixed at 0.25 whatever the class.
			aPS.startColor = new Color( pR, pG, pB, 0.25f );
		}
	}

	private void _dropPouch()
	{
		// Places the pouch at x -180, y -STAGE_HEIGHT, then tweens it to y 50 with a slight tilt
		// over 0.65 s; the burst spawns only when it lands.
		_pouch.pos.to( -180, -ConstantsApp.STAGE_HEIGHT, -3 );
		_pouch.alpha = 1f;

		_tween.tween( _pouch, 0.65f, new Dictionary<string, float>(){ { "y", 50 }, { "rotation", -5 } }, true, EASE.EASE_IN ).onComplete( _spawnDropParticles );
	}
	
	private void _spawnDropParticles()
	{
		int    aNum = 0;
		SPRITE  aAsset = SPRITE.material_coin;

		// Picks the sprite and amount for the current tally state and credits that material to the
		// inventory at the moment the pouch lands. In any other state aNum stays 0, nothing is
		// credited and no particles spawn.
		switch( _resultState )
		{
		case _RESULTS_STATE.COIN_TALLY:
			{
				aAsset = SPRITE.material_coin;
				aNum = _endingMaterials[ 0 ];
				
				SaveData.savedGame.invCoins = WMCloud.instance.modifyInt( CLOUD.INT_INV_COINS, WMCloud.instance.getInt( CLOUD.INT_NEW_COINS ) );

				break;
			}

		case _RESULTS_STATE.BRONZE_TALLY:
		{
			aAsset = SPRITE.material_bronze;
			aNum = _endingMaterials[ 1 ];
			
			SaveData.savedGame.invBronze = WMCloud.instance.modifyInt( CLOUD.INT_INV_BRONZE, WMCloud.instance.getInt( CLOUD.INT_NEW_BRONZE ) );
			
			break;
		}

		case _RESULTS_STATE.IRON_TALLY:
			{
				aAsset = SPRITE.material_iron;
				aNum = _endingMaterials[ 2 ];
				
				SaveData.savedGame.invIron = WMCloud.instance.modifyInt( CLOUD.INT_INV_IRON, WMCloud.instance.getInt( CLOUD.INT_NEW_IRON ) );

				break;
			}

		case _RESULTS_STATE.STEEL_TALLY:
			{
				aAsset = SPRITE.material_titanium;
				aNum = _endingMaterials[ 3 ];
				
				SaveData.savedGame.invSteel = WMCloud.instance.modifyInt( CLOUD.INT_INV_STEEL, WMCloud.instance.getInt( CLOUD.INT_NEW_STEEL ) );

				break;
			}
		}

		// Small drops use a fixed 1.2 as the last argument. From 35 up, aNum / 35 is at least 1,
		// so the division is defined. Both divisions are integer: 140 gives volume 0.5 + 0 = 0.5
		// and last argument 0.65 + 0.55 / 4 = 0.7875.
		if( aNum < 35 )
		{
			WMCloud.instance.sound.playClip( SOUND.coins_drop1, 0.5f, false, false, false, 1.2f );
		}
		else
		{
			WMCloud.instance.sound.playClip( SOUND.coins_drop1, 0.5f + aNum / 1000, false, false, false, ( 0.65f + 0.55f / ( aNum / 35 ) ) );
		}

		// Splits the amount into hundreds, tens and ones so large amounts spawn few particles: 237
		// gives 2 at scale 2.2, 3 at 1.75 and 7 at 1, 12 in all.
		int aHundreds = Mathf.FloorToInt( aNum / 100 );
		aNum -= aHundreds * 100;
		int aTens = Mathf.FloorToInt( aNum / 10 );
		aNum -= aTens * 10;

		// aAdd steps the depth argument 0, -1, -2 and so on, so each particle gets its own depth.
		int aAdd = 0;

		//100s,  scale = 2.2
		for( int i = 0; i < aHundreds; i++ )
		{
			ConstantsEvent.spawnScreenFightingParticle( TYPE_PARTICLE.SHOWER, aAsset, _pouch.pos.x, _pouch.pos.y - 30, -aAdd++, 2.2f );
		}

		//10s,  scale = 1.75
		for( int i = 0; i < aTens; i++ )
		{
			ConstantsEvent.spawnScreenFightingParticle( TYPE_PARTICLE.SHOWER, aAsset, _pouch.pos.x, _pouch.pos.y - 30, -aAdd++, 1.75f );
		}

		//1s    scale = 1
		for( int i = 0; i < aNum; i++ )
		{
			ConstantsEvent.spawnScreenFightingParticle( TYPE_PARTICLE.SHOWER, aAsset, _pouch.pos.x, _pouch.pos.y - 30, -aAdd++, 1 );
		}
	}

	private void _setNextAssetSet()
	{
		// First tally: nothing is on screen yet, so the new counter is built at once.
		if( _currentMaterial == null && _pouch.alpha == 0 )
		{
			_finishSetNextAssetSet();
			
			return;
		}

		// Otherwise the pouch fades out, and when an old counter exists its fade, delayed 0.1 s,
		// calls _finishSetNextAssetSet on completion.
		_tween.tween( _pouch, 0.25f, new Dictionary<string, float>(){ { "alpha", 0 } }, true, EASE.LINEAR );

		if( _currentMaterial != null )
		{
			_tween.tween( _currentMaterial, 0.25f, new Dictionary<string, float>(){ { "alpha", 0 } }, true, EASE.LINEAR, 0.1f ).onComplete( _finishSetNextAssetSet );
		}
	}
	
	private void _finishSetNextAssetSet()
	{
		// The old counter is flagged for deletion before its replacement is made.
		if( _currentMaterial != null )
		{
			_currentMaterial.doDelete = true;
			_currentMaterial = null;
		}

		const float     aX = 220;
		const float     aY = 40;
		const float     aScale = 2;

		// The counter type follows the tally state; outside a tally state none is made, but the
		// pouch still drops.
		switch( _resultState )
		{
			case _RESULTS_STATE.COIN_TALLY:     _currentMaterial = new DisplayCoins( false, _tween, aX, aY, aScale );       break;
			case _RESULTS_STATE.BRONZE_TALLY:   _currentMaterial = new DisplayBronze( false, _tween, aX, aY, aScale );      break;
			case _RESULTS_STATE.IRON_TALLY:     _currentMaterial = new DisplayIron( false, _tween, aX, aY, aScale );        break;
			case _RESULTS_STATE.STEEL_TALLY:    _currentMaterial = new DisplaySteel( false, _tween, aX, aY, aScale );       break;
		}

		if( _currentMaterial != null )
		{
			_tray.addElement<DisplayMaterialBase>( _currentMaterial );
			// Starts invisible and is rendered once before fading in over 0.25 s.
			_currentMaterial.alpha = 0;
			_currentMaterial.render();
			
			_tween.tween( _currentMaterial, 0.25f, new Dictionary<string, float>(){ { "alpha", 1 } }, false, EASE.EASE_LINEAR );
		}

		_dropPouch();
	}

	//  State

	private void _setResultState( _RESULTS_STATE pState )
	{
		// Every transition goes through here; the state is stored before the switch so callbacks
		// and update see the new state.
		_resultState = pState;

		switch( _resultState )
		{
		case _RESULTS_STATE.INIT:
			{
				// update moves to BEGIN_TALLY after 1.5 s, or on the next frame if a mouse press
				// sets the timer to -1.
				_stateTimer = 1.5f;

				_tween.tween( _victory, 0.35f, new Dictionary<string, float>(){ { "alpha", 1 } }, true, EASE.EASE_IN ).onComplete(
					delegate()
					{
						foreach( ParticleSystem aParticleSystem in _victoryParticles )
						{
							aParticleSystem.enableEmission = true;
							aParticleSystem.Play();
						}
					}
				);

				break;
			}

		case _RESULTS_STATE.BEGIN_TALLY:
			{
				// No timer here: the banner fade and chest drop chain into _findNextTallyMaterial
				// through tween callbacks, and update waits.
				_tween.tween( _victory, 0.15f, new Dictionary<string, float>(){ { "alpha", 0 } }, true, EASE.LINEAR ).onComplete(
					delegate()
					{
						_tween.tween( _chest.pos, 0.35f, new Dictionary<string, float>(){ { "y", 100 } }, false, EASE.EASE_OUT ).onComplete( _findNextTallyMaterial );
					}
				);

				break;
			}

		case _RESULTS_STATE.COIN_TALLY:
		case _RESULTS_STATE.BRONZE_TALLY:
		case _RESULTS_STATE.IRON_TALLY:
		case _RESULTS_STATE.STEEL_TALLY:
			{
				// Each material stays 1.5 s before update calls _findNextTallyMaterial, and mouse
				// presses cannot shorten it; the counter swap and pouch drop take at most about 1
				// s within that.
				_stateTimer = 1.5f;
				
				_setNextAssetSet();

				break;
			}

		case _RESULTS_STATE.FINISH_TALLY:
			{
				// The counter is null when no material had a positive amount, since the tally then
				// went straight here.
				if( _currentMaterial != null )
				{
					_tween.tween( _currentMaterial, 0.35f, new Dictionary<string, float>(){ { "alpha", 0 } }, false, EASE.EASE_LINEAR );
				}

				_tween.tween( _pouch, 0.35f, new Dictionary<string, float>(){ { "alpha", 0 } }, false, EASE.EASE_LINEAR );

				// The chest fade's completion starts the unlock cards.
				_tween.tween( _chest, 0.35f, new Dictionary<string, float>(){ { "alpha", 0 } }, false, EASE.EASE_LINEAR ).onComplete( _finishUnlock );
				
				// Runs at once, not after the fades.
				_countAnyMissedTallys();

				break;
			}

		case _RESULTS_STATE.WEAPON_UNLOCK:
			{
				// The container and its two texts are built once; later weapons reuse them and
				// only change the text keys.
				if( _weaponUnlock == null )
				{
					_weaponUnlock = _elementManager.addElement<Element>( new Element( ASSET.NONE, SPRITE.NONE, "Element", 0, 50, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 0 ) );
					_weaponUnlock.addElement<TextLocalized>( new TextLocalized( "fighting_end_unlocked", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, -230, -600, 0, 0, 0, 1, 0, 0, 0, string.Empty ) );
					_weaponUnlockText = _weaponUnlock.addElement<TextLocalized>( new TextLocalized( "name_axe_magic", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, 230, -600, 0, 0, 0, 1, 0, 0, 0, string.Empty ) );
					_weaponSpecialText = _weaponUnlock.addElement<TextLocalized>( new TextLocalized( "special_axe_magic", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, 295, -600, 0, 0, 0, 1, 0, 0, 0, string.Empty ) );
				}

				// Pops the front of the queue and unlocks the weapon in the save before showing
				// it.
				string  aWeapon = _weaponQueue[ 0 ];
				_weaponQueue.RemoveAt( 0 );

				WEAPON  aW = Database.instance.getWeaponNameEnum( aWeapon );
				SaveData.savedGame.unlockWeapon( aW );
				
				// The weapon starts at x STAGE_WIDTH and slides to (0, 0) over 0.35 s.
				_weapon = _weaponUnlock.addElement<BobbingWeapon>( new BobbingWeapon( Database.instance.getWeaponAsset( aW, true ), SPRITE.NONE, string.Empty, ConstantsApp.STAGE_WIDTH, 0, -50, 310, 84, 0, 1, 0, 0, 0, "Default", 0 ) );
				_tweenWeaponElement( _weapon, 0, 0 );
				Database.instance.setWeaponTextureByTier( _weapon, aWeapon, 0 );
				
				_weaponUnlock.addElement<Element>( new Element( ASSET.Armory_weapon_shine_high, SPRITE.NONE, "Element", 0, -140, -5, 0, 0, 0, 1, 1, 1, 0, "Default", 1 ) );

				// Text keys are built as name_<weapon> and special_<weapon>, replacing the keys
				// used at construction.
				_weaponUnlockText.setText( "name_" + aWeapon );
				_weaponSpecialText.setText( "special_" + aWeapon );

				_tween.tween( _weaponUnlock, 0.5f, new Dictionary<string, float>(){ { "alpha", 1 } }, true, EASE.EASE_LINEAR, 0.5f );
				_tween.tween( _weapon, 0.5f, new Dictionary<string, float>(){ { "alpha", 1 } }, true, EASE.EASE_LINEAR, 0.5f );
				
				WMCloud.instance.sound.playClip( SOUND.SwordShing52, 0.25f, false, false, false, 1 );

				break;
			}

		case _RESULTS_STATE.DISMISS_WEAPON:
			{
				// Fade completion calls _finishUnlock; the weapon slides to x -STAGE_WIDTH and is
				// destroyed when its slide ends.
				_tween.tween( _weaponUnlock, 0.35f, new Dictionary<string, float>(){ { "alpha", 0 } }, true, EASE.LINEAR ).onComplete( _finishUnlock );
				_tweenWeaponElement( _weapon, -ConstantsApp.STAGE_WIDTH, -50, true );

				break;
			}

		case _RESULTS_STATE.BATTLEFIELD_UNLOCK:
			{
				// Built once, with the label key taken from the world number at that moment.
				if( _battlefield == null )
				{
					_battlefield = _elementManager.addElement<Element>( new Element( ASSET.NONE, SPRITE.NONE, "Element", 0, 50, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 0 ) );
					_battlefield.addElement<TextLocalized>( new TextLocalized( "fighting_end_unlocked", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, -230f, -3, 0, 0, 0, 1, 0, 0, 0, "Particles" ) );
					_battlefield.addElement<TextLocalized>( new TextLocalized( Database.instance.getWorldString( _battlefieldUnlocked ) + "_unlock", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, 230, -3, 0, 0, 0, 1, 0, 0, 0, "Particles" ) );
				}
				
				Debug.Log( _battlefieldUnlocked );
				Element aElement = _battlefield.addElement<Element>( new Element( ASSET.NONE, Database.instance.getWorldSelectAsset( _battlefieldUnlocked ), "Element", 0, 0, -3, 0, 0, 0, 1, 0, 0, 0, "Particles", 1 ) );
				Debug.Log( _battlefieldUnlocked );

				// Every use of _battlefieldUnlocked comes before it is reset to 0, which stops
				// _finishUnlock from choosing this card again.
				WMCloud.instance.sound.playClip( Database.instance.getWorldStingWin( _battlefieldUnlocked ), 0.35f, true, false, false, 1 );
				
				_battlefieldUnlocked = 0;
				
				_tween.tween( _battlefield, 0.5f, new Dictionary<string, float>(){ { "alpha", 1 } }, true, EASE.EASE_LINEAR, 0.5f );
				_tween.tween( aElement, 0.5f, new Dictionary<string, float>(){ { "alpha", 1 } }, true, EASE.EASE_LINEAR, 0.5f );

				break;
			}

		case _RESULTS_STATE.DISMISS_BATTLEFIELD:
			{
				_tween.tween( _battlefield, 0.35f, new Dictionary<string, float>(){ { "alpha", 0 } }, true, EASE.LINEAR ).onComplete( _finishUnlock );

				break;
			}

		case _RESULTS_STATE.BATTALION_ADD:
			{
				if( _battalion == null )
				{
					_battalion = _elementManager.addElement<Element>( new Element( ASSET.NONE, SPRITE.NONE, "Element", 0, 50, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 0 ) );
					_battalion.addElement<TextLocalized>( new TextLocalized( "fighting_end_unlocked", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, -230f, -3, 0, 0, 0, 1, 0, 0, 0, "Particles" ) );
					_battalion.addElement<TextLocalized>( new TextLocalized( "battalion_unlock", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, 230, -3, 0, 0, 0, 1, 0, 0, 0, "Particles" ) );
				}
				
				Element aElement = _battalion.addElement<Element>( new Element( ASSET.NONE, SPRITE.button_special_battalion, "Element", 0, 0, -3, 0, 0, 0, 1, 0, 0, 0, "Particles", 1 ) );
				_battalionUnlocked = false;

				// Grants one nuke and saves right away, before the card is dismissed.
				SaveData.savedGame.numNukes++;
				SaveData.Save();

				_tween.tween( _battalion, 0.5f, new Dictionary<string, float>(){ { "alpha", 1 } }, true, EASE.EASE_LINEAR, 0.5f );
				_tween.tween( aElement, 0.5f, new Dictionary<string, float>(){ { "alpha", 1 } }, true, EASE.EASE_LINEAR, 0.5f );

				break;
			}

		case _RESULTS_STATE.DISMISS_BATTALION:
			{
				_tween.tween( _battalion, 0.35f, new Dictionary<string, float>(){ { "alpha", 0 } }, true, EASE.LINEAR ).onComplete( _finishUnlock );

				break;
			}

		case _RESULTS_STATE.FINISHED:
			{
				// Saves again after all crediting and unlocking in the sequence are done.
				SaveData.Save();
				
				// The panel starts at y STAGE_HEIGHT and slides to STAGE_CENTER_Y - 20.
				_resultsText = _tray.addElement<Element>( new Element( ASSET.NONE, SPRITE.ui_frame_bottom_1, "Element", 0, ConstantsApp.STAGE_HEIGHT, -60, 0, 0, 0, 1, 0, 0, 0, "Default", 1 ) );

				if( ConstantsApp.isCramped() )
				{
					// Scale is reduced twice, to 0.81 of its original, and the panel is moved 30
					// in y.
					_resultsText.scale *= 0.90f;
					_resultsText.pos.y += 30;
					_resultsText.scale *= 0.90f;
				}

				_displayLevelStars = _resultsText.addElement<DisplayLevelStars>( new DisplayLevelStars( _tween, 0, -385, -5 ) );

				_resultsText.addElement<TextLocalized>( new TextLocalized( "top_score", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, LEFT_X, -185, -4, 0, 0, 0, 1, 0, 0, 0, string.Empty ) );
				_resultsText.addElement<Element>( new Element( ASSET.NONE, SPRITE.level_select_info_number_box, "Element", LEFT_X, -145, -3, 0, 0, 0, 1, 0, 0, 0, "Default", 1 ) );
				_resultsText.addElement<TextElement>( new TextElement( _completedLevel.bestScore.ToString(), TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, LEFT_X, -140, -5, 0, 0, 0, 1, 0, 0, 0, string.Empty ) );
				// The top-score star shows only for a perfect level; the perfect-score star below
				// is always shown.
				Element aIconPerfect1 = _resultsText.addElement<Element>( new Element( ASSET.NONE, SPRITE.level_select_gold_star, "Element", LEFT_X - 130, -142, -6, 0, 0, 0, 0.7f, 0, 0, 0, "Default", 1 ) );

				if( _completedLevel.perfect == true )
				{
					aIconPerfect1.alpha = 1;
				}
				else
				{
					aIconPerfect1.alpha = 0;
				}

				_resultsText.addElement<TextLocalized>( new TextLocalized( "perfect_score", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, LEFT_X, -85, -4, 0, 0, 0, 1, 0, 0, 0, string.Empty ) );
				_resultsText.addElement<Element>( new Element( ASSET.NONE, SPRITE.level_select_info_number_box, "Element", LEFT_X, -45, -3, 0, 0, 0, 1, 0, 0, 0, "Default", 1 ) );
				_resultsText.addElement<TextElement>( new TextElement( _completedLevel.perfectScore.ToString(), TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, LEFT_X, -40, -5, 0, 0, 0, 1, 0, 0, 0, string.Empty ) );
				_resultsText.addElement<Element>( new Element( ASSET.NONE, SPRITE.level_select_gold_star, "Element", LEFT_X - 130, -42, -6, 0, 0, 0, 0.7f, 0, 0, 0, "Default", 1 ) );

				_resultsText.addElement<TextLocalized>( new TextLocalized( "level_drops", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, RIGHT_X, -185, -4, 0, 0, 0, 1, 0, 0, 0, string.Empty ) );
				
				_resultsText.addElement<Element>( new Element( ASSET.NONE, SPRITE.ui_frame_scrolling_bar, "Element", 0, -100, -3, 0, 0, 0, 1, 0, 0.75f, 0, "Default", 1 ) );
				_iconCompleteUnlocked = _resultsText.addElement<Element>( new Element( ASSET.NONE, SPRITE.level_select_drop_weapon_1, "Element", RIGHT_X - 60, -100, -5, 0, 0, 0, 1, 0, 0, 0, "Default", 1 ) );
				_iconPerfectUnlocked = _resultsText.addElement<Element>( new Element( ASSET.NONE, SPRITE.level_select_drop_weapon_2, "Element", RIGHT_X + 60, -100, -5, 0, 0, 0, 1, 0, 0, 0, "Default", 1 ) );

				_iconComplete = _resultsText.addElement<Element>( new Element( ASSET.NONE, SPRITE.level_select_drop_locked, "Element", RIGHT_X - 60, -100, -6, 0, 0, 0, 1, 0, 0, 0, "Default", 1 ) );
				_iconPerfect = _resultsText.addElement<Element>( new Element( ASSET.NONE, SPRITE.level_select_drop_locked, "Element", RIGHT_X + 60, -100, -6, 0, 0, 0, 1, 0, 0, 0, "Default", 1 ) );

				// Counts the drop weapons the level defines (non-zero ids) to lay out the drop
				// icons: 0 hides both, 1 centres the one present at RIGHT_X with its lock, 2 puts
				// them at 130 and 250.
				int     aUnlockCount = 0;

				if( _completedLevel.weaponUnlock != 0 )
				{
					aUnlockCount++;
				}

				if( _completedLevel.weaponPerfect != 0 )
				{
					aUnlockCount++;
				}

				switch( aUnlockCount )
				{
				case 0:
					{
						_iconCompleteUnlocked.alpha = 0;
						_iconPerfectUnlocked.alpha = 0;
						
						break;
					}

				case 1:
					{
						if( _completedLevel.weaponUnlock != 0 )
						{
							_iconCompleteUnlocked.alpha = 1;
							_iconCompleteUnlocked.pos.x = RIGHT_X;
							_iconComplete.pos.x = RIGHT_X;

							_iconPerfectUnlocked.alpha = 0;
						}
						else
						{
							_iconCompleteUnlocked.alpha = 0;

							_iconPerfectUnlocked.alpha = 1;
							_iconPerfectUnlocked.pos.x = RIGHT_X;
							_iconPerfect.pos.x = RIGHT_X;
						}

						break;
					}

				case 2:
					{
						_iconCompleteUnlocked.alpha = 1;
						_iconCompleteUnlocked.pos.x = RIGHT_X - 60;
						_iconComplete.pos.x = RIGHT_X - 60;

						_iconPerfectUnlocked.alpha = 1;
						_iconPerfectUnlocked.pos.x = RIGHT_X + 60;
						_iconPerfect.pos.x = RIGHT_X + 60;

						break;
					}
				}

				// Locks are shown only for drops still locked; this check runs after WEAPON_UNLOCK
				// has called unlockWeapon for this fight's earnings.
				_iconComplete.alpha = 0;
				_iconPerfect.alpha = 0;

				if( _completedLevel.weaponUnlock != 0 && !SaveData.savedGame.weapons[ _completedLevel.weaponUnlock ].unlocked )
				{
					_iconComplete.alpha = 1;
				}

				if( _completedLevel.weaponPerfect != 0 && !SaveData.savedGame.weapons[ _completedLevel.weaponPerfect ].unlocked )
				{
					_iconPerfect.alpha = 1;
				}

				// The banner shrinks to 0.7 and moves to y -140 beside the panel; first-time play
				// keeps it full size at y 0 and hides the panel.
				float   aY = -140;
				_victory.scale = 0.7f;
				
				if( WMCloud.instance.getInt( CLOUD.INT_WORLD ) == 0 )
				{
					aY = 0;
					_victory.scale = 1;
					_resultsText.visible = false;
				}

				_tween.tween( _victory, 0.5f, new Dictionary<string, float>(){ { "alpha", 1 }, { "y", aY } }, false, EASE.EASE );

				// When the panel lands, the glow restarts, the stars animate and the buttons
				// appear, so the home button exists only from here on.
				_tween.tween( _resultsText, 0.5f, new Dictionary<string, float>(){ { "y", ConstantsApp.STAGE_CENTER_Y - 20 } }, false, EASE.EASE ).onComplete(
					delegate()
					{
						foreach( ParticleSystem aParticleSystem in _victoryParticles )
						{
							aParticleSystem.enableEmission = true;
							aParticleSystem.Play();
						}
						
						_displayLevelStars.displayStars( _completedLevel.stars, _completedLevel.perfect, true );
						_tweenButtonsIn();
					}
				);

				break;
			}
		}
	}

	//
	//  Input Methods
	//

	protected override void _addEventListeners()
	{
		base._addEventListeners();

		// Paired with the removal below so the chest handler is not left on the shared dispatcher
		// after this screen closes.
		WMCloud.instance.dispatcher.addEventListener( EVENT.TWEEN_WIN_CHEST, _eventWinChest );
	}

	protected override void _removeEventListeners()
	{
		base._removeEventListeners();

		WMCloud.instance.dispatcher.removeEventListener( EVENT.TWEEN_WIN_CHEST, _eventWinChest );
	}

	protected void _eventWinChest( WMEvent pEvent )
	{
		// Ignored while the chest is already tweening, so rapid events don't stack pulses.
		if( _tween.hasTween( _chest ) )
		{
			return;
		}

		// Requests a pulse up to scale 1.1 and back to 1.0 with a bounce.
		_tween.tween( _chest, 0.35f, new Dictionary<string, float>(){ { "scale", 1.1f } }, true, EASE.LINEAR );
		_tween.tween( _chest, 0.35f, new Dictionary<string, float>(){ { "scale", 1.0f } }, false, EASE.EASE_BOUNCE );
	}
	
	protected override void _onEventInput( INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer )
	{
		// While a video or code screen is open, input reaches neither the base screen nor the
		// states below.
		if( WMCloud.instance.getBool( CLOUD.BOOL_VIDEO_OPEN ) || WMCloud.instance.getBool( CLOUD.BOOL_CODE_SCREEN_OPEN ) )
		{
			return;
		}

		base._onEventInput( pInput, pPhase, pPointer );

		switch( pInput )
		{
		case INPUT_TYPE.MOUSE:
			{
				switch( pPhase )
				{
				case INPUT_PHASE.DOWN:
					{
						switch( _resultState )
						{
						case _RESULTS_STATE.INIT:
							{
								// Cuts the intro short; update sees the negative timer on its next
								// call.
								_stateTimer = -1;
								break;
							}

						case _RESULTS_STATE.BEGIN_TALLY:
						case _RESULTS_STATE.COIN_TALLY:
						case _RESULTS_STATE.BRONZE_TALLY:
						case _RESULTS_STATE.IRON_TALLY:
						case _RESULTS_STATE.STEEL_TALLY:
							{
								//this is updated in update to skip to next step
								break;
							}

						case _RESULTS_STATE.WEAPON_UNLOCK:
							{
								// Each card is dismissed on a press; the DISMISS states ignore
								// further presses, so _finishUnlock is called once per card.
								_setResultState( _RESULTS_STATE.DISMISS_WEAPON );
								break;
							}

						case _RESULTS_STATE.BATTLEFIELD_UNLOCK:
							{
								_setResultState( _RESULTS_STATE.DISMISS_BATTLEFIELD );
								break;
							}

						case _RESULTS_STATE.BATTALION_ADD:
							{
								_setResultState( _RESULTS_STATE.DISMISS_BATTALION );
								break;
							}
						}

						break;
					}
				}

				break;
			}
		}
	}

	private void _tweenWeaponElement( Element pWeapon, float pDestX, float pDestY, bool pDelete = false )
	{
		// Slides the weapon over 0.35 s; with pDelete set, it is flagged and its root GameObject
		// destroyed when the slide ends.
		_tween.tween( pWeapon.pos, 0.35f, new Dictionary<string, float>(){ { "x", pDestX }, { "y", pDestY } }, true, EASE.EASE_QUAD_OUT ).onComplete(
			delegate()
			{
				if( pDelete )
				{
					pWeapon.doDelete = true;
					MonoBehaviour.Destroy( pWeapon.root );
					pWeapon = null;
				}
			}
		);
	}

	//
	//  Update/Render Methods
	//

	public override void update( float dt )
	{
		base.update( dt );

		// The timer runs down in every state; only INIT and the tally states read it.
		_stateTimer -= dt;

		switch( _resultState )
		{
		case _RESULTS_STATE.INIT:
			{
				if( _stateTimer < 0 )
				{
					_setResultState( _RESULTS_STATE.BEGIN_TALLY );
				}

				break;
			}

		case _RESULTS_STATE.BEGIN_TALLY:
			{
				break;
			}

		case _RESULTS_STATE.COIN_TALLY:
		case _RESULTS_STATE.BRONZE_TALLY:
		case _RESULTS_STATE.IRON_TALLY:
		case _RESULTS_STATE.STEEL_TALLY:
			{
				// Once the 1.5 s for this material expires, moves to the next positive material or
				// FINISH_TALLY.
				if( _stateTimer < 0 )
				{
					_findNextTallyMaterial();
				}

				break;
			}
		}
	}

	/// <summary>
	/// Declaration order is not run order: _finishUnlock shows the battlefield card before the
	/// battalion card.
	/// </summary>
	private enum _RESULTS_STATE
	{
		INIT,
		BEGIN_TALLY,
		COIN_TALLY,
		BRONZE_TALLY,
		IRON_TALLY,
		STEEL_TALLY,
		FINISH_TALLY,

		WEAPON_UNLOCK,
		DISMISS_WEAPON,
		
		BATTALION_ADD,
		DISMISS_BATTALION,

		BATTLEFIELD_UNLOCK,
		DISMISS_BATTLEFIELD,

		FINISHED,
	}
}
