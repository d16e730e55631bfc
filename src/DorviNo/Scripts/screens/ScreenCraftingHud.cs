/*
 * Runs the crafting HUD: a timer, a pause button that is also published as the cloud's pause
 * button, a tap-to-start prompt, a debug text in debug builds, and a transition element that shows
 * the station's score. The screen starts locked, and the first pointer press unlocks it, fades the
 * prompt and dispatches INPUT_UNLOCK. Cloud events drive the rest: CRAFTING_ADD_SPIN_BUTTON makes
 * the spin button on demand, and STATION_COMPLETE disables the buttons and hands the score to the
 * transition. After that, each press calls TryContinue. The spin button sits in a static field so
 * SpinButtonContainsPoint can be asked without a screen reference, so both _buildScreen and
 * dispose clear it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenCraftingHud : ScreenBase
{
	// the grind station's spin button, while a HUD has one
	private static ButtonBase _spinButton;

	private DisplayCraftingTimer _timer;
	private ButtonBase _pauseButton;
	private TextLocalized _clickTray;
	private TextElement _debugText;
	private TransitionScreen _transition;
	/// <summary>
	/// True from build until the first pointer press; while it is set, spin presses are ignored and
	/// a press unlocks the station instead.
	/// </summary>
	private bool _flagLocked;
	/// <summary>
	/// Set by STATION_COMPLETE and reset only in _buildScreen; it blocks pause and spin and turns
	/// later presses into TryContinue calls.
	/// </summary>
	private bool _stationDone;

	public ScreenCraftingHud(SCREEN pId, Transform pParent) : base(pId, pParent)
	{
	}

	// Whether the pointer is on the spin button: the grind station ignores such touches
	public static bool SpinButtonContainsPoint(WMPointer pPointer)
	{
		return _spinButton != null && _spinButton.testMouseInput(pPointer);
	}

	public override void dispose()
	{
		// Clears the cloud's reference only if it is still this HUD's button, so a pause button
		// published by another screen since then is left in place.
		if (WMCloud.instance.pauseButton == _pauseButton)
		{
			WMCloud.instance.pauseButton = null;
		}
		// The field is static and outlives the instance, so it must be cleared here or
		// SpinButtonContainsPoint would keep testing the button of a HUD that is gone.
		_spinButton = null;
		base.dispose();
		_timer = null;
		_pauseButton = null;
		_clickTray = null;
		_debugText = null;
		_transition = null;
	}

	protected override void _buildScreen()
	{
		_sparkParticle.visible = false;
		_clickNoise = SOUND.NONE;
		_flagLocked = true;
		_stationDone = false;
		// Cleared on build because the static field may still hold a previous HUD's button; the
		// spin button only comes back with CRAFTING_ADD_SPIN_BUTTON.
		_spinButton = null;

		_timer = _elementManager.addElement(new DisplayCraftingTimer(_tween, -200, -ConstantsApp.STAGE_CENTER_Y + 60));

		// One statement stores the new button both in the field and as the cloud's pause button.
		WMCloud.instance.pauseButton = _pauseButton = _elementManager.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, ConstantsApp.STAGE_CENTER_X - 75f, -ConstantsApp.STAGE_CENTER_Y + 80, -3, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
		_pauseButton.addElement(new Element(ASSET.NONE, SPRITE.button_icon_pause, "Element", 0, 0, -2));
		_pauseButton.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onPauseClick);
		_addCursorButton(_pauseButton, true, -130, 0);

		_clickTray = _elementManager.addElement(new TextLocalized("tap_anywhere_start", FONT.Avenir_White, TextAnchor.MiddleCenter, 0, 0f, 0, 0, 0, -100));
		WMTweenUtils.recursiveFadeOut(_clickTray, _tween, 1.0f);

		if (ConstantsApp.OPTION_DEBUG)
		{
			// Made only when OPTION_DEBUG is on, which is why _onDebugText checks it for null.
			_debugText = _elementManager.addElement(new TextElement(string.Empty, TextAnchor.LowerLeft, 0, 0f, 0, FONT.Avenir_White, string.Empty, -ConstantsApp.STAGE_CENTER_X + 20, ConstantsApp.STAGE_CENTER_Y - 20, -2f));
		}

		// the station's score, shown when the station is done; it asks the world for the station queue
		_transition = _elementManager.addElement(new TransitionScreen(_tween));

		_initializeCursorIndex();
	}

	protected override void _addEventListeners()
	{
		base._addEventListeners();
		// Each listener added here is removed in _removeEventListeners with the same delegate, so
		// the two lists must change together.
		WMCloud.instance.dispatcher.addEventListener(EVENT.STATION_COMPLETE, _onStationComplete);
		WMCloud.instance.dispatcher.addEventListener(EVENT.CRAFTING_START_TUTORIAL, _onStartTutorial);
		WMCloud.instance.dispatcher.addEventListener(EVENT.CRAFTING_ADD_SPIN_BUTTON, _onAddSpinButton);
		WMCloud.instance.dispatcher.addEventListener(EVENT.SET_CRAFTING_DEBUG_TEXT, _onDebugText);
	}

	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
		WMCloud.instance.dispatcher.removeEventListener(EVENT.STATION_COMPLETE, _onStationComplete);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.CRAFTING_START_TUTORIAL, _onStartTutorial);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.CRAFTING_ADD_SPIN_BUTTON, _onAddSpinButton);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.SET_CRAFTING_DEBUG_TEXT, _onDebugText);
	}

	protected override void _openScreen()
	{
		// Opening and closing complete at once, with no animation.
		_onOpenComplete();
	}

	protected override void _closeScreen()
	{
		_onCloseComplete();
	}

	private void _onStationComplete(WMEvent pEvent)
	{
		_stationDone = true;
		// Both buttons are disabled, and the click handlers also check _stationDone, so a late
		// event cannot open the menu or spin.
		_pauseButton.disable();
		if (_spinButton != null)
		{
			_spinButton.disable();
		}
		_timer.reset(false);
		// The weapon quality comes from the cloud, while the score and its unit come from the
		// event data; getValue turns a unit type stored as a number back into the enum.
		_transition.nextStation(WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY), string.Empty, pEvent.data.getFloat("unitScore"), pEvent.data.getValue<SCORE_UNIT_TYPE>("scoreUnitType"));
	}

	private void _onStartTutorial(WMEvent pEvent)
	{
		ConstantsApp.dispatchFlowEvent(FLOW.CRAFTING_TUTORIAL_OPEN);
	}

	private void _onAddSpinButton(WMEvent pEvent)
	{
		// Repeated add events are ignored, so a HUD has at most one spin button.
		if (_spinButton != null) return;
		_spinButton = _elementManager.addElement(new ButtonBase(_tween, SPRITE.button_round_large_wheel_spin, string.Empty, ConstantsApp.STAGE_CENTER_X - 120, ConstantsApp.STAGE_CENTER_Y - 120, -3, 0, 0, 0, 1, 0, 0, 0, false, SOUND.NONE));
		// added while the loading screen may still lie over the HUD (the HUD then sits deeper): placed again at its own depth
		_spinButton.dirty = true;
		// each press speeds the wheel up
		_spinButton.dispatcher.addEventListener(EVENT.BUTTON_DOWN, _onSpinDown);
	}

	private void _onSpinDown(WMEvent pEvent)
	{
		// A spin counts only while the HUD is on top, after the first tap and before the station
		// is done.
		if (!_isOnTop || _flagLocked || _stationDone) return;
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.CRAFTING_CLICK_SPIN_BUTTON));
	}

	private void _onDebugText(WMEvent pEvent)
	{
		if (_debugText != null)
		{
			_debugText.setText(pEvent.data.getString("text"));
		}
	}

	private void _onPauseClick(WMEvent pEvent)
	{
		// The same guard covers ESC, which calls this with a null event that is never read.
		if (!_isOnTop || _state != SCREEN_STATE.OPEN || _stationDone) return;
		ConstantsApp.dispatchFlowEvent(FLOW.CRAFTING_GAMEPLAY_MENU_OPEN);
	}

	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Presses on the pause or spin button are left to those buttons, so they neither start the
		// station nor continue past the score.
		if (!_isOnTop || _state != SCREEN_STATE.OPEN || _pauseButton.containsInput || SpinButtonContainsPoint(pPointer))
		{
			return;
		}

		switch (pInput)
		{
			case INPUT_TYPE.ESC:
				if (pPhase == INPUT_PHASE.DOWN)
				{
					_onPauseClick(null);
				}
				// ESC returns without reaching the base handler; every other input type, and mouse
				// input in any phase, falls through to it.
				return;

			case INPUT_TYPE.MOUSE:
				if (pPhase == INPUT_PHASE.DOWN)
				{
					// The first press always unlocks, even after the station is done; only later
					// presses reach TryContinue.
					if (_flagLocked)
					{
						// the first tap starts the station
						_flagLocked = false;
						_tween.tween(_clickTray, 0.25f, new Dictionary<string, float> { { "alpha", 0 } }, true, EASE.LINEAR, 0f, string.Empty);
						WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.INPUT_UNLOCK));
					}
					else if (_stationDone)
					{
						_transition.TryContinue();
					}
				}
				break;
		}

		base._onEventInput(pInput, pPhase, pPointer);
	}
}
