/*
 * Builds and runs the in-game pause menu: a tray holding six hexagon buttons that drops onto the
 * stage with a tilt-and-bounce animation over a half-dimmed backdrop, hanging from two chains.
 * Each button click is dropped unless this screen is on top and OPEN. Otherwise it either sends a
 * flow event (resume, settings, help, quit confirm) or toggles music or sound mute and saves the
 * new setting. Each frame, update counter-rotates the chains against the tray's tilt. Closing
 * tweens targetRot, the backdrop and the tray together and finishes the close when the tray tween
 * completes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenGameplayMenu : ScreenBase
{
	/// <summary>
	/// Parent of the chains, title and all buttons, so moving or rotating it carries them along.
	/// </summary>
	protected Element _tray			= null;

	private Element _muteMusic		= null;
	/// <summary>
	/// Icon elements inside the music and sound buttons, kept so their sprites can be swapped when
	/// mute state changes.
	/// </summary>
	private Element _muteSFX		= null;
	private Element _trans			= null;

	private Element _chainL			= null;
	private Element _chainR			= null;


	public ScreenGameplayMenu(SCREEN pId, Transform pParent) : base(pId, pParent) {}


	public override void dispose()
	{
		_tray		= null;
		_muteMusic	= null;
		_muteSFX	= null;
		_trans		= null;
		_chainL		= null;
		_chainR		= null;
		// References are cleared before the base disposal runs.
		base.dispose();
	}


	/// <summary>
	/// Resting y of the tray after its entry animation; subclasses can override it to park the tray
	/// elsewhere.
	/// </summary>
	protected virtual float _trayEnterY
	{
		get { return 0f; }
	}


	//
	// Private vars
	//

	private bool _closing		= false;
	protected bool _gotInput	= false;
	private bool _musicPaused	= false;
	/// <summary>
	/// Angle each chain holds, set to 80 on build and tweened to 90 on close.
	/// </summary>
	private float _targetRot;
	
	/// <summary>
	/// Public so the tween system can animate it by the name "targetRot" in _closeScreen.
	/// </summary>
	public float targetRot
	{
		get { return _targetRot; }
		set { _targetRot = value;}
	}


	protected override void _buildScreen()
	{
		_targetRot = 80;

		// Backdrop starts fully transparent and fades to half opacity over 0.15s.
		_trans = _elementManager.addElement(
			new TransitionBase(0, 0, 10, false));
		_trans.alpha = 0;
		_trans.render();
		_tween.tween(_trans, 0.15f, new Dictionary<string, float>()
		{
			{ "alpha", 0.5f },
		});

		// Tray starts at y = -STAGE_CENTER_Y and is then tweened to _trayEnterY.
		_tray = _elementManager.addElement(new Element(
			ASSET.NONE,
			SPRITE.ui_level_start_frame,
			"Element",
			0, -ConstantsApp.STAGE_CENTER_Y, -50,
			0, 0, 0,
			1, 0, 0, 0));


		// Chains sit 35 units in from the left and right edges of the tray sprite, with opposite
		// angles and mirrored x scale (-1.35 vs 1.35).
		_chainL = _tray.addElement(new Element(
			ASSET.NONE,
			SPRITE.ui_level_start_chain,
			"Element",
			-_tray.sprite.bounds.size.x * 0.5f + 35, 0, 0,
			0, 0, _targetRot,
			-1.35f, 0, 0, 0));

		_chainR = _tray.addElement(new Element(
			ASSET.NONE,
			SPRITE.ui_level_start_chain,
			"Element",
			_tray.sprite.bounds.size.x * 0.5f - 35, 0, 0,
			0, 0, -_targetRot,
			1.35f, 0, 0, 0));

		// Random start tilt of 5 to 15 degrees with a random sign, e.g. 12 or -12.
		float tRot = WMCloud.instance.random.getRandomFloat(5, 15);
		if (WMCloud.instance.random.getRandomInt(0, 1) == 0)
		{
			tRot *= -1;
		}

		_tray.rotation = tRot;
		
		// Entry tweens: drop to _trayEnterY, move 100 lower while tilting the other way at half
		// strength, then return to _trayEnterY with rotation 0. With tRot 12 the tilt goes 12,
		// then -6, then 0.
		_tween.tween(_tray, 0.2f, new Dictionary<string,float>()
		{
			{"y", _trayEnterY},
		}, true, EASE.EASE_IN);

		_tween.tween(_tray, 0.2f, new Dictionary<string, float>()
		{
			{"y", _trayEnterY - 100},
			{"rotation", -tRot * 0.5f},
		}, false, EASE.EASE_OUT);

		_tween.tween(_tray, 0.2f, new Dictionary<string, float>()
		{
			{"y", _trayEnterY},
			{"rotation", 0},
		}, false, EASE.EASE_IN);



		// Title
		TextLocalized txtPause = _tray.addElement(new TextLocalized(
			"menu",
			FONT.NONE,
			TextAnchor.MiddleCenter,
			0, 0, 0,
			-10, -100, -1,
			0, 0, 0, 1));

		// Buttons
		// - back
		ButtonBase btn = _tray.addElement(new ButtonBase(
			_tween,
			SPRITE.button_hexagon_small_blank,
			"",
			-135, -64, -1,
			0, 0, -30,
			1, 0, 0, 0,
			false,
			SOUND.metal_sword_hone3));
		// Button backgrounds are rotated -30 and their icons +30, so each icon ends up upright.
		// The six buttons form a 3x2 grid at x -135/0/135 and y -64/64.
		_addCursorButton(btn, false, -130, 0);
		btn.addElement(new Element(
			ASSET.NONE,
			SPRITE.pause_back,
			"Element",
			5, 0, -1,
			0, 0, 30,
			1, 0, 0, 0));
		btn.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnPlayClicked);

		// - settings
		btn = _tray.addElement(new ButtonBase(
			_tween,
			SPRITE.button_hexagon_small_blank,
			"",
			  0, -64, -1,
			0, 0, -30,
			1, 0, 0, 0,
			false,
			SOUND.metal_sword_hone3));
		_addCursorButton(btn, false, -130, 0);
		btn.addElement(new Element(
			ASSET.NONE,
			SPRITE.pause_settings,
			"Element",
			0, 0, -1,
			0, 0, 30,
			1, 0, 0, 0));
		btn.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnSettingsClicked);

		// - help
		btn = _tray.addElement(new ButtonBase(
			_tween,
			SPRITE.button_hexagon_small_blank,
			"",
			 135, -64, -1,
			0, 0, -30,
			1, 0, 0, 0,
			false,
			SOUND.metal_sword_hone3));
		_addCursorButton(btn, false, -130, 0);
		btn.addElement(new Element(
			ASSET.NONE,
			SPRITE.pause_help,
			"Element",
			0, 0, -1,
			0, 0, 30,
			1, 0, 0, 0));
		btn.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnHelpClicked);

		// - quit
		btn = _tray.addElement(new ButtonBase(
			_tween,
			SPRITE.button_hexagon_small_blank,
			"",
			-135, 64, -1,
			0, 0, -30,
			1, 0, 0, 0,
			false,
			SOUND.metal_sword_hone3));
		_addCursorButton(btn, false, -130, 0);
		btn.addElement(new Element(
			ASSET.NONE,
			SPRITE.pause_exit,
			"Element",
			0, 0, -1,
			0, 0, 30,
			1, 0, 0, 0));
		btn.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnQuitClicked);
		// When the cloud world value is 0, quit is disabled and fully transparent.
		if (WMCloud.instance.getInt(CLOUD.INT_WORLD) == 0)
		{
			btn.disable();
			btn.alpha = 0;
		}


		// - music
		btn = _tray.addElement(new ButtonBase(
			_tween,
			SPRITE.button_hexagon_small_blank,
			"",
			  0, 64, -1,
			0, 0, -30,
			1, 0, 0, 0,
			false,
			SOUND.metal_sword_hone3));
		_addCursorButton(btn, false, -130, 0);
		_muteMusic = btn.addElement(new Element(
			ASSET.NONE,
			SPRITE.pause_music_on,
			"Element",
			0, 0, -1,
			0, 0, 30,
			1, 0, 0, 0));
		btn.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnMusicClicked);

		// - sound
		btn = _tray.addElement(new ButtonBase(
			_tween,
			SPRITE.button_hexagon_small_blank,
			"",
			 135, 64, -1,
			0, 0, -30,
			1, 0, 0, 0,
			false,
			SOUND.metal_sword_hone3));
		_addCursorButton(btn, false, -130, 0);
		_muteSFX = btn.addElement(new Element(
			ASSET.NONE,
			SPRITE.pause_sound_on,
			"Element",
			0, 0, -1,
			0, 0, 30,
			1, 0, 0, 0));
		btn.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnSoundClicked);

		// The icons match the current mute state when the screen opens.
		if (WMCloud.instance.sound.mutedMusic)
		{
			_muteMusic.setSprite(SPRITE.pause_music_off);
		}
		else
		{
			_muteMusic.setSprite(SPRITE.pause_music_on);
		}

		if (WMCloud.instance.sound.mutedSfx)
		{
			_muteSFX.setSprite(SPRITE.pause_sound_off);
		}
		else
		{
			_muteSFX.setSprite(SPRITE.pause_sound_on);
		}
	}


	protected override void _closeScreen()
	{
		// Raising targetRot to 90 swings the chains through update while the backdrop fades and
		// the tray falls off stage. The close completes only when the tray tween ends.
		_tween.tween(this, 0.2f, new Dictionary<string, float>()
		{
			{"targetRot", 90},
		}, true, EASE.LINEAR);

		_tween.tween(_trans, 0.15f, new Dictionary<string, float>()
		{
			{ "alpha", 0 },
		}, true, EASE.LINEAR);

		_tween.tween(_tray, 0.25f, new Dictionary<string, float>()
		{
			{"y", -ConstantsApp.STAGE_HEIGHT},
			{"rotation", -5},
		}, true, EASE.EASE_IN).onComplete(() => _onCloseComplete());
	}


	protected virtual void _onBtnMusicClicked(WMEvent pEvent)
	{
		// Clicks made while the screen animates or sits under another screen are ignored.
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;

		// Toggle sound!
		WMCloud.instance.sound.setMuteMusic(!WMCloud.instance.sound.mutedMusic);

		// Set graphics
		if (WMCloud.instance.sound.mutedMusic)
		{
			_muteMusic.setSprite(SPRITE.pause_music_off);
		}
		else
		{
			_muteMusic.setSprite(SPRITE.pause_music_on);
		}

		SaveData.savedGame.isMusicMuted = WMCloud.instance.sound.mutedMusic;
		SaveData.Save();
	}


	protected virtual void _onBtnSoundClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;

		// Toggle sound!
		WMCloud.instance.sound.setMuteSfx(!WMCloud.instance.sound.mutedSfx);

		// Set graphics
		if (WMCloud.instance.sound.mutedSfx)
		{
			_muteSFX.setSprite(SPRITE.pause_sound_off);
		}
		else
		{
			_muteSFX.setSprite(SPRITE.pause_sound_on);
		}

		SaveData.savedGame.isSfxMuted = WMCloud.instance.sound.mutedSfx;
		SaveData.Save();
	}


	protected virtual void _onBtnPlayClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		ConstantsApp.dispatchFlowEvent(FLOW.GAMEPLAY_MENU_CLOSE);
	}


	protected virtual void _onBtnSettingsClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		ConstantsApp.dispatchFlowEvent(FLOW.SETTINGS_OPEN);
	}


	protected virtual void _onBtnHelpClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		ConstantsApp.dispatchFlowEvent(FLOW.HELP_OPEN);
	}


	protected virtual void _onBtnQuitClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		ConstantsApp.dispatchFlowEvent(FLOW.QUIT_CONFIRM_OPEN);
	}


	/// <summary>
	/// Needs _buildScreen to have run first, since it reads _chainL, _chainR and _tray. _gotInput
	/// is cleared every frame.
	/// </summary>
	public override void update(float dt)
	{
		base.update(dt);
		_gotInput		= false;
		// The chains are children of the tray, so subtracting the tray's rotation keeps their
		// on-screen angle at targetRot. For example, targetRot 80 and tray 10 give a local 70.
		_chainL.rotation = targetRot - _tray.rotation;
		_chainR.rotation = -targetRot - _tray.rotation;
	}
}
