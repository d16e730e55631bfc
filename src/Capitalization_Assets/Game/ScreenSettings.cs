/*
 * Builds the settings screen: a scaled background, swipe and direction control buttons, music and
 * sound-effect mute toggles, and a back button that dispatches SETTINGS_CLOSE. Only in scenes
 * named "init" or "load" does it add buttons for reset tutorial, restoring purchases, credits,
 * story, EULA and privacy, each dispatching its own flow event; in other scenes those fields stay
 * null. With ConstantsApp.OPTION_DEBUG set, it also adds invincibility and unlock-everything
 * buttons. The mute toggles read and write the sound manager and copy the result into SaveData
 * before saving. Every click handler returns early unless the screen is on top and open.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenSettings : ScreenBase
{
	private Element _tray;
	private Element _controlMessage;

	
	private ButtonBase _btnMusic;
	private ButtonBase _btnSFX;
	private Element _muteMusic;
	private Element _muteSFX;
	private ButtonBase _btnInvincible;
	private Element _invincibleAsset;
	private ButtonBase _btnDebug;
	private ButtonBase _btnQuit;
	private ButtonBase _btnEULA;
	private ButtonBase _btnPrivacy;
	private ButtonBase _btnCredits;
	private ButtonBase _btnStory;
	private ButtonBase _btnResetData;
	private ButtonBase _btnResetInAppPurchases;
	
	private static float _LEFT_SIDE_BUTTONS_X = -290;
	private static float _RIGHT_SIDE_BUTTONS_X = 290;
	
	private bool _closing;
	private bool _musicPaused;
	
	public ScreenSettings(SCREEN pId, Transform pParent) : base(pId, pParent)
	{
	}
	
	public override void dispose()
	{
		_tray = null;
		_controlMessage = null;
		_btnMusic = null;
		_btnSFX = null;
		_muteMusic = null;
		_muteSFX = null;
		_btnInvincible = null;
		_invincibleAsset = null;
		_btnDebug = null;
		_btnQuit = null;
		_btnEULA = null;
		_btnPrivacy = null;
		_btnCredits = null;
		_btnStory = null;
		
		_btnResetData = null;
		_btnResetInAppPurchases = null;

		base.dispose();
	}
	
	protected override void _buildScreen ()
	{
		_tray = _elementManager.addElement<Element>(new Element());
		// The background scale grows with stage width: a width of 1024 gives 1.2, and 2048 gives
		// 2.4.
		_tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.armory_bg, "Element", 0, 0, 0, 0, 0, 0, ConstantsApp.STAGE_WIDTH / 1024f * 1.2f));
		_tray.addElement<TextLocalized>(new TextLocalized("settings", FONT.NONE,TextAnchor.MiddleCenter, 0, 0, 0, 0, -275));
		
		// The swipe and direction controls sit at x = -290 and x = 290, the same columns the
		// scene-only buttons use.
		_tray.addElement<ButtonSwipeControls>(new ButtonSwipeControls(_tween, _LEFT_SIDE_BUTTONS_X, -90, -1));
		_tray.addElement<ButtonDirectionControls>(new ButtonDirectionControls(_tween, _RIGHT_SIDE_BUTTONS_X, -90, - 1));
		
		// The music toggle sits 70 units in from (STAGE_CENTER_X, -STAGE_CENTER_Y). The SFX toggle
		// sits 130 units further in x on the same row.
		_btnMusic = _addCursorButton(_tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, "", ConstantsApp.STAGE_CENTER_X - 70, -ConstantsApp.STAGE_CENTER_Y + 70, -1, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3)), false, -130, 0);
		_muteMusic = _btnMusic.addElement<Element>(new Element(ASSET.NONE, SPRITE.pause_music_on));
		_btnMusic.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnMusicClicked);
		
		_btnSFX = _addCursorButton(_tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, "", ConstantsApp.STAGE_CENTER_X - 200, -ConstantsApp.STAGE_CENTER_Y + 70, -1, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3)), false, -130, 0);
		_muteSFX = _btnSFX.addElement<Element>(new Element(ASSET.NONE, SPRITE.pause_sound_on));
		_btnSFX.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnSoundClicked);
		
		// Icons start from the sound manager's current mute state, so they match whatever state
		// was applied before this screen was built.
		if(WMCloud.instance.sound.mutedMusic)
			_muteMusic.setSprite(SPRITE.pause_music_off);
		
		else
			_muteMusic.setSprite(SPRITE.pause_music_on);
		
		if(WMCloud.instance.sound.mutedSfx)
			_muteSFX.setSprite(SPRITE.pause_sound_off);
		
		else
			_muteSFX.setSprite(SPRITE.pause_sound_on);

		// The debug buttons take the exact positions of the SFX and music toggles (invincible over
		// SFX, debug over music). The two toggles are then shifted 125 in y to stay clear of them.
		if(ConstantsApp.OPTION_DEBUG)
		{
			_btnInvincible = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, "", ConstantsApp.STAGE_CENTER_X - 200, -ConstantsApp.STAGE_CENTER_Y + 70, -1, 0, 0, 0, 1, 0, 0, 0, false, SOUND.NONE));
			_btnInvincible.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onInvincibleClicked);
			_invincibleAsset = _btnInvincible.addElement<Element>(new Element(ASSET.NONE, SPRITE.button_icon_x, "Element", 0, 0, -2));
			if(WMCloud.instance.getBool(CLOUD.BOOL_IS_INVINCIBLE))
				_invincibleAsset.setSprite(SPRITE.button_icon_check);
			
			else
				_invincibleAsset.setSprite(SPRITE.button_icon_x);
			
			_btnInvincible.addElement<TextLocalized>(new TextLocalized("invincible", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, 40, -3));
			
			_btnDebug = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, "", ConstantsApp.STAGE_CENTER_X - 70, -ConstantsApp.STAGE_CENTER_Y + 70, -1, 0, 0, 0, 1, 0, 0, 0, false, SOUND.NONE));
			_btnDebug.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onDebugClicked);
			_btnDebug.addElement<TextLocalized>(new TextLocalized("debug", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, 40));
			
			_btnMusic.pos.y += 125;
			_btnSFX.pos.y += 125;
		}
		
		// The back button mirrors the music toggle's position in x.
		_btnQuit = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, "", - ConstantsApp.STAGE_CENTER_X + 70, - ConstantsApp.STAGE_CENTER_Y + 70, -1, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
		_btnQuit.addElement<Element>(new Element(ASSET.NONE, SPRITE.button_icon_back));
		_btnQuit.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnQuitClicked);
		
		// The scene name decides whether these six buttons exist, and their handlers can only fire
		// when the buttons were built.
		if(Application.loadedLevelName == "init" || Application.loadedLevelName == "load")
		{
			// Layout: reset tutorial and restore purchases at x = -290 (y 180, 300), credits and
			// story at x = 0 (y 120, 240), EULA and privacy at x = 290 (y 180, 300).
			_btnResetData = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.settings_button_frame, "", _LEFT_SIDE_BUTTONS_X, 180, -1, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
			_btnResetData.addElement<TextLocalized>(new TextLocalized("reset_tutorial", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0));
			_btnResetData.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnResetTutorialClicked);
			
			_btnResetInAppPurchases = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.settings_button_frame, "", _LEFT_SIDE_BUTTONS_X, 300, -1, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
			_btnResetInAppPurchases.addElement<TextLocalized>(new TextLocalized("reset_iap", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0));
			_btnResetInAppPurchases.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnResetIAPClicked);
			
			_btnCredits = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.settings_button_frame, "", 0, 120, -1, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
			_btnCredits.addElement<TextLocalized>(new TextLocalized("credits", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0));
			_btnCredits.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnCreditsClicked);
			
			_btnStory = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.settings_button_frame, "", 0, 240, -1, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
			_btnStory.addElement<TextLocalized>(new TextLocalized("story", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0));
			_btnStory.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnStoryClicked);
			
			_btnEULA = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.settings_button_frame, "", _RIGHT_SIDE_BUTTONS_X, 180, -1, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
			_btnEULA.addElement<TextLocalized>(new TextLocalized("eula", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0));
			_btnEULA.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnEULAClicked);
			
			_btnPrivacy = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.settings_button_frame, "", _RIGHT_SIDE_BUTTONS_X, 300, -1, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
			_btnPrivacy.addElement<TextLocalized>(new TextLocalized("privacy_policy", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0));
			_btnPrivacy.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnPrivacyClicked);
		}

		// The tray is built hidden. _openScreen shows it at once by setting alpha to 1, with no
		// fade in or out.
		_tray.setSortingLayer("UITop", true);
		_tray.alpha = 0;
		
		_initializeCursorIndex();
	}
	
	protected override void _openScreen()
	{
		_tray.alpha = 1;
		_onOpenComplete();
	}
	
	protected override void _closeScreen()
	{
		_onCloseComplete();
	}
	
	protected virtual void _onBtnCloseClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;

		_tween.tween(_controlMessage.pos, 0.5f, new Dictionary<string, float> {{"y", -ConstantsApp.STAGE_CENTER_Y - 150}}, true, EASE.LINEAR);
	}
	
	protected virtual void _onBtnQuitClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		// Closes at once through SETTINGS_CLOSE; no fade runs first.
		_onQuitFadeComplete();
	}

	private void _onQuitFadeComplete()
	{
		ConstantsApp.dispatchFlowEvent(FLOW.SETTINGS_CLOSE);
	}

	protected virtual void _onBtnMusicClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;

		// Toggles the mute, then reads the new state back from the sound manager for both the icon
		// and the saved value, so all three agree.
		WMCloud.instance.sound.setMuteMusic(!WMCloud.instance.sound.mutedMusic);
		
		if(WMCloud.instance.sound.mutedMusic)
			_muteMusic.setSprite(SPRITE.pause_music_off);
		
		else
			_muteMusic.setSprite(SPRITE.pause_music_on);
		
		SaveData.savedGame.isMusicMuted = WMCloud.instance.sound.mutedMusic;
		// Persisted on every click, not when the screen closes.
		SaveData.Save();
	}
	
	protected virtual void _onBtnSoundClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;

		// Follows the same toggle, read-back and save order as the music button.
		WMCloud.instance.sound.setMuteSfx(!WMCloud.instance.sound.mutedSfx);
		
		if(WMCloud.instance.sound.mutedSfx)
			_muteSFX.setSprite(SPRITE.pause_sound_off);
		
		else
			_muteSFX.setSprite(SPRITE.pause_sound_on);
			
		SaveData.savedGame.isSfxMuted = WMCloud.instance.sound.mutedSfx;
		SaveData.Save();
	}
	
	protected virtual void _onBtnEULAClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		ConstantsApp.dispatchFlowEvent(FLOW.EULA_OPEN);
	}
	
	protected virtual void _onBtnCreditsClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		ConstantsApp.dispatchFlowEvent(FLOW.CREDITS_OPEN);
	}
	
	protected virtual void _onBtnStoryClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		ConstantsApp.dispatchFlowEvent(FLOW.STORY_INTRO_OPEN);
	}
	
	protected virtual void _onBtnPrivacyClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		ConstantsApp.dispatchFlowEvent(FLOW.PRIVACY_OPEN);
	}
	
	protected virtual void _onBtnResetIAPClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		
		// Restores the store's transactions, applies restoreIAP to the saved game and saves it,
		// then dispatches IAP_RESTORE_OPEN.
		Soomla.Store.SoomlaStore.RestoreTransactions();
		SaveData.savedGame.restoreIAP();
		SaveData.Save();
		ConstantsApp.dispatchFlowEvent(FLOW.IAP_RESTORE_OPEN);
	}
	
	protected virtual void _onBtnResetTutorialClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		// Only dispatches RESET_DATA_OPEN; nothing is cleared here.
		ConstantsApp.dispatchFlowEvent(FLOW.RESET_DATA_OPEN);
	}

	private void _onDebugClicked(WMEvent inEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		// Unlocks through the saved game and saves at once, so the unlock persists.
		SaveData.savedGame.unlockEverything();
		SaveData.Save();
	}

	private void _onInvincibleClicked(WMEvent inEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		// Flips the cloud bool and updates the icon. Unlike the mute toggles, this state is not
		// written to SaveData here.
		WMCloud.instance.setBool(CLOUD.BOOL_IS_INVINCIBLE, !WMCloud.instance.getBool(CLOUD.BOOL_IS_INVINCIBLE));
		
		if(WMCloud.instance.getBool(CLOUD.BOOL_IS_INVINCIBLE))
			_invincibleAsset.setSprite(SPRITE.button_icon_check);
		
		else
			_invincibleAsset.setSprite(SPRITE.button_icon_x);
	}
}
