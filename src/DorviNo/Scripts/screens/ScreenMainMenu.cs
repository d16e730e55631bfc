/*
 * Builds the main menu: the splash background, the logo and its parts, a fire effect, five buttons
 * made by _addMenuButton, the rate-us prompt and the menu music. The four buttons that leave the
 * menu go through _canLeave, which lets only one departure through and clears the main-menu
 * tutorial flag. Settings opens over the menu without that check. Releasing ESC quits the
 * application.
 */
using UnityEngine;

public class ScreenMainMenu : ScreenBase
{
	private Element _logoBack;
	private ButtonBase _btnArmory;
	private ButtonBase _btnFight;
	private ButtonBase _btnSettings;
	private ButtonBase _btnAchievements;
	private ButtonBase _btnStore;
	/// <summary>
	/// Set by the first leaving click and reset only in _buildScreen, so a double click cannot
	/// start two flows.
	/// </summary>
	private bool _closing;

	public ScreenMainMenu(SCREEN pId, Transform pParent) : base(pId, pParent)
	{
	}

	public override void dispose()
	{
		base.dispose();
		_logoBack = null;
		_btnArmory = null;
		_btnFight = null;
		_btnSettings = null;
		_btnAchievements = null;
		_btnStore = null;
	}

	protected override void _buildScreen()
	{
		ConstantsEvent.fadeScreenIn();
		_closing = false;

		// backgrounds, as the splash
		_elementManager.addElement(new Element(ASSET.MAA_splash_2048, SPRITE.NONE, "Element", 0f, 0f, -1f, 0f, 0f, 0f, 1f, 0.6675f, 0.375f, 0f));

		_logoBack = _elementManager.addElement(new Element(ASSET.NONE, SPRITE.logo_maa_frame, "Element", 0f, 250f, -2f, 0f, 0f, 0f, .75f, 0f, 0f, 0f, "Foreground_0"));
		Element logoTitle = _logoBack.addElement(new Element(ASSET.NONE, SPRITE.logo_fib_text, "Element", 0f, -15f, -3f));
		// The title and property text go on the "Particles" sorting layer, while the frame is on
		// "Foreground_0".
		logoTitle.sprite.sortingLayerName = "Particles";
		Element logoProperty = _logoBack.addElement(new Element(ASSET.NONE, SPRITE.logo_maa_text, "Element", 0f, 105f, -3f));
		logoProperty.sprite.sortingLayerName = "Particles";
		_logoBack.addElement(new Element(ASSET.Main_menu_logo_glow, SPRITE.NONE, "Element", -42f, -63f, -3f));

		_elementManager.addElement(new Element(ASSET.Main_menu_fire, SPRITE.NONE, "Element", 0f, 500f, -550f, 0f, 90f, 0f, 1f, 0f, 0f, 1.2f));

		// buttons
		_btnArmory = _addMenuButton(SPRITE.button_round_large_anvil, SPRITE.NONE, "armory", -ConstantsApp.STAGE_CENTER_X + 130, ConstantsApp.STAGE_CENTER_Y - 130, _onArmoryClicked);
		_btnFight = _addMenuButton(SPRITE.button_round_large_sword, SPRITE.NONE, "battle", ConstantsApp.STAGE_CENTER_X - 130, ConstantsApp.STAGE_CENTER_Y - 130, _onFightClicked);
		_btnAchievements = _addMenuButton(SPRITE.button_achievements, SPRITE.NONE, "achievements", -ConstantsApp.STAGE_CENTER_X + 85, -ConstantsApp.STAGE_CENTER_Y + 85, _onAchievementsClicked);
		_btnStore = _addMenuButton(SPRITE.button_iap, SPRITE.NONE, "shop", -ConstantsApp.STAGE_CENTER_X + 235, -ConstantsApp.STAGE_CENTER_Y + 85, _onStoreClicked);
		_btnSettings = _addMenuButton(SPRITE.button_hexagon_small_blank, SPRITE.pause_settings, "settings", ConstantsApp.STAGE_CENTER_X - 70, -ConstantsApp.STAGE_CENTER_Y + 70, _onSettingsClicked);

		// first visit: point the player at the armory
		if (SaveData.savedGame.tutorialMainMenu)
		{
			// The armory button keeps bouncing until a leaving click clears tutorialMainMenu and
			// saves.
			_btnArmory.startBounce();
		}

		if (WMCloud.instance.getBool(CLOUD.BOOL_SHOW_RATE_US))
		{
			ConstantsApp.dispatchFlowEvent(FLOW.RATE_US_OPEN);
			SaveData.savedGame.seeDaily();
		}
		// The flag is cleared whether or not it was set, so the prompt opens only on the first
		// build after something sets it.
		WMCloud.instance.setBool(CLOUD.BOOL_SHOW_RATE_US, false);

		// Music is started only when it is not already playing, so coming back to the menu does
		// not restart the track.
		if (!WMCloud.instance.sound.isPlaying(SOUND.maa_music_menu))
		{
			WMCloud.instance.sound.playMusic(SOUND.maa_music_menu, 0.2f, true);
		}

		_initializeCursorIndex();
	}

