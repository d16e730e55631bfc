/*
 * Builds and runs the in-fight HUD: the health, combo, progress and pouch displays, the
 * high/low/right attack buttons, the counter and battalion ("nuke") buttons, the tutorial pointer
 * and the elite quick-time events. _buildScreen creates every element first, and the handlers
 * assume those elements exist. After that, nearly all behaviour is driven by events on the shared
 * WMCloud dispatcher, which _addEventListeners subscribes and _removeEventListeners unsubscribes
 * in matching pairs. Handlers share state that update reads each frame: _qteState,
 * _flagAnimateTutorialIndicator, _inputDisabled and _timerShake. update fades highlights back
 * down, shakes the counter button after a hit, counts battalion hits down and shrinks the QTE
 * borders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

/// <summary>
/// Many methods branch on cloud ints: control scheme value 0 (and CONTROL_TYPE.BUTTONS/SWIPES),
/// world 0 (tutorial world: no battalion button) and world 4 or above (the right attack exists).
/// </summary>
public class ScreenFightingHud : ScreenBase
{
	////////////////////////////////////////////////////////////////
	// UI BUTTONS
	////////////////
	private TUTORIAL				_currentTutorial;
	/// <summary>
	/// Separate tweener for QTE elements; update advances it only while the game is not paused, and
	/// dispose releases it.
	/// </summary>
	private WMTweener				_qteTweener;
	
	// HUD
	private DisplayAchievementPopup	_achievementPopup;
	/// <summary>
	/// Slides up out of view during an elite fight and back afterwards.
	/// </summary>
	private DisplayFightingProgress	_progressBar;
	private ButtonBase				_pauseButton;
	private TextLocalized			_tutorialText;
	private DisplayCombo			_combo;
	private Element					_counterGlow;
	private ButtonGameplay			_counterButton;
	private ButtonBase				_nukeButton;
	private TextElement				_nukeNum;
	private TextElement				_nukeHitsLeft;
	private Element					_counterOverlay;
	/// <summary>
	/// True while a DISABLE_INPUT is in effect; _showUI does nothing while it is set.
	/// </summary>
	private bool					_inputDisabled;
	/// <summary>
	/// Set by a DISABLE_INPUT without a "time" entry; once set, no timer may clear _inputDisabled.
	/// </summary>
	private bool					_inputDisabledForGood;
	/// <summary>
	/// Count of timed DISABLE_INPUT timers still running; only the one that brings it back to zero
	/// re-enables input.
	/// </summary>
	private int						_inputDisabledTimers;
	
	// Input
	private ButtonGameplay			_btnUp;
	private ButtonGameplay			_btnDown;
	private ButtonGameplay			_btnRight;
	
	private Element					_attackHighBorder;
	private Element					_attackLowBorder;
	private Element					_attackRightBorder;
	
	// Elite QTE
	private List<Element>			_actionQTEBorders;
	
	// Player
	private Element					_materialTray;
	private DisplayPlayerHealth		_playerHealth;
	
	// Enemy
	private DisplayEnemyHealth		_enemyHealth;
	
	// Versions and other Stuffs
	private TextLocalized			_clickTray;
	private TextLocalized			_pauseTutorial;
	
	// Tutorial
	private Element					_tutorialIndicator;
	/// <summary>
	/// Keeps the tutorial pointer loops alive. Every loop step checks it and hides the pointer when
	/// it is false, and update hides the pointer each frame while it is false.
	/// </summary>
	private bool					_flagAnimateTutorialIndicator;
	
	// Action QTE
	private enum QTE_STATE
	{
		NONE,
		ACTIVE,
		WAIT
	}
	
	/// <summary>
	/// NONE during normal fighting, ACTIVE while a QTE sequence is on screen, WAIT from an elite
	/// fight's start or a QTE's end until the fight ends.
	/// </summary>
	private QTE_STATE				_qteState;
	
	private Element					_qteBG;
	private TextLocalized			_qteText;
	/// <summary>
	/// Action list taken from the ELITE_QTE_START event; _actionIndex selects which entry
	/// _createAction builds.
	/// </summary>
	private List<ACTION_QTE>		_actions;
	private int						_actionIndex;
	/// <summary>
	/// Passed results for the current QTE, sent in the ELITE_QTE_END event data.
	/// </summary>
	private List<QTEResultData>		_actionResults;
	/// <summary>
	/// QTE elements now on screen; each one also receives this list when it is built.
	/// </summary>
	private List<QTEBase>			_actionElements;
	/// <summary>
	/// True until the first confirm or mouse press, which dispatches INPUT_UNLOCK and fades the
	/// "tap anywhere" prompt.
	/// </summary>
	private bool					_flagLocked;
	
	/// <summary>
	/// Start point for the swipe pointer loops; it must be set through _setTutorialPosition before
	/// a loop starts.
	/// </summary>
	private float					_tutorialX;
	private float					_tutorialY;
	/// <summary>
	/// Seconds of counter-button shake remaining, set to 0.5 on each hit.
	/// </summary>
	private float					_timerShake;
	
	/// <summary>
	/// Duration of the progress bar slide at an elite fight's start and end.
	/// </summary>
	private static float _MATERIALS_TWEEN_TIME = 0.2f;
	
	// Virtual Controls
	private VirtualInput _backInput;
	/// <summary>
	/// All four virtual inputs are only touched behind a null check on _forwardInput, so they must
	/// be set or left null together.
	/// </summary>
	private VirtualInput _forwardInput;
	private VirtualInput _leftInput;
	private VirtualInput _rightInput;
	
	/*****
	* PUBLIC
	*****/
	
	/**
	 * Constructor
	 * @param	pId		-		Screen Manager Screen ID
	 * @param	pParent	-		Unity Parent Object
	 */
	public ScreenFightingHud(SCREEN pId, Transform pParent) : base(pId, pParent)
	{
	}
	
	/// <summary>
	/// The base class is disposed first, then references are dropped. QTE elements are only flagged
	/// doDelete, so the element manager removes them rather than this method.
	/// </summary>
	public override void dispose()
	{
		base.dispose();
		
		// The QTE tweener belongs to this screen, so it is disposed here and not just dropped.
		_qteTweener.dispose();
		_qteTweener			= null;
		
		_progressBar		= null;
		_pauseButton		= null;
		_tutorialText		= null;
		_combo				= null;
		_counterGlow		= null;
		_counterButton		= null;
		_nukeButton			= null;
		_nukeNum			= null;
		_nukeHitsLeft		= null;
		_counterOverlay		= null;
		
		_btnUp				= null;
		_btnDown			= null;
		_btnRight			= null;
		
		_attackHighBorder	= null;
		_attackLowBorder	= null;
		_attackRightBorder	= null;
		
		_actionQTEBorders	= null;
		
		_materialTray		= null;
		_playerHealth		= null;
		
		_enemyHealth		= null;
		
		_clickTray			= null;
		_pauseTutorial		= null;
		
		_tutorialIndicator	= null;

		_qteBG 				= null;
		_qteText			= null;
		
		_actions			= null;
		_actionResults		= null;
		
		if (_actionElements != null) {
			foreach(Element qte in _actionElements) {
				qte.doDelete = true;
			}
			_actionElements		= null;
		}

		_clickTray			= null;
		
		_backInput			= null;
		_forwardInput		= null;
		_leftInput			= null;
		_rightInput			= null;
	}
	
	/// <summary>
	/// Alpha 0 followed by an immediate render makes the capture omit the pause button and virtual
	/// inputs. PostScreenshotReset puts them back.
	/// </summary>
	public void PrepareForScreenshot()
	{
		if (_pauseButton != null)
		{
			_pauseButton.alpha = 0.0f;
			_pauseButton.render();
		}
		
		if (_forwardInput != null)
		{
			// The _forwardInput check stands for all four virtual inputs.
			_backInput.alpha = _forwardInput.alpha = _leftInput.alpha = _rightInput.alpha = 0.0f;
			_forwardInput.render();
			_backInput.render();
			_leftInput.render();
			_rightInput.render();
		}
	}
	
	/// <summary>
	/// Restores a fixed alpha of 1, not the alpha the elements had before the screenshot.
	/// </summary>
	public void PostScreenshotReset()
	{
		if (_pauseButton != null)
		{
			_pauseButton.alpha = 1.0f;
			_pauseButton.render();
		}
		
		if (_forwardInput != null)
		{
			_backInput.alpha = _forwardInput.alpha = _leftInput.alpha = _rightInput.alpha = 1.0f;
			_forwardInput.render();
			_backInput.render();
			_leftInput.render();
			_rightInput.render();
		}
	}
	
	/// <summary>
	/// Order matters: the attack borders must exist before _addGameplayButtons colours them. The
	/// pause button must exist before _createControlLayout positions it and before it is registered
	/// as a cursor button.
	/// </summary>
	protected override void _buildScreen()
	{
		// Create the QTE tweener.
		_qteTweener				= new WMTweener();
		
		// The screen starts locked, with no QTE and input enabled; the first press unlocks it.
		_sparkParticle.visible	= false;
		_flagLocked 			= true;
		_inputDisabled			= false;
		
		// The click sound is turned off for this screen.
		_setQTEState(QTE_STATE.NONE);
		
		_clickNoise				= SOUND.NONE;	
		
		string clickString		= "tap_anywhere_start";
		
		_actionElements			= new List<QTEBase>();
		_actionResults			= new List<QTEResultData>();
		
		_achievementPopup		= _elementManager.addElement(new DisplayAchievementPopup(_tween, 0, 0)) as DisplayAchievementPopup;
		
		// Fighting progress
		_progressBar			= _elementManager.addElement(new DisplayFightingProgress(_tween, ((ConstantsApp.STAGE_WIDTH - 85)/2) - ConstantsApp.STAGE_CENTER_X, -ConstantsApp.STAGE_CENTER_Y + 80)) as DisplayFightingProgress;
		// Shifting left by half the bar width centres the bar on the computed x.
		_progressBar.pos.x		-= _progressBar.barWidth / 2;
		
		// Tutorial Text
		if (WMCloud.instance.getInt(CLOUD.INT_WORLD) == 0) {
			// The faint tutorial text only appears in world 0.
			_tutorialText		= _elementManager.addElement(new TextLocalized("fighting_tutorial", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0, -220, 0, 0.0f, 0.0f, 0.0f, 1.0f, 0, 0, 0, string.Empty)) as TextLocalized;
			_tutorialText.alpha = 0.45f;
		}

		// Enemy Health
		_enemyHealth			= _elementManager.addElement(new DisplayEnemyHealth(_tween, ((ConstantsApp.STAGE_WIDTH - 85)/2) - ConstantsApp.STAGE_CENTER_X - 168, -ConstantsApp.STAGE_CENTER_Y - 75)) as DisplayEnemyHealth;

		// Combo Counter
		_combo					= _elementManager.addElement(new DisplayCombo(_tween, 0, 0)) as DisplayCombo;
		
		// Counter Button
		_counterGlow			= _elementManager.addElement(new Element(ASSET.NONE, SPRITE.button_block_glow, "Element", -ConstantsApp.STAGE_CENTER_X+100, ConstantsApp.STAGE_CENTER_Y - 110, -1, 0, 0, 0, 1, 0, 0, 0, "Default", 1.0f)) as Element;
		_counterGlow.alpha		= 0.0f;
		_counterButton			= _elementManager.addElement(new ButtonGameplay(EVENT.COUNTER_START, EVENT.COUNTER_END, _tween, -ConstantsApp.STAGE_CENTER_X+100, ConstantsApp.STAGE_CENTER_Y - 110, -8, SPRITE.button_block_health)) as ButtonGameplay;
		
		// Nuke Button
		_nukeButton				= _elementManager.addElement(new ButtonBase(_tween, SPRITE.button_special_battalion, string.Empty, -ConstantsApp.STAGE_CENTER_X+300, ConstantsApp.STAGE_CENTER_Y - 110, -2, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3)) as ButtonBase;
		_nukeButton.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onNuke);
		
		// Check against the Battalion attacks infinite item in the store
		if (StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) <= 0)
		{
			// The count badge is only built when the infinite battalion item balance is zero or
			// less. Every later use of _nukeNum repeats that same check, because otherwise the
			// field is null.
			_nukeButton.addElement(new Element(ASSET.NONE, SPRITE.button_round_large_blank, "Element", 55, -55, -1, 0, 0, 0, 0.4f, 0, 0, 0, "Default", 1.0f));
			_nukeNum			= _nukeButton.addElement(new TextElement(SaveData.savedGame.numNukes.ToString(), TextAnchor.MiddleCenter, 0, 0f, 0, FONT.Avenir_White, string.Empty, 53, -52, -1, 0, 0, 0, 1, 0, 0, 0, string.Empty)) as TextElement;
		}
		
		// Until the unlock press the battalion button is visible but not clickable. In world 0 it
		// is hidden as well.
		_nukeButton.disable();
		_nukeButton.alpha		= 1.0f;
		
		if (WMCloud.instance.getInt(CLOUD.INT_WORLD) == 0) {
			_nukeButton.disable();
			_nukeButton.alpha	= 0.0f;
		}

		// The hits-left label starts at NUKE_HITS but hidden; _onNuke shows it and update counts
		// it down.
		_nukeHitsLeft			= _elementManager.addElement(new TextElement(ConstantsApp.NUKE_HITS.ToString(), TextAnchor.MiddleCenter, 0, 0f, 0, FONT.Butch_Sundance, string.Empty, 0, 50, -1, 0, 0, 0, 1, 0, 0, 0, string.Empty)) as TextElement;
		_nukeHitsLeft.addElement(new TextLocalized("nuke_hits_left", FONT.Butch_Sundance, TextAnchor.MiddleCenter, 0, 0f, 0, 0, -100, -1, 0, 0, 0, 1.0f, 0, 0, 0, string.Empty));
		_nukeHitsLeft.alpha		= 0.0f;
		
		// Counter Button
		_playerHealth			= _counterButton.addElement(new DisplayPlayerHealth(_tween, 0, 0)) as DisplayPlayerHealth;
		
		// Material Drops Glow
		_materialTray			= _elementManager.addElement(new DisplayPouch(_tween, ConstantsApp.STAGE_CENTER_X-60, ConstantsApp.STAGE_CENTER_Y - 75, 1)) as DisplayPouch;
		
		// Battalion Badges
		_elementManager.addElement(new DisplayHeads(_tween, ConstantsApp.STAGE_CENTER_X-180, ConstantsApp.STAGE_CENTER_Y + 75, 1));
		
		// Various Texts
		_clickTray				= _elementManager.addElement(new TextLocalized(clickString, FONT.Avenir_White, TextAnchor.MiddleCenter, 0, 0.0f, 0, 0, 0, -100, 0.0f, 0.0f, 0.0f, 0.25f, 0, 0, 0, string.Empty)) as TextLocalized;
		// The "tap anywhere" prompt lives on _clickTray; on unlock its alpha is tweened to 0.
		WMTweenUtils.recursiveFadeOut(_clickTray, _tween, 1.0f);
		
		// The first tutorial text depends on the saved control type; _helpPause replaces it with
		// the current tutorial's text.
		if (SaveData.savedGame.controls == ControlType.Swipe) {
			_pauseTutorial		= _elementManager.addElement(new TextLocalized("tutorial_high_swipes", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 550, 0, 0, -20, 0.0f, 0.0f, 0.0f, 1.0f, 0, 0, 0, string.Empty)) as TextLocalized;
		}
		else {
			_pauseTutorial		= _elementManager.addElement(new TextLocalized("tutorial_high_buttons", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 550, 0, 0, -20, 0.0f, 0.0f, 0.0f, 1.0f, 0, 0, 0, string.Empty)) as TextLocalized;
		}
		_pauseTutorial.alpha	= 0.0f;
		
		TextElement matAtArms	= _elementManager.addElement(new TextElement("Man at Arms Beta " + ConstantsApp.VERSION, TextAnchor.MiddleCenter, 0, 0f, 0, FONT.NONE, string.Empty, 100, (ConstantsApp.STAGE_CENTER_Y - 45), 0, 0, 0, 0, 1, 0, 0, 0, string.Empty)) as TextElement;
		matAtArms.alpha			= 0.75f;
		
		// Action QTE BG
		_qteBG					= _elementManager.addElement(new Element(ASSET.NONE, SPRITE.blank_bg, "Element", 0, 0, -10, 0, 0, 0, (ConstantsApp.STAGE_WIDTH / 1024.0f), 0, 0, 0, "Default", 1.0f)) as Element;
		// A full-screen black backdrop, hidden at first; tutorials dim to 0.15 and QTEs to 0.5.
		_qteBG.setColorInt(0, 0, 0, 255);
		_qteBG.alpha			= 0.0f;
		
		_qteText				= _elementManager.addElement(new TextLocalized("qte_attack", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, -42.5f, (-ConstantsApp.STAGE_CENTER_Y + 170), -20, 0, 0, 0, 1.0f, 0, 0, 0, string.Empty)) as TextLocalized;
		_qteText.alpha			= 0.0f;
		
		// Action QTE borders
		// Top
		_attackHighBorder		= _elementManager.addElement(new Element(ASSET.NONE, SPRITE.border_fade_tile, "Element", -ConstantsApp.STAGE_CENTER_X, (-ConstantsApp.STAGE_CENTER_Y), -1, 0, 0, 0, 1, (ConstantsApp.STAGE_WIDTH / 48), -1, 0, "Default", 1.0f)) as Element;
		// The high, low and right borders use the same colours as their buttons.
		// _addGameplayButtons may swap the high and low colours for inverted controls.
		_attackHighBorder.setColorInt(95, 95, 205, 255);
		_attackHighBorder.alpha	= 0.0f;
		// Bottom
		_attackLowBorder		= _elementManager.addElement(new Element(ASSET.NONE, SPRITE.border_fade_tile, "Element", -ConstantsApp.STAGE_CENTER_X, ConstantsApp.STAGE_CENTER_Y, -1, 0, 0, 0, 1, (ConstantsApp.STAGE_WIDTH / 48), 0, 0, "Default", 1.0f)) as Element;
		_attackLowBorder.setColorInt(205, 95, 95, 255);
		_attackLowBorder.alpha	= 0.0f;
		// Right
		_attackRightBorder		= _elementManager.addElement(new Element(ASSET.NONE, SPRITE.border_fade_tile, "Element",  ConstantsApp.STAGE_CENTER_X, ConstantsApp.STAGE_CENTER_Y, -1, 0, 0, -90, 1, (ConstantsApp.STAGE_HEIGHT / 48), 0, 0, "Default", 1.0f)) as Element;
		_attackRightBorder.setColorInt(190, 175, 100, 255);
		_attackRightBorder.alpha= 0.0f;
		
		_addGameplayButtons();
		
		// QTE borders
		_actionQTEBorders		= new List<Element>();
		// Four black QTE frames: top, bottom, right (rotated -90) and left (rotated 90). Each
		// scaleY sign, -1 for the top, sets which way the frame grows, and the ACTIVE update keeps
		// that sign while shrinking it.
		Element temp			= _elementManager.addElement(new Element(ASSET.NONE, SPRITE.border_fade_tile, "Element", -ConstantsApp.STAGE_CENTER_X, (-ConstantsApp.STAGE_CENTER_Y), -1, 0, 0, 0, 1, (ConstantsApp.STAGE_WIDTH / 48), -1, 0, "Default", 1.0f)) as Element;
		temp.setColorInt(0, 0, 0, 255);
		temp.alpha				= 0.0f;
		_actionQTEBorders.Add(temp);
		temp					= _elementManager.addElement(new Element(ASSET.NONE, SPRITE.border_fade_tile, "Element", -ConstantsApp.STAGE_CENTER_X, ConstantsApp.STAGE_CENTER_Y, -1, 0, 0, 0, 1, (ConstantsApp.STAGE_WIDTH / 48), 0, 0, "Default", 1.0f)) as Element;
		temp.setColorInt(0, 0, 0, 255);
		temp.alpha				= 0.0f;
		_actionQTEBorders.Add(temp);
		temp					= _elementManager.addElement(new Element(ASSET.NONE, SPRITE.border_fade_tile, "Element",  ConstantsApp.STAGE_CENTER_X, ConstantsApp.STAGE_CENTER_Y, -1, 0, 0, -90, 1, (ConstantsApp.STAGE_HEIGHT / 48), 0, 0, "Default", 1.0f)) as Element;
		temp.setColorInt(0, 0, 0, 255);
		temp.alpha				= 0.0f;
		_actionQTEBorders.Add(temp);
		temp					= _elementManager.addElement(new Element(ASSET.NONE, SPRITE.border_fade_tile, "Element", -ConstantsApp.STAGE_CENTER_X, (-ConstantsApp.STAGE_CENTER_Y), -1, 0, 0, 90, 1, (ConstantsApp.STAGE_HEIGHT / 48), 0, 0, "Default", 1.0f)) as Element;
		temp.setColorInt(0, 0, 0, 255);
		temp.alpha				= 0.0f;
		_actionQTEBorders.Add(temp);
		
		// Counter Overlay
		_counterOverlay			= _elementManager.addElement(new Element(ASSET.NONE, SPRITE.fighting_counter_overlay, "Element", 0, 0, -5, 0, 0, 0, 1, 0, 0, 0, "Default", 1.0f)) as Element;
		// Faded in by COUNTER_START and out by COUNTER_END.
		_counterOverlay.alpha	= 0.0f;
		
		// Tutorial Indicator
		_tutorialIndicator		= _elementManager.addElement(new Element(ASSET.NONE, SPRITE.tutorial_hand_point, "Element", 0, 0, -40, 0, 0, 0, 1, 0, 0, 0, "Default", 1.0f));
		// The tutorial pointer starts hidden and its loops start off.
		_tutorialIndicator.alpha= 0.0f;
		_flagAnimateTutorialIndicator = false;


		switch(SaveData.savedGame.controls){
		case ControlType.FireTv:
			break;
		default:
			// Pause Button
			WMCloud.instance.pauseButton = _pauseButton		= _elementManager.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, ConstantsApp.STAGE_CENTER_X-75f, -ConstantsApp.STAGE_CENTER_Y + 80, -3, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3)) as ButtonBase;
			_pauseButton.addElement(new Element(ASSET.NONE, SPRITE.button_icon_pause, "Element", 0, 0, -2, 0, 0, 0, 1, 0, 0, 0, "Default", 1.0f));
			_pauseButton.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onEventPauseClick);
			break;
		}

		_createControlLayout();

		if (_pauseButton != null)
		{
			// The pause and counter buttons become cursor targets, both offset 130 to the left.
			_addCursorButton(_pauseButton, pSetDefault:true,offsetX:-130f);
		}

		if (_counterButton != null)
		{
			_addCursorButton(_counterButton, pSetDefault:true,offsetX:-130f);
		}

		// Cursor selection is set up only after every cursor button has been added.
		_initializeCursorIndex();
	}
	
	/// <summary>
	/// Places the three attack buttons around a point up and to the left of the bottom-right
	/// corner. Up sits at (-A-C, -B-C), down at (-A-C, -B+C) and right at (-A+C, -B), relative to
	/// the stage's bottom-right. With phone values that gives up (-270,-280), down (-270,-220) and
	/// right (-210,-250).
	/// </summary>
	private void _addGameplayButtons()
	{
		float btnOffsetA			= 240;
		float btnOffsetB			= 250;
		float btnOffsetC			= 30;
		float btnScale				= 1.25f;
		// Hit area buttons geometry values
		float attackWidth			= 350;
		float attackHeight			= 350;
		float attackLineThickness	= 155;
		
		float tabletScalar			= 1.4f;
		
		// Scale down geometry values
		if (ConstantsApp.isTablet())
		{
			// Tablets divide every size by 1.4. For example, offset A becomes 240/1.4 ≈ 171.4 and
			// the scale becomes 1.25/1.4 ≈ 0.89.
			btnOffsetA			/= tabletScalar;
			btnOffsetB			/= tabletScalar;
			btnOffsetC			/= tabletScalar;
			btnScale			/= tabletScalar;
			attackWidth			/= tabletScalar;
			attackHeight		/= tabletScalar;
			attackLineThickness	/= tabletScalar;
		}
		
		// Each button is rotated to point its way, starts at idle alpha 0.5 and has a custom hit
		// box of the attack width, height and line thickness.
		_btnUp					= _elementManager.addElement(new ButtonGameplay(EVENT.INPUT_HIGH, EVENT.NONE, _tween, ConstantsApp.STAGE_CENTER_X - btnOffsetA - (btnOffsetC), ConstantsApp.STAGE_CENTER_Y - btnOffsetB - (btnOffsetC), -2, SPRITE.ui_attack_gray)) as ButtonGameplay;
		_btnUp.rotationZ		= 45f;
		_btnUp.alpha			= 0.5f;
		_btnUp.setColorInt(95, 95, 205, 255);
		_btnUp.scale			= btnScale;
		_btnUp.buttonBaseScale	= new WMPoint(btnScale, btnScale, btnScale);
		_btnUp.customHitBox(attackWidth, attackHeight, attackLineThickness);
		
		_btnDown				= _elementManager.addElement(new ButtonGameplay(EVENT.INPUT_LOW, EVENT.NONE, _tween, ConstantsApp.STAGE_CENTER_X - btnOffsetA - (btnOffsetC), ConstantsApp.STAGE_CENTER_Y - btnOffsetB + (btnOffsetC), -2, SPRITE.ui_attack_gray)) as ButtonGameplay;
		_btnDown.rotationZ		= -135f;
		_btnDown.alpha			= 0.5f;
		_btnDown.setColorInt(205, 95, 95, 255);
		_btnDown.scale			= btnScale;
		_btnDown.buttonBaseScale = new WMPoint(btnScale, btnScale, btnScale);
		_btnDown.customHitBox(attackWidth, attackHeight, attackLineThickness);
		
		_btnRight				= _elementManager.addElement(new ButtonGameplay(EVENT.INPUT_RIGHT, EVENT.NONE, _tween, ConstantsApp.STAGE_CENTER_X - btnOffsetA + (btnOffsetC), ConstantsApp.STAGE_CENTER_Y - btnOffsetB, -2, SPRITE.ui_attack_gray)) as ButtonGameplay;
		_btnRight.rotationZ		= 135f;
		_btnRight.alpha			= 0.5f;
		_btnRight.setColorInt(190, 175, 100, 255);
		_btnRight.scale			= btnScale;
		_btnRight.buttonBaseScale = new WMPoint(btnScale, btnScale, btnScale);
		_btnRight.customHitBox(attackWidth, attackHeight, attackLineThickness);
		

		// With button controls, the right attack stays hidden and disabled before world 4. With
		// swipes, all three buttons are hidden because input comes from gestures.
		switch((CONTROL_TYPE)WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME)) {
			case CONTROL_TYPE.BUTTONS:
				if (WMCloud.instance.getInt(CLOUD.INT_WORLD) < 4) {
					_btnRight.disable();
					_btnRight.alpha	= 0.0f;
				}
				break;
			case CONTROL_TYPE.SWIPES:
				_btnUp.disable();
				_btnUp.alpha		= 0;
				_btnDown.disable();
				_btnDown.alpha		= 0;
				_btnRight.disable();
				_btnRight.alpha		= 0;
				break;
		}
		
		// Inverted controls swap the up and down colours and the high and low border colours, so
		// each colour still marks the same attack. _onAttackControlsReverse repeats this when the
		// setting changes mid-fight.
		if(WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS)){
			_btnUp.setColorInt(205, 95, 95, 255);
			_btnDown.setColorInt(95, 95, 205, 255);
			_attackHighBorder.setColorInt(205, 95, 95, 0);
			_attackLowBorder.setColorInt(95, 95, 205, 0);
		}
		else{
			_btnUp.setColorInt(95, 95, 205, 255);
			_btnDown.setColorInt(205, 95, 95, 255);
			_attackHighBorder.setColorInt(95, 95, 205, 0);
			_attackLowBorder.setColorInt(205, 95, 95, 0);
		}
	}
	
	/// <summary>
	/// Each subscription here has a matching removal in _removeEventListeners; adding one without
	/// the other leaves a handler attached to the global dispatcher.
	/// </summary>
	protected override void _addEventListeners()
	{
		base._addEventListeners();
		WMCloud.instance.dispatcher.addEventListener(EVENT.HELP_PAUSE, _helpPause);
		WMCloud.instance.dispatcher.addEventListener(EVENT.END_HELP_PAUSE, _endHelpPause);
		WMCloud.instance.dispatcher.addEventListener(EVENT.INPUT_HIGH, _inputHigh);
		WMCloud.instance.dispatcher.addEventListener(EVENT.INPUT_LOW, _inputLow);
		WMCloud.instance.dispatcher.addEventListener(EVENT.INPUT_RIGHT, _inputRight);
		WMCloud.instance.dispatcher.addEventListener(EVENT.DISABLE_INPUT, _disableInput);
		WMCloud.instance.dispatcher.addEventListener(EVENT.COUNTER_START, _counterStart);
		WMCloud.instance.dispatcher.addEventListener(EVENT.COUNTER_END, _counterEnd);
		WMCloud.instance.dispatcher.addEventListener(EVENT.ELITE_QTE_START, _startEliteQTE);
		WMCloud.instance.dispatcher.addEventListener(EVENT.ELITE_QTE_END, _endEliteQTE);
		WMCloud.instance.dispatcher.addEventListener(EVENT.PLAYER_HIT, _playerHit);
		WMCloud.instance.dispatcher.addEventListener(EVENT.BEGIN_ELITE_FIGHT, _onBeginEliteFight);
		WMCloud.instance.dispatcher.addEventListener(EVENT.END_ELITE_FIGHT, _onEndEliteFight);
		WMCloud.instance.dispatcher.addEventListener(EVENT.SPAWN_QTE_EFFECT, _spawnQTEEffect);
		WMCloud.instance.dispatcher.addEventListener(EVENT.ATTACK_CONTROLS_REVERSED,_onAttackControlsReverse);
		WMCloud.instance.dispatcher.addEventListener(EVENT.OPEN_ACHIEVEMENT_POPUP, _openAchievementPopup);
	}
	
	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
		WMCloud.instance.dispatcher.removeEventListener(EVENT.HELP_PAUSE, _helpPause);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.END_HELP_PAUSE, _endHelpPause);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.INPUT_HIGH, _inputHigh);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.INPUT_LOW, _inputLow);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.INPUT_RIGHT, _inputRight);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.DISABLE_INPUT, _disableInput);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.COUNTER_START, _counterStart);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.COUNTER_END, _counterEnd);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.ELITE_QTE_START, _startEliteQTE);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.ELITE_QTE_END, _endEliteQTE);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.PLAYER_HIT, _playerHit);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.BEGIN_ELITE_FIGHT, _onBeginEliteFight);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.END_ELITE_FIGHT, _onEndEliteFight);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.SPAWN_QTE_EFFECT, _spawnQTEEffect);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.ATTACK_CONTROLS_REVERSED,_onAttackControlsReverse);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.OPEN_ACHIEVEMENT_POPUP, _openAchievementPopup);
	}
	
	private void _onNuke(WMEvent pEvent)
	{
		if (_flagAnimateTutorialIndicator)
			return;

		// While the battalion tutorial flag is set, the press opens the NUKE help pause instead of
		// firing.
		if (SaveData.savedGame.tutorialNuke)
			WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.HELP_PAUSE, new WMDictionary<string, object>{{"tutorial", (int)TUTORIAL.NUKE}}));
		else
		{
			// After DO_NUKE goes out, the button is reset 0.1 s later, and only if the cloud
			// reports the battalion as used.
			WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.DO_NUKE));
			_tween.timer(0.1f).onComplete(
			delegate() {
				// Reset the Nuke Button once the nuke has been used
				if (WMCloud.instance.getBool(CLOUD.BOOL_NUKE_USED)) {
					// Resets the hit counter to NUKE_HITS and shows it at 0.75. update then keeps
					// the label current and re-enables the button once the counter reaches 0.
					WMCloud.instance.setInt(CLOUD.INT_NUKE_HITS_LEFT, ConstantsApp.NUKE_HITS);
					_nukeButton.disable();
					_nukeButton.alpha		= 1.0f;
					_nukeHitsLeft.setText(WMCloud.instance.getInt(CLOUD.INT_NUKE_HITS_LEFT).ToString());
					_nukeHitsLeft.alpha		= 0.75f;
					// Same infinite-item check as in _buildScreen, since _nukeNum exists only in
					// that case.
					if (StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) <= 0)
					{
						_nukeNum.setText(SaveData.savedGame.numNukes.ToString());
						_nukeNum.rotationZ	= 0;
					}
				}
			});
		}
	}
	
	// Swaps attack colours and tutorial text when the controls are reversed
	private void _onAttackControlsReverse(WMEvent pEvent)
	{	
		// Only button controls (scheme value 0) have visible buttons to recolour. The tutorial
		// text below is rebuilt for any scheme.
		if (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) == 0) {
			if(WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS)){
				_btnUp.setColorInt(205, 95, 95, 255);
				_btnDown.setColorInt(95, 95, 205, 255);
				_attackHighBorder.setColorInt(205, 95, 95, 0);
				_attackLowBorder.setColorInt(95, 95, 205, 0);
			}
			else{
				_btnUp.setColorInt(95, 95, 205, 255);
				_btnDown.setColorInt(205, 95, 95, 255);
				_attackHighBorder.setColorInt(95, 95, 205, 0);
				_attackLowBorder.setColorInt(205, 95, 95, 0);
			}
		}
		
		string buttonString		= string.Empty;
		// Builds keys such as "tutorial_high_buttons" or, with inverted controls,
		// "tutorial_low_swipes_inv". Only the HIGH and LOW tutorials have such variants; any other
		// current tutorial leaves the text unchanged.
		string controlsString	= (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) == 0) ? "_buttons" : "_swipes";
		switch(_currentTutorial){
		case TUTORIAL.HIGH:
			buttonString		= "tutorial_high" + controlsString;
			break;
		case TUTORIAL.LOW:
			buttonString		= "tutorial_low" + controlsString;
			break;
		}
		
		if(buttonString == string.Empty) {
			return;
		}
		
		if(WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS))
			buttonString		= buttonString + "_inv";
		
		_pauseTutorial.setText(buttonString);
	}
	
	/// <summary>
	/// Forwards OPEN_ACHIEVEMENT_POPUP to the achievement popup made in _buildScreen.
	/// </summary>
	private void _openAchievementPopup(WMEvent pEvent) {
		_achievementPopup.openPopup();
	}
	
	/*****
	 * Tutorial Functions
	 *****/
	
	private void _counterControls()
	{
		// Places the pointer 65 to the right of and 50 below the counter button (which sits at
		// -CX+100, CY-110) and bounces it.
		_tutorialBounceStart();
		_tutorialIndicator.pos.x		= -ConstantsApp.STAGE_CENTER_X + 165;
		_tutorialIndicator.pos.y		= ConstantsApp.STAGE_CENTER_Y - 60;
		_tutorialIndicator.alpha		= 1.0f;
	}
	
	/// <summary>
	/// The caller sets the position first. This only bounces the pointer in place, or hides it if
	/// the tutorial loop has been stopped.
	/// </summary>
	private void _tapControls()
	{
		if (_tutorialIndicator == null) return;
		if (!_flagAnimateTutorialIndicator)
		{
			_tutorialIndicator.alpha		= 0.0f;
			return;
		}
		
		_tutorialBounceStart();
		_tutorialIndicator.alpha		= 1.0f;
	}
	
	/// <summary>
	/// Hides the pointer once the tutorial loop has stopped; otherwise it does nothing.
	/// </summary>
	private void _tapControlsScaleDown()
	{
		if (_tutorialIndicator == null) return;
		if (!_flagAnimateTutorialIndicator)
		{
			_tutorialIndicator.alpha		= 0.0f;
			return;
		}
	}
	
	/// <summary>
	/// One step of the swipe-down loop. It jumps to the stored start, becomes visible and slides
	/// down 250 over 0.5 s after a 0.15 s delay. The reset step then fades it out and calls this
	/// again, so the loop runs until _flagAnimateTutorialIndicator turns false.
	/// </summary>
	private void _swipeControlDown()
	{
		if (_tutorialIndicator == null) return;
		if (!_flagAnimateTutorialIndicator)
		{
			_tutorialIndicator.alpha		= 0.0f;
			return;
		}
		
		// Stops the bounce first so it does not fight the slide.
		_tutorialBounceStop();
		_tutorialIndicator.pos.x		= _tutorialX;
		_tutorialIndicator.pos.y		= _tutorialY;
		_tutorialIndicator.alpha		= 1.0f;
		// From a start of (100,-150) the pointer slides to (100,100).
		_tween.tween(_tutorialIndicator.pos, 0.5f, new Dictionary<string, float> { {"y", _tutorialIndicator.pos.y + 250 } }, false, EASE.EASE_LINEAR, 0.15f, string.Empty).onComplete(_swipeControlDownReset);
	}
	
	/// <summary>
	/// Second half of the down loop: a 0.5 s fade to alpha 0, then a restart from the top.
	/// </summary>
	private void _swipeControlDownReset()
	{
		if (_tutorialIndicator == null) return;
		if (!_flagAnimateTutorialIndicator)
		{
			_tutorialIndicator.alpha		= 0.0f;
			return;
		}
		
		_tutorialBounceStop();
		_tween.tween(_tutorialIndicator, 0.5f, new Dictionary<string, float> { {"alpha", 0.0f } }, false, EASE.EASE_OUT, 0f, string.Empty).onComplete(_swipeControlDown);
	}
	
	/// <summary>
	/// The upward mirror of the down loop: from a start of (100,100) it slides to (100,-150), then
	/// resets.
	/// </summary>
	private void _swipeControlUp()
	{
		if (_tutorialIndicator == null) return;
		if (!_flagAnimateTutorialIndicator)
		{
			_tutorialIndicator.alpha		= 0.0f;
			return;
		}
		
		_tutorialBounceStop();
		_tutorialIndicator.pos.x		= _tutorialX;
		_tutorialIndicator.pos.y		= _tutorialY;
		_tutorialIndicator.alpha		= 1.0f;
		_tween.tween(_tutorialIndicator.pos, 0.5f, new Dictionary<string, float> { {"y", _tutorialIndicator.pos.y - 250 } }, false, EASE.EASE_IN, 0.15f, string.Empty).onComplete(_swipeControlUpReset);
	}
	
	/// <summary>
	/// Fades the up pointer out, then restarts the up swipe.
	/// </summary>
	private void _swipeControlUpReset()
	{
		if (_tutorialIndicator == null) return;
		if (!_flagAnimateTutorialIndicator)
		{
			_tutorialIndicator.alpha		= 0.0f;
			return;
		}
		
		_tutorialBounceStop();
		_tween.tween(_tutorialIndicator, 0.5f, new Dictionary<string, float> { {"alpha", 0.0f } }, false, EASE.EASE_OUT, 0f, string.Empty).onComplete(_swipeControlUp);
	}
	
	/// <summary>
	/// Slides right 300; the RIGHT tutorial's start of (-150,125) ends at (150,125).
	/// </summary>
	private void _swipeControlRight()
	{
		if (_tutorialIndicator == null) return;
		if (!_flagAnimateTutorialIndicator)
		{
			_tutorialIndicator.alpha		= 0.0f;
			return;
		}
		
		_tutorialBounceStop();
		_tutorialIndicator.pos.x		= _tutorialX;
		_tutorialIndicator.pos.y		= _tutorialY;
		_tutorialIndicator.alpha		= 1.0f;
		_tween.tween(_tutorialIndicator.pos, 0.5f, new Dictionary<string, float> { {"x", _tutorialIndicator.pos.x + 300} }, false, EASE.EASE_IN, 0.15f, string.Empty).onComplete(_swipeControlRightReset);
	}
	
	/// <summary>
	/// Fades the right pointer out, then restarts the right swipe.
	/// </summary>
	private void _swipeControlRightReset()
	{
		if (_tutorialIndicator == null) return;
		if (!_flagAnimateTutorialIndicator)
		{
			_tutorialIndicator.alpha		= 0.0f;
			return;
		}
		
		_tutorialBounceStop();
		_tween.tween(_tutorialIndicator, 0.5f, new Dictionary<string, float> { {"alpha", 0.0f } }, false, EASE.EASE_OUT, 0f, string.Empty).onComplete(_swipeControlRight);
	}
	
	/// <summary>
	/// Slides left 300; the elite QTE tutorial uses it from just beside the last QTE element.
	/// </summary>
	private void _swipeControlLeft()
	{
		if (_tutorialIndicator == null) return;
		if (!_flagAnimateTutorialIndicator)
		{
			_tutorialIndicator.alpha		= 0.0f;
			return;
		}
		
		_tutorialBounceStop();
		_tutorialIndicator.pos.x		= _tutorialX;
		_tutorialIndicator.pos.y		= _tutorialY;
		_tutorialIndicator.alpha		= 1.0f;
		_tween.tween(_tutorialIndicator.pos, 0.5f, new Dictionary<string, float> { {"x", _tutorialIndicator.pos.x - 300} }, false, EASE.EASE_IN, 0.15f, string.Empty).onComplete(_swipeControlLeftReset);
	}
	
	/// <summary>
	/// Fades the left pointer out, then restarts the left swipe.
	/// </summary>
	private void _swipeControlLeftReset()
	{
		if (_tutorialIndicator == null) return;
		if (!_flagAnimateTutorialIndicator)
		{
			_tutorialIndicator.alpha		= 0.0f;
			return;
		}
		
		_tutorialBounceStop();
		_tween.tween(_tutorialIndicator, 0.5f, new Dictionary<string, float> { {"alpha", 0.0f } }, false, EASE.EASE_OUT, 0f, string.Empty).onComplete(_swipeControlLeft);
	}
	
	/// <summary>
	/// Uses the scale 1.03 for the pointer's bounce.
	/// </summary>
	private void _tutorialBounceStart()
	{
		WMTweenUtils.recursiveBounceIn(_tutorialIndicator, _tween, 1.03f);
	}
	
	/// <summary>
	/// Stops only tweens on the pointer itself. Position tweens on pos keep running;
	/// _stopTutorialIndicatorAnimation stops those too.
	/// </summary>
	private void _tutorialBounceStop()
	{
		_tween.stopObject(_tutorialIndicator);
	}
	
	/**
	 * Helper function to set the position of the "Swipe up/down/right/left tutorial
	 */
	private void _setTutorialPosition(float pX, float pY)
	{
		// The swipe loops read these values each time they restart, so one call covers the whole
		// loop.
		_tutorialX = pX;
		_tutorialY = pY;
	}
	
	
	/// <summary>
	/// The flag is set first because _tapControls and the swipe loops return at once while it is
	/// false. The "tutorial" int in the event data chooses both the text key and where the pointer
	/// goes.
	/// </summary>
	private void _helpPause(WMEvent pEvent)
	{
		_flagAnimateTutorialIndicator = true;
		
		string buttonString			= string.Empty;
		string controlsString		= (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) == 0) ? "_buttons" : "_swipes";
		
		// For the tap pointer, the high button gets y+50-70 = -20 from the button, the low one
		// +120, and the right one x+90+35.
		float offset				= 70;
		
		switch((TUTORIAL)pEvent.data.getInt("tutorial")) {
			case TUTORIAL.HIGH:
				buttonString		= "tutorial_high" + controlsString;
				
				switch((CONTROL_TYPE)WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME)) {
					case CONTROL_TYPE.BUTTONS:
						// Button controls point at the button; swipes run a gesture loop. Inverted
						// controls swap the up and down gestures.
						_tutorialIndicator.pos.to(_btnUp.pos.x + 90, _btnUp.pos.y + 50 - offset, _tutorialIndicator.pos.z);
						_tapControls();
						break;
						
					case CONTROL_TYPE.SWIPES:
						if(WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS)){
							_setTutorialPosition(100.0f, -150);
							_swipeControlDown();
						}
						else{
							_setTutorialPosition(100.0f, 100);
							_swipeControlUp();
						}
						break;
				}
				break;
				
			case TUTORIAL.LOW:
				buttonString		= "tutorial_low" + controlsString;
				
				switch((CONTROL_TYPE)WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME)) {
					case CONTROL_TYPE.BUTTONS:
						_tutorialIndicator.pos.to(_btnDown.pos.x + 90, _btnDown.pos.y + 50 + offset, _tutorialIndicator.pos.z);
						_tapControls();
						break;
						
					case CONTROL_TYPE.SWIPES:
						if(WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS)){
							_setTutorialPosition(100.0f, 100);
							_swipeControlUp();
						}
						else{
							_setTutorialPosition(100.0f, -150);
							_swipeControlDown();
						}
						break;
				}
				break;
				
			case TUTORIAL.RIGHT:
				buttonString		= "tutorial_right" + controlsString;
				
				switch((CONTROL_TYPE)WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME)) {
					case CONTROL_TYPE.BUTTONS:
						_tutorialIndicator.pos.to(_btnRight.pos.x + 90 + (offset/2), _btnRight.pos.y + 50, _tutorialIndicator.pos.z);
						_tapControls();
						break;
						
					case CONTROL_TYPE.SWIPES:
						_setTutorialPosition(-150.0f, 125);
						_swipeControlRight();
						break;
				}
				break;
				
			case TUTORIAL.WRONG:
				buttonString		= "tutorial_wrong";
				break;
				
			case TUTORIAL.COUNTER:
				buttonString	= "tutorial_counter";
				_counterGlow.alpha	= 1;
				_counterControls();
				break;
				
			case TUTORIAL.SPEAR_ATTACK_1:
				buttonString	= "tutorial_spear_attack_1";
				_counterGlow.alpha	= 1;
				_counterControls();
				break;
				
			case TUTORIAL.SPEAR_ATTACK_2:
				buttonString	= "tutorial_spear_attack_2";
				break;
				
			case TUTORIAL.SPEAR_ATTACK_3:
				buttonString	= "tutorial_spear_attack_3";
				_counterGlow.alpha	= 1;
				_counterControls();
				break;
				
			case TUTORIAL.SHIELD_ATTACK_1:
				buttonString	= "tutorial_shield_attack_1";
				_counterGlow.alpha	= 1;
				_counterControls();
				break;
				
			case TUTORIAL.SHIELD_ATTACK_2:
				buttonString	= "tutorial_shield_attack_2";
				break;
				
			case TUTORIAL.SHIELD_ATTACK_3:
				buttonString	= "tutorial_shield_attack_3";
				_counterGlow.alpha	= 1;
				_counterControls();
				break;
				
			case TUTORIAL.WALL:
				buttonString	= "tutorial_wall";
				break;
				
			case TUTORIAL.FALLING:
				buttonString	= "tutorial_falling";
				_counterGlow.alpha	= 1;
				_counterControls();
				break;
				
			case TUTORIAL.NUKE:
				buttonString	= "tutorial_nuke";
				break;
		}
		
		// Stored so _onAttackControlsReverse can rebuild the text if inversion changes during this
		// pause.
		_currentTutorial	= (TUTORIAL)pEvent.data.getInt("tutorial");
		
		// Only HIGH and LOW have inverted texts.
		if(WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS)){
			if(_currentTutorial == TUTORIAL.HIGH || _currentTutorial == TUTORIAL.LOW)
				buttonString	= buttonString + "_inv";
		}
		
		// A tutorial value with no case leaves the key empty, so the old text keeps its current
		// alpha.
		if (buttonString != string.Empty) {
			_pauseTutorial.setText(buttonString);
			_pauseTutorial.alpha		= 0.95f;
		}
		
		// Dims the screen slightly behind the help text.
		_qteBG.alpha		= 0.15f;
	}

	private void _endHelpPause(WMEvent pEvent)
	{
		_pauseTutorial.alpha	= 0.0f;
		_stopTutorialIndicatorAnimation();
		_counterGlow.alpha		= 0.0f;
		
		// During a QTE the backdrop and QTE text belong to the QTE, so they are only cleared when
		// no QTE is running.
		if (_qteState == QTE_STATE.NONE) {
			_qteBG.alpha = 0.0f;
			_qteText.alpha = 0.0f;
		}
	}
	
	private void _inputHigh(WMEvent pEvent)
	{
		// Flashes the button to full alpha; update then lowers it at 1 per second and stops once
		// it is no longer above 0.75, so the flash lasts about 0.25 s.
		if (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) == 0) {
			_btnUp.alpha	= 1.0f;
		}
		
		// The border flash fades at 2 per second in update, so 0.5 ends in about 0.25 s.
		_attackHighBorder.alpha	= 0.5f;
	}

	private void _inputLow(WMEvent pEvent)
	{
		if (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) == 0) {
			_btnDown.alpha	= 1.0f;
		}
		
		_attackLowBorder.alpha = 0.5f;
	}
	
	private void _inputRight(WMEvent pEvent)
	{
		// The right attack gives no feedback before world 4.
		if (WMCloud.instance.getInt(CLOUD.INT_WORLD) < 4) return;
		
		if (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) == 0) {
			_btnRight.alpha	= 1.0f;
		}
		
		_attackRightBorder.alpha = 0.5f;
	}
	
	private void _disableInput(WMEvent pEvent)
	{
		_inputDisabled			= true;
		// one that carries a time ends after it (after the last of those running), enabling again what it disabled
		// (an elite's fight shows the buttons at its end); one without a time stays until the screen goes
		if (pEvent.data == null || !pEvent.data.ContainsKey("time")) {
			// With no "time" entry the disable is permanent, and later timed events start no
			// timers.
			_inputDisabledForGood = true;
		} else if (!_inputDisabledForGood) {
			_inputDisabledTimers++;
			// Overlapping timers: times of 1 s and 2 s raise the count to 2. At 1 s it drops to 1
			// and that timer returns, and at 2 s it reaches 0 and input comes back.
			_tween.timer(pEvent.data.getFloat("time")).onComplete(
			delegate() {
				// If a QTE has started in the meantime, the flag is cleared but the buttons stay
				// as the QTE left them.
				if (--_inputDisabledTimers > 0 || _inputDisabledForGood) return;
				_inputDisabled = false;
				if (_qteState != QTE_STATE.NONE) return;
				// an elite's end that passed while disabled left its buttons hidden: show them as it would
				if (_enemyHealth.isHidden && _materialTray.alpha <= 0) {
					// _showUI re-enables every button and can only do so now, since _inputDisabled
					// has just been cleared.
					_showUI();
					return;
				}
				
				if (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) == 0) {
					_btnUp.enable();
					_btnUp.alpha	= 0.5f;
					_btnDown.enable();
					_btnDown.alpha	= 0.5f;
					if (WMCloud.instance.getInt(CLOUD.INT_WORLD) >= 4) {
						_btnRight.enable();
						_btnRight.alpha = 0.5f;
					}
				}
				
				_counterButton.enable();
				// the battalion button only where it is shown, with a battalion to use and no attack running
				if (_nukeButton.alpha > 0 && _nukeHitsLeft.alpha <= 0 && (SaveData.savedGame.numNukes > 0 || StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) > 0))
					_nukeButton.enable();
			});
		}
		
		// Disabled buttons show at 0.75. update's highlight fade only acts above 0.75, so it
		// leaves them at that level.
		if (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) == 0) {
			_btnUp.disable();
			_btnUp.alpha	= 0.75f;
			_btnDown.disable();
			_btnDown.alpha	= 0.75f;
			if (WMCloud.instance.getInt(CLOUD.INT_WORLD) >= 4) {
				_btnRight.disable();
				_btnRight.alpha = 0.75f;
			}
		}
		
		_counterButton.disable();
		_counterButton.alpha	= 1.0f;
		// Only a visible battalion button is touched, so one hidden in world 0 stays hidden.
		if (_nukeButton.alpha > 0)
		{
			_nukeButton.disable();
			_nukeButton.alpha		= 1.0f;
		}
	}
	
	private void _counterStart(WMEvent pEvent)
	{
		// Darkens the screen to 0.35 over 0.25 s while a counter is held.
		_tween.tween(_counterOverlay, 0.25f, new Dictionary<string, float> { {"alpha", 0.35f } }, true, EASE.EASE_QUAD_IN, 0f, string.Empty);
	}
	
	/// <summary>
	/// Clears the counter darkening over the same 0.25 s.
	/// </summary>
	private void _counterEnd(WMEvent pEvent)
	{
		_tween.tween(_counterOverlay, 0.25f, new Dictionary<string, float> { {"alpha", 0 } }, true, EASE.EASE_QUAD_IN, 0f, string.Empty);
	}
	
	private void _playerHit(WMEvent pEvent)
	{
		// Makes the counter button and health display fully visible and starts a 0.5 s shake.
		_counterButton.alpha		= 1.0f;
		_playerHealth.alpha			= 1.0f;
		_timerShake					= 0.5f;
		
		// The pre-decrement loop runs i from 5 down to 0, giving six bursts, one of each health
		// particle sprite, from the counter button slightly in front of it.
		int i						= 6;
		SPRITE sprite				= SPRITE.player_health_particle_1;
		while(--i > -1)
		{
			switch(i)
			{
				case 0:
					sprite				= SPRITE.player_health_particle_1;
					break;
					
				case 1:
					sprite				= SPRITE.player_health_particle_2;
					break;
					
				case 2:
					sprite				= SPRITE.player_health_particle_3;
					break;
					
				case 3:
					sprite				= SPRITE.player_health_particle_4;
					break;
					
				case 4:
					sprite				= SPRITE.player_health_particle_5;
					break;
					
				case 5:
					sprite				= SPRITE.player_health_particle_6;
					break;
			}
			
			// The particle is handed to the element manager, and the local reference is dropped.
			ParticleBase iconParticle	= ConstantsEvent.requestParticle(_tween, TYPE_PARTICLE.BURST, sprite, _counterButton.pos.x, _counterButton.pos.y, _counterButton.pos.z - 2, 1.0f, 0f, 0f, 0f, 0f, 0f, 0f);
			_elementManager.addElement(iconParticle);
			iconParticle				= null;
		}
		
		// End game particle effect
		if (WMCloud.instance.getInt(CLOUD.INT_HEALTH) == 0) {
			// At zero health, 26 death particles (0 to 25 inclusive) fly from the material pouch.
			// Any random value without a case keeps the bronze sprite.
			for (int i2 = 0; i2 <= 25; i2++)
			{
				SPRITE sprite2			= SPRITE.material_bronze;
				
				switch(WMCloud.instance.random.getRandomInt(0, 3))
				{
					case 0:
						sprite2				= SPRITE.material_bronze;
						break;
						
					case 1:
						sprite2				= SPRITE.material_coin;
						break;
						
					case 2:
						sprite2				= SPRITE.material_iron;
						break;
						
					case 3:
						sprite2				= SPRITE.material_titanium;
						break;
				}
				
				
				// Each of these particles gets the sprite picked by the random value.
				_elementManager.addElement(ConstantsEvent.requestParticle(_tween, TYPE_PARTICLE.FIGHTING_DEATH, sprite2, _materialTray.pos.x, _materialTray.pos.y, -1, 1.0f, 0f, 0f, 0f, 0f, 0f, 0f));
			}
		}
	}
	
	private void _hideUI()
	{
		// Hides and disables the attack, pouch and battalion controls. The counter button only
		// loses input and stays visible, and the player health display is left alone.
		_counterButton.disable();
		_nukeButton.disable();
		_nukeButton.alpha				= 0.0f;
		_materialTray.alpha				= 0.0f;
		_btnUp.disable();
		_btnUp.alpha = 0.0f;
		_btnDown.disable();
		_btnDown.alpha = 0.0f;
		// The right button is only touched from world 4 on, the same rule used wherever it is
		// shown.
		if (_btnRight != null) {
			if (WMCloud.instance.getInt(CLOUD.INT_WORLD) >= 4) {
				_btnRight.disable();
				_btnRight.alpha = 0.0f;
			}
		}
	}
	
	private void _showUI()
	{
		// Does nothing while input is disabled; the DISABLE_INPUT timer calls this again once it
		// ends.
		if (_inputDisabled) return;
		
		_counterButton.enable();
		// The battalion button becomes clickable only outside world 0, when no hit countdown is
		// showing and a battalion is available, either a saved count above 0 or the infinite item.
		if (WMCloud.instance.getInt(CLOUD.INT_WORLD) != 0 && _nukeHitsLeft.alpha <= 0 && (SaveData.savedGame.numNukes > 0 || StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) > 0))
			_nukeButton.enable();
		_playerHealth.alpha				= 1.0f;
		_counterButton.alpha			= 1.0f;
		// The battalion button is visible everywhere except world 0, even when it is not
		// clickable.
		_nukeButton.alpha				= (WMCloud.instance.getInt(CLOUD.INT_WORLD) == 0) ? 0.0f : 1.0f;
		_materialTray.alpha				= 1.0f;
		_btnUp.enable();
		_btnUp.alpha = 0.5f;
		_btnDown.enable();
		_btnDown.alpha = 0.5f;
		if (_btnRight != null) {
			if (WMCloud.instance.getInt(CLOUD.INT_WORLD) >= 4) {
				_btnRight.enable();
				_btnRight.alpha = 0.5f;
			}
		}
	}
	
	private void _onBeginEliteFight(WMEvent pEvent)
	{
		// Acts only while the enemy health bar is hidden, so a second begin during a fight is
		// ignored.
		if (!_enemyHealth.isHidden) return;
		
		// WAIT keeps update from re-enabling the attack buttons that _hideUI just disabled.
		_setQTEState(QTE_STATE.WAIT);
		_combo.hideCounter();
		_hideUI();
		
		// Slides the progress bar 200 up over _MATERIALS_TWEEN_TIME, then shows the enemy health
		// bar.
		_tween.tween(_progressBar.pos, _MATERIALS_TWEEN_TIME, new Dictionary<string, float> { {"y", -ConstantsApp.STAGE_CENTER_Y + 80 - 200} }, false, EASE.EASE_OUT, 0f, string.Empty).onComplete(
		delegate() {
			_enemyHealth.show();
		});
	}
	
	private void _onEndEliteFight(WMEvent pEvent)
	{
		// Fades the QTE frames, returns to NONE and unlocks the achievement at once; the HUD comes
		// back 2 s later.
		foreach(Element element in _actionQTEBorders) {
			_tween.tween(element, 0.25f, new Dictionary<string, float> { {"alpha", 0 } }, true, EASE.LINEAR, 0f, string.Empty);
		}
		
		_setQTEState(QTE_STATE.NONE);
		
		AchievementManager.instance.unlockAchievement(ACHIEVEMENT.DESTROYER_OF_GENERALS);
		// After the delay the combo and controls return (_showUI still yields to disabled input),
		// the enemy bar hides and the progress bar slides back to its build-time y.
		_tween.timer(2.0f).onComplete(
		delegate() {
			_combo.showCounter();
			_showUI();
			_enemyHealth.hide();
			_tween.tween(_progressBar.pos, _MATERIALS_TWEEN_TIME, new Dictionary<string, float> { {"y", -ConstantsApp.STAGE_CENTER_Y + 80} }, false, EASE.EASE_IN, 0f, string.Empty);
		});
	}
	
	private void _setQTEState(QTE_STATE pState)
	{
		// Only stores the state; update, _endHelpPause and the DISABLE_INPUT timer read it.
		_qteState					= pState;
		
		switch(pState)
		{
			case QTE_STATE.NONE:
				break;
				
			case QTE_STATE.ACTIVE:
				break;
				
			case QTE_STATE.WAIT:
				break;
		}
	}
	
	private void _startEliteQTE(WMEvent pEvent)
	{
		_setQTEState(QTE_STATE.ACTIVE);
		// Only the first action is built from the list.
		_actionIndex				= 0;
		_qteBG.alpha				= 0.5f;
		_qteText.alpha				= 0.5f;
		
		// The cloud flag picks between the defend text and the attack text.
		if (WMCloud.instance.getBool(CLOUD.BOOL_IS_QTE_DEFENSE)) {
			_qteText.setText("qte_defend");
		}
		else {
			_qteText.setText("qte_attack");
		}

		// Brings each frame to alpha 0.65 and resets scaleY to ±1, keeping its sign, so update's
		// shrink restarts from full size.
		foreach(Element element in _actionQTEBorders) {
			_tween.tween(element, 0.05f, new Dictionary<string, float> { {"alpha", 0.65f }, {"scaleY", (element.scaleY > 0) ? 1 : -1} }, true, EASE.LINEAR, 0f, string.Empty);
		}
		
		// The "actions" entry must hold a List<ACTION_QTE>. _createAction indexes it unless the
		// QTE tutorial is active.
		_actions					= pEvent.data.getObject<List<ACTION_QTE>>("actions");
		// Clears results from an earlier QTE so the end event carries only this one's.
		_actionResults.Clear();

		if (WMCloud.instance.getTutorial(TUTORIAL.ELITE_QTE)) {
			_pauseTutorial.setText("tutorial_elite_qte");
			_pauseTutorial.alpha		= 0.95f;
		}
		
		// Builds the QTE elements only after the backdrop, text and frames are set up.
		_createAction();
	}
	
	private void _endEliteQTE(WMEvent pEvent)
	{
		_stopTutorialIndicatorAnimation();
		// WAIT rather than NONE: the frames stop shrinking, but the attack buttons stay under QTE
		// rules until END_ELITE_FIGHT.
		_setQTEState(QTE_STATE.WAIT);

		// Fades the backdrop and frames over 0.1 s; the text hides at once.
		_tween.tween(_qteBG, 0.1f, new Dictionary<string, float> { {"alpha", 0 } }, true, EASE.LINEAR, 0f, string.Empty);
		_qteText.alpha				= 0.0f;
		
		foreach(Element element in _actionQTEBorders) {
			_tween.tween(element, 0.1f, new Dictionary<string, float> { {"alpha", 0 } }, true, EASE.LINEAR, 0f, string.Empty);
		}
	}
	
	private void _stopTutorialIndicatorAnimation()
	{
		// Stops bounce, position and "def" tweens alike, then clears the flag so any loop step
		// still queued hides the pointer instead of restarting.
		_tween.stopObject(_tutorialIndicator);
		_tween.stopObject(_tutorialIndicator.pos);
		_tween.stop(_tutorialIndicator, "def");
		_tutorialIndicator.alpha		= 0.0f;
		
		_flagAnimateTutorialIndicator	= false;
	}
	
	private void _createAction()
	{
		// Controls are hidden for the whole QTE.
		_hideUI();
		
		// The list is emptied before new elements are added, so _onQTEResult judges only this
		// action's elements.
		_actionElements.Clear();
		
		// While the QTE tutorial is active, a single swipe is always built whatever _actions
		// holds. The pointer starts 135 right of and 50 below that element and loops a left swipe.
		if (WMCloud.instance.getTutorial(TUTORIAL.ELITE_QTE))
		{
			_addQTE(QTE_TYPE.SWIPE, 1);
			_setTutorialPosition(_actionElements[_actionElements.Count-1].pos.x + 135, _actionElements[_actionElements.Count-1].pos.y + 50);
			_flagAnimateTutorialIndicator = true;
			_swipeControlLeft();
		}
		else
		{
			// The action picks the kind and count: for example, TAP_3 builds three taps and
			// CONNECT_4 four chained connect points.
			switch(_actions[_actionIndex])
			{
				case ACTION_QTE.SWIPE:
					_addQTE(QTE_TYPE.SWIPE, 1);
					break;
					
				case ACTION_QTE.SWIPE_2:
					_addQTE(QTE_TYPE.SWIPE, 2);
					break;
				
				case ACTION_QTE.SWIPE_3:
					_addQTE(QTE_TYPE.SWIPE, 3);
					break;
					
				case ACTION_QTE.TAP:
					_addQTE(QTE_TYPE.TAP, 1);
					break;
				
				case ACTION_QTE.TAP_2:
					_addQTE(QTE_TYPE.TAP, 2);
					break;
				
				case ACTION_QTE.TAP_3:
					_addQTE(QTE_TYPE.TAP, 3);
					break;
					
				case ACTION_QTE.CONNECT_2:
					_addQTE(QTE_TYPE.CONNECT, 2);
					break;

				case ACTION_QTE.CONNECT_3:
					_addQTE(QTE_TYPE.CONNECT, 3);
					break;
				
				case ACTION_QTE.CONNECT_4:
					_addQTE(QTE_TYPE.CONNECT, 4);
					break;
			}
		}
	}
	
	/// <summary>
	/// Callback each QTE element calls with its outcome. A pass is recorded, but the end event goes
	/// out only once every element reports isSuccessful: with three taps, the first two passes
	/// return early and the third sends pass = true. Any failure force-fails every element and
	/// sends pass = false along with the passes recorded so far.
	/// </summary>
	private void _onQTEResult(QTE_TYPE pType, bool pPass, float pPosX, float pPosY, float pRot)
	{
		if(pPass){
			_actionResults.Add(new QTEResultData(pType, pPass, pPosX, pPosY, pRot));
			foreach(QTEBase qte in _actionElements)
			{
				if(!qte.isSuccessful)
					return;
			}
			
			WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.ELITE_QTE_END, new WMDictionary<string, object>{{"results", _actionResults}, {"pass", true}}));
		}else{
			foreach(QTEBase qte in _actionElements)
			{
				qte.forceFailOut();
			}
			
			WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.ELITE_QTE_END, new WMDictionary<string, object>{{"results", _actionResults}, {"pass", false}}));
		}
	}
	
	private void _addQTE(QTE_TYPE pQTE, int pNum)
	{
		QTEBase qte;
		float prevPointX			= 0;
		float prevPointY			= 0;
		
		// Each element receives its index, the total count and the shared list.
		for(int i = 0; i < pNum; i++)
		{			
			switch(pQTE)
			{
				case QTE_TYPE.SWIPE:
					qte					= new QTESwipeBase(_qteTweener, _onQTEResult, _actionElements, i, pNum);
					break;
					
				case QTE_TYPE.TAP:
					qte					= new QTETap(_qteTweener, _onQTEResult, _actionElements, i, pNum);
					break;
					
				case QTE_TYPE.CONNECT:
					// Connect points chain: each starts where the previous one's second point
					// ended, and the first starts at (0,0).
					QTEConnect connect	= new QTEConnect(_qteTweener, _onQTEResult, _actionElements, i, pNum, prevPointX, prevPointY, _elementManager);
					prevPointX			= connect.pointTwoX;
					prevPointY			= connect.pointTwoY;
					qte					= connect;
					break;
				
				default:
					// An unknown type logs and stops. Elements already added for this call stay in
					// place.
					Debug.Log("[ScreenFightingHud](_addQTE) Unhandled QTE Type: " + pQTE.ToString());
					return;
			}
			
			// Each element goes to the element manager for drawing and into _actionElements for
			// result checks.
			_actionElements.Add(_elementManager.addElement(qte));
		}
	}
	
	private void _spawnQTEEffect(WMEvent pEvent)
	{
		ASSET asset					= ASSET.NONE;
		
		// A "type" of "swipe" picks the weapon special's slash effect; any other value picks its
		// hit effect. Specials without a case use the normal effect.
		if (pEvent.data.getString("type") == "swipe")
		{
			switch(SaveData.savedGame.currWeapon.special)
			{
				case WEAPON_SPECIAL.ICE:
					asset				= ASSET.qte_slash_ice_1;
					break;
					
				case WEAPON_SPECIAL.LIGHT:
					asset				= ASSET.qte_slash_light_1;
					break;
					
				case WEAPON_SPECIAL.FIRE:
					asset				= ASSET.qte_slash_fire_1;
					break;
					
				case WEAPON_SPECIAL.LIGHTNING:
					asset				= ASSET.qte_slash_lightning_1;
					break;
					
				case WEAPON_SPECIAL.POISON:
					asset				= ASSET.qte_slash_earth_1;
					break;
					
				case WEAPON_SPECIAL.DARK:
					asset				= ASSET.qte_slash_darkness_1;
					break;
					
				case WEAPON_SPECIAL.WATER:
					asset				= ASSET.qte_slash_water_1;
					break;
					
				case WEAPON_SPECIAL.DEER:
					asset				= ASSET.qte_slash_deer_1;
					break;
					
				case WEAPON_SPECIAL.CAT:
					asset				= ASSET.qte_slash_kitten_1;
					break;
				
				case WEAPON_SPECIAL.DECAPITATE:
					asset				= ASSET.qte_slash_skull_1;
					break;
				
				case WEAPON_SPECIAL.SAURON:
					asset				= ASSET.qte_slash_dark_lord_1;
					break;
					
				default:
					asset				= ASSET.qte_slash_normal_1;
					break;
			}
		}
		else
		{
			switch(SaveData.savedGame.currWeapon.special)
			{
				case WEAPON_SPECIAL.ICE:
					asset				= ASSET.qte_hit_ice_1;
					break;
					
				case WEAPON_SPECIAL.LIGHT:
					asset				= ASSET.qte_hit_light_1;
					break;
					
				case WEAPON_SPECIAL.FIRE:
					asset				= ASSET.qte_hit_fire_1;
					break;
					
				case WEAPON_SPECIAL.LIGHTNING:
					asset				= ASSET.qte_hit_lightning_1;
					break;
					
				case WEAPON_SPECIAL.POISON:
					asset				= ASSET.qte_hit_earth_1;
					break;
					
				case WEAPON_SPECIAL.DARK:
					asset				= ASSET.qte_hit_darkness_1;
					break;
					
				case WEAPON_SPECIAL.WATER:
					asset				= ASSET.qte_hit_water_1;
					break;
					
				case WEAPON_SPECIAL.DEER:
					asset				= ASSET.qte_hit_deer_1;
					break;
					
				case WEAPON_SPECIAL.CAT:
					asset				= ASSET.qte_hit_kitten_1;
					break;
				
				case WEAPON_SPECIAL.DECAPITATE:
					asset				= ASSET.qte_hit_skull_1;
					break;
				
				case WEAPON_SPECIAL.SAURON:
					asset				= ASSET.qte_hit_dark_lord_1;
					break;
					
				default:
					asset				= ASSET.qte_hit_normal_1;
					break;
			}
		}
		
		
		// Placed at the event's x and y. When "rotZ" is present the effect is turned 90 more than
		// it; otherwise it is not rotated.
		Element qteResult				= new Element(asset, SPRITE.NONE, "Element", pEvent.data.getFloat("x"), pEvent.data.getFloat("y"), -1, 0, 0, pEvent.data.ContainsKey("rotZ")? pEvent.data.getFloat("rotZ") + 90f : 0f, 1f, 0f, 0f, 0, "Default", 1f);
		_elementManager.addElement(qteResult);
		qteResult						= null;
	}
	
	/*****
	 * OVERRIDE FUNCTIONS
	 *****/
	
	protected override void _onViewportResize()
	{
		// A viewport change re-applies the control layout.
		_updateControlLayout();
	}
	
	/*****
	* HANDLE OPEN/CLOSE/CHANGED
	*****/
	
	/**
	 * Open the screen and animate in any elements using tweens. Dispatch _onOpenComplete when all animations are complete.
	 */
	protected override void _openScreen()
	{
		// No opening animation, so the open completes at once.
		_onOpenComplete();
	}
	
	public override void update(float dt)
	{
		// The QTE tweener runs before the isOnTop check, so QTE animations keep going under
		// another screen but freeze while the game is paused.
		base.update(dt);

		// Update our tweener every frame
		if (!ConstantsApp.isPaused)
			_qteTweener.update(dt);

		// Everything below runs only while this screen is on top.
		if (!isOnTop)
		{
			return;
		}
		
		if (!_flagAnimateTutorialIndicator && _tutorialIndicator != null)
		{
			_tutorialIndicator.alpha = 0.0f;
		}
		
		// Under scheme value 0 with no QTE, buttons that have dropped to 0.05 alpha or less are
		// re-enabled and highlight flashes decay. Any other scheme disables the buttons on every
		// frame.
		if (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) == 0) {
			if (_qteState == QTE_STATE.NONE) {
				if (_btnUp.alpha <= 0.05f) {
					_btnUp.enable();
					_btnDown.enable();
					if (WMCloud.instance.getInt(CLOUD.INT_WORLD) >= 4) {
						_btnRight.enable();
					}
				}
				// Only alphas above 0.75 fall, at 1 per second, so a 1.0 flash settles just below
				// 0.75 and the idle 0.5 is untouched.
				if (_btnUp.alpha > 0.75f) {
					_btnUp.alpha			-= 1.0f * dt;
				}
				if (_btnDown.alpha > 0.75f) {
					_btnDown.alpha			-= 1.0f * dt;
				}
				if (_btnRight.alpha > 0.75f && WMCloud.instance.getInt(CLOUD.INT_WORLD) >= 4) {
					_btnRight.alpha			-= 1.0f * dt;
				}
			}
		}
		else {
			_btnUp.disable();
			_btnDown.disable();
			if (WMCloud.instance.getInt(CLOUD.INT_WORLD) >= 4) {
				_btnRight.disable();
			}
		}
		
		// Border flashes fade at 2 per second.
		if (_attackHighBorder.alpha > 0)
		{
			_attackHighBorder.alpha			-= 2.0f * dt;
		}
		if (_attackLowBorder.alpha > 0)
		{
			_attackLowBorder.alpha			-= 2.0f * dt;
		}
		if (_attackRightBorder.alpha > 0)
		{
			_attackRightBorder.alpha		-= 2.0f * dt;
		}
		
		if (_timerShake > 0)
		{
			// Each frame's offset is drawn fresh from the rest position, -500·dt + r·1400·dt,
			// giving a range of -500·dt to 900·dt. At dt = 1/60 that is about -8.3 to 15 pixels.
			_timerShake						-= dt;
			
			// Shake the thing
			float shakeX					= -500 * dt + WMCloud.instance.random.getRandomFloat(0, 1) * (1400 * dt);
			float shakeY					= -500 * dt + WMCloud.instance.random.getRandomFloat(0, 1) * (1400 * dt);
			
			// Set from the fixed rest position rather than added to the current one, so the shake
			// never drifts.
			_counterButton.pos.x			= -ConstantsApp.STAGE_CENTER_X+100 + shakeX;
			_counterButton.pos.y			= ConstantsApp.STAGE_CENTER_Y - 110 + shakeY;
			
			if(WMCloud.instance.getInt(CLOUD.INT_HEALTH) == 0){
				_materialTray.pos.x			= ConstantsApp.STAGE_CENTER_X-60 + shakeX;
				_materialTray.pos.y			= ConstantsApp.STAGE_CENTER_Y - 75 + shakeY;
			}
			
			// When the time runs out, the counter button and pouch snap back to their rest
			// positions.
			if (_timerShake <= 0)
			{
				_timerShake					= 0;
				_counterButton.pos.x		= -ConstantsApp.STAGE_CENTER_X+100;
				_counterButton.pos.y		= ConstantsApp.STAGE_CENTER_Y - 110;
				_materialTray.pos.x			= ConstantsApp.STAGE_CENTER_X-60;
				_materialTray.pos.y			= ConstantsApp.STAGE_CENTER_Y - 75;
			}
		}
		
		// While hits remain the label shows the count. When it reaches 0 with the label still
		// visible, the label hides once and the button is re-enabled, then disabled again if no
		// battalion is left or in world 0.
		if (WMCloud.instance.getInt(CLOUD.INT_NUKE_HITS_LEFT) > 0)
		{
			_nukeHitsLeft.setText(WMCloud.instance.getInt(CLOUD.INT_NUKE_HITS_LEFT).ToString());
		}
		else if (_nukeHitsLeft.alpha > 0)
		{
			_nukeHitsLeft.alpha				= 0;
			_nukeButton.enable();
			
			// With none left, the button stays visible but not clickable.
			if (SaveData.savedGame.numNukes <= 0 && StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) <= 0)
			{
				_nukeButton.disable();
				_nukeButton.alpha		= 1.0f;
			}

			if (WMCloud.instance.getInt(CLOUD.INT_WORLD) == 0) {
				_nukeButton.disable();
				_nukeButton.alpha	= 0.0f;
			}
		}
		
		switch(_qteState)
		{
			case QTE_STATE.NONE:
				break;
				
			case QTE_STATE.WAIT:
				break;
				
			case QTE_STATE.ACTIVE:
				foreach (Element element in _actionQTEBorders) {
					// Moves each frame's scaleY toward zero at 0.4 per second from either sign, so
					// a frame at 1 reaches 0 after 2.5 s.
					element.scaleY -= ((element.scaleY > 0 ? 0.4f : -0.4f)* dt);
				}
				
				// The backdrop fades at 0.2 per second, so 0.5 reaches 0 after 2.5 s.
				_qteBG.alpha -= 0.2f * dt;
				break;
		}
	}

	///<summary>
	/// Event handle for Pause button
	///</summary>
	private void _onEventPauseClick(WMEvent pEvent)
	{
		// Ignored unless the screen is on top and fully open, so presses during transitions do
		// nothing.
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		
		// Opens the gameplay menu through the flow event and asks for the current level time to be
		// worked out.
		ConstantsApp.dispatchFlowEvent(FLOW.FIGHTING_GAMEPLAY_MENU_OPEN);
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.CALC_CURRENT_LEVEL_TIME));
	}
	
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Presses over the pause button are left to the button itself.
		if (!_isOnTop || (_pauseButton != null && _pauseButton.containsInput))
			return;

		switch(pInput)
		{
			case INPUT_TYPE.CONFIRM:
				if (pPhase == INPUT_PHASE.DOWN)
				{
					// While locked, confirm unlocks; afterwards it pauses.
					if (_flagLocked)
					{
						WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.INPUT_UNLOCK));
						
						_tween.tween(_clickTray, 0.25f, new Dictionary<string, float> { {"alpha", 0 } }, true, EASE.LINEAR, 0f, string.Empty);
						_flagLocked					= false;
						
						// The battalion button is enabled on unlock, then disabled again at full
						// alpha if no battalion is available, and hidden in world 0.
						_nukeButton.enable();
						if (SaveData.savedGame.numNukes <= 0 && StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) <= 0)
						{
							_nukeButton.disable();
							_nukeButton.alpha		= 1.0f;
						}

						if (WMCloud.instance.getInt(CLOUD.INT_WORLD) == 0) {
							_nukeButton.disable();
							_nukeButton.alpha	= 0.0f;
						}
					}
					else
					{
						_onEventPauseClick(null);
					}
				}
				break;

			case INPUT_TYPE.ESC:
			// Escape pauses once the screen is on top.
			if (pPhase == INPUT_PHASE.DOWN)
			{
				_onEventPauseClick(null);
			}
			break;
				
			case INPUT_TYPE.MOUSE:
				// A mouse press while locked unlocks the same way as confirm, except that a
				// battalion button with none available is dimmed to 0.5. It returns early so the
				// press does nothing else; other mouse input goes to the base class.
				if (pPhase == INPUT_PHASE.DOWN && _flagLocked)
				{
					WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.INPUT_UNLOCK));
					
					_tween.tween(_clickTray, 0.25f, new Dictionary<string, float> { {"alpha", 0 } }, true, EASE.LINEAR, 0f, string.Empty);
					_flagLocked					= false;
					
					_nukeButton.enable();
					if (SaveData.savedGame.numNukes <= 0 && StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) <= 0)
					{
						_nukeButton.disable();
						_nukeButton.alpha		= 0.5f;
					}

					if (WMCloud.instance.getInt(CLOUD.INT_WORLD) == 0) {
						_nukeButton.disable();
						_nukeButton.alpha	= 0.0f;
					}
					return;
				}
				break;
		}

		// Anything not consumed above goes to the base input handling.
		base._onEventInput(pInput, pPhase, pPointer);
	}
	#region control layout
	
	private void _createControlLayout(){
	
		switch (SaveData.savedGame.controls) {
		case ControlType.VirtualJoystickLeft:
		case ControlType.VirtualJoystickRight:
		case ControlType.Controller:
		case ControlType.FireTv:
		case ControlType.Keyboard:
			break;
		}
		
		
		// The actual positions come from _updateControlLayout, which viewport resizes also call.
		_updateControlLayout();
	}
	

	
	private void  _updateControlLayout(){
		// Places the pause button and any virtual buttons for the saved control type. Every case
		// except Fire TV moves _pauseButton, which is null only for Fire TV.
		switch (SaveData.savedGame.controls) {
		// Controller and keyboard put the pause button in the bottom-right.
		case ControlType.Controller:
		case ControlType.Keyboard:
			_pauseButton.pos.to (ConstantsApp.STAGE_CENTER_X - 57.5f, ConstantsApp.STAGE_CENTER_Y - 47.5f, 0);
			break;
			
		// Left layout: left and back at x+130 from the left edge, forward and right at x+245, in
		// rows 110 and 50 up from the bottom. The pause button goes top-right.
		case ControlType.VirtualButtonsLeft:
			if (_forwardInput != null)
			{
				_leftInput.pos.to(-ConstantsApp.STAGE_CENTER_X + 130, ConstantsApp.STAGE_CENTER_Y - 110, 0);
				_backInput.pos.to(-ConstantsApp.STAGE_CENTER_X + 130, ConstantsApp.STAGE_CENTER_Y - 50, 0);
				_forwardInput.pos.to(-ConstantsApp.STAGE_CENTER_X + 245, ConstantsApp.STAGE_CENTER_Y - 110, 0);
				_rightInput.pos.to (-ConstantsApp.STAGE_CENTER_X + 245, ConstantsApp.STAGE_CENTER_Y - 50, 0);
			}
			_pauseButton.pos.to (ConstantsApp.STAGE_CENTER_X - 57.5f, -ConstantsApp.STAGE_CENTER_Y + 47.5f,0);
			break;
			
		// Mirror of the left layout, with the pause button moved to the top-left.
		case ControlType.VirtualButtonsRight:
			if (_forwardInput != null)
			{
				_forwardInput.pos.to(ConstantsApp.STAGE_CENTER_X - 130, ConstantsApp.STAGE_CENTER_Y - 110,0);
				_rightInput.pos.to(ConstantsApp.STAGE_CENTER_X - 130, ConstantsApp.STAGE_CENTER_Y - 50,0);
				_leftInput.pos.to(ConstantsApp.STAGE_CENTER_X - 245, ConstantsApp.STAGE_CENTER_Y - 110,0);
				_backInput.pos.to(ConstantsApp.STAGE_CENTER_X - 245, ConstantsApp.STAGE_CENTER_Y - 50, 0);
			}
			_pauseButton.pos.to(-(ConstantsApp.STAGE_CENTER_X - 57.5f),-ConstantsApp.STAGE_CENTER_Y + 47.5f,0);
			break;
			
		// Split layout: forward and right 255 in from the right edge, left and back 130 in from
		// the left.
		case ControlType.VirtualButtonsSplit:
			if (_forwardInput != null)
			{
				_forwardInput.pos.to(ConstantsApp.STAGE_CENTER_X - 255, ConstantsApp.STAGE_CENTER_Y - 110,0);
				_rightInput.pos.to(ConstantsApp.STAGE_CENTER_X - 255, ConstantsApp.STAGE_CENTER_Y - 50,0);
				_leftInput.pos.to(-ConstantsApp.STAGE_CENTER_X + 130, ConstantsApp.STAGE_CENTER_Y - 110,0);
				_backInput.pos.to(-ConstantsApp.STAGE_CENTER_X + 130, ConstantsApp.STAGE_CENTER_Y - 50, 0);
			}
			_pauseButton.pos.to(ConstantsApp.STAGE_CENTER_X - 57.5f,-ConstantsApp.STAGE_CENTER_Y + 47.5f,0);
			break;
		
			// The Big layouts are the same plans with the upper row 130 up instead of 110 and
			// wider spacing, 275 or 285 instead of 245 or 255.
			case ControlType.VirtualButtonsLeftBig:
			if (_forwardInput != null)
			{
				_leftInput.pos.to(-ConstantsApp.STAGE_CENTER_X + 130, ConstantsApp.STAGE_CENTER_Y - 130, 0);
				_backInput.pos.to(-ConstantsApp.STAGE_CENTER_X + 130, ConstantsApp.STAGE_CENTER_Y - 50, 0);
				_forwardInput.pos.to(-ConstantsApp.STAGE_CENTER_X + 275, ConstantsApp.STAGE_CENTER_Y - 130, 0);
				_rightInput.pos.to (-ConstantsApp.STAGE_CENTER_X + 275, ConstantsApp.STAGE_CENTER_Y - 50, 0);
			}
			_pauseButton.pos.to (ConstantsApp.STAGE_CENTER_X - 57.5f, -ConstantsApp.STAGE_CENTER_Y + 47.5f,0);
			break;
			
		case ControlType.VirtualButtonsRightBig:
			if (_forwardInput != null)
			{
				_forwardInput.pos.to(ConstantsApp.STAGE_CENTER_X - 130, ConstantsApp.STAGE_CENTER_Y - 130,0);
				_rightInput.pos.to(ConstantsApp.STAGE_CENTER_X - 130, ConstantsApp.STAGE_CENTER_Y - 50,0);
				_leftInput.pos.to(ConstantsApp.STAGE_CENTER_X - 275, ConstantsApp.STAGE_CENTER_Y - 130,0);
				_backInput.pos.to(ConstantsApp.STAGE_CENTER_X - 275, ConstantsApp.STAGE_CENTER_Y - 50, 0);
			}
			_pauseButton.pos.to(-(ConstantsApp.STAGE_CENTER_X - 57.5f),-ConstantsApp.STAGE_CENTER_Y + 47.5f,0);
			break;
			
		case ControlType.VirtualButtonsSplitBig:
			if (_forwardInput != null)
			{
				_forwardInput.pos.to(ConstantsApp.STAGE_CENTER_X - 285, ConstantsApp.STAGE_CENTER_Y - 130,0);
				_rightInput.pos.to(ConstantsApp.STAGE_CENTER_X - 285, ConstantsApp.STAGE_CENTER_Y - 50,0);
				_leftInput.pos.to(-ConstantsApp.STAGE_CENTER_X + 130, ConstantsApp.STAGE_CENTER_Y - 130,0);
				_backInput.pos.to(-ConstantsApp.STAGE_CENTER_X + 130, ConstantsApp.STAGE_CENTER_Y - 50, 0);
			}
			_pauseButton.pos.to(ConstantsApp.STAGE_CENTER_X - 57.5f,-ConstantsApp.STAGE_CENTER_Y + 47.5f,0);
			break;
			
		// Joystick layouts keep the pause button top-right, 47.5 in for the left joystick, or
		// top-left for the right joystick.
		case ControlType.VirtualJoystickLeft:
			_pauseButton.pos.to (ConstantsApp.STAGE_CENTER_X - 47.5f, -ConstantsApp.STAGE_CENTER_Y + 47.5f, 0);
			break;
			
		case ControlType.VirtualJoystickRight:
			_pauseButton.pos.to ((-ConstantsApp.STAGE_CENTER_X + 57.5f), -ConstantsApp.STAGE_CENTER_Y + 47.5f, 0);
			break;
		// Fire TV has no pause button to place.
		case ControlType.FireTv:
			break;

			
		}
	}
	#endregion
}