	private ButtonBase _addMenuButton(SPRITE pSprite, SPRITE pIcon, string pText, float pX, float pY, WMEventDispatcher.EventDelegate pOnClick)
	{
		ButtonBase button = _elementManager.addElement(new ButtonBase(_tween, pSprite, string.Empty, pX, pY, -5f, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
		if (pIcon != SPRITE.NONE)
		{
			button.addElement(new Element(ASSET.NONE, pIcon, "Element", 0f, 0f, -1f));
		}
		// the label sits on the side of the button that faces the middle of the stage
		float textY = (pY > 0 ? -1 : 1) * (button.spriteHeight * 0.5f + 20f);
		button.addElement(new TextLocalized(pText, FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0f, textY, -2f));
		button.dispatcher.addEventListener(EVENT.BUTTON_CLICK, pOnClick);
		// True is passed only for the first button added, which is the armory.
		_addCursorButton(button, _cursorButtons.Count == 0, -130, 0);
		return button;
	}

	protected override void _openScreen()
	{
		_onOpenComplete();
	}

	protected override void _closeScreen()
	{
		_onCloseComplete();
	}

	// True once, for the first click that leaves the menu
	private bool _canLeave()
	{
		// Once _closing is set, every later leaving click returns false until the screen is built
		// again.
		if (_closing || !_isOnTop || _state != SCREEN_STATE.OPEN)
		{
			return false;
		}
		_closing = true;
		// The first leaving click clears and saves the tutorial flag, whichever of the four
		// buttons it is.
		if (SaveData.savedGame.tutorialMainMenu)
		{
			SaveData.savedGame.tutorialMainMenu = false;
			SaveData.Save();
		}
		return true;
	}

	private void _onArmoryClicked(WMEvent pEvent)
	{
		if (!_canLeave()) return;
		ConstantsApp.dispatchFlowEvent(FLOW.ARMORY_OPEN);
	}

	private void _onFightClicked(WMEvent pEvent)
	{
		if (!_canLeave()) return;
		WMCloud.instance.setBool(CLOUD.BOOL_SKIP_TO_LEVEL_SELECT, false);
		ConstantsApp.dispatchFlowEvent(FLOW.OVERWORLD_OPEN);
	}

	private void _onAchievementsClicked(WMEvent pEvent)
	{
		if (!_canLeave()) return;
		// Achievements and store dispatch their flow from the fade-out callback, while armory and
		// fight dispatch at once.
		ConstantsEvent.fadeScreenOut(() => ConstantsApp.dispatchFlowEvent(FLOW.ACHIEVEMENTS_OPEN));
	}

	private void _onStoreClicked(WMEvent pEvent)
	{
		if (!_canLeave()) return;
		ConstantsEvent.fadeScreenOut(() => ConstantsApp.dispatchFlowEvent(FLOW.IAP_OPEN));
	}

	private void _onSettingsClicked(WMEvent pEvent)
	{
		// settings opens over the menu and closes back to it
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		ConstantsApp.dispatchFlowEvent(FLOW.SETTINGS_OPEN);
	}

	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN)
		{
			return;
		}
		// The quit happens on release, not press, and only while the menu is on top and open.
		if (pInput == INPUT_TYPE.ESC && pPhase == INPUT_PHASE.UP)
		{
			Application.Quit();
			return;
		}
		base._onEventInput(pInput, pPhase, pPointer);
	}
}
